/*
 * Writes credentials in a fixed order (type as a 7-bit encoded int, then the id, then the key),
 * and ReadAuthData must read the fields back in that same order.
 */
using Common.Nexus;

namespace Common.Net
{
    /// <summary>Credentials the client signs in with: the network they come from, the user's id there and its key.</summary>
    public struct AuthData
    {
        public UserCredentialsType Type;
        public string Id;
        public string Key;

        public static AuthData CreateVk(string id, string key)
        {
            return new AuthData { Type = UserCredentialsType.Vk, Id = id, Key = key };
        }

        public override string ToString()
        {
            // Key is left out of this text, so printing an AuthData shows only the type and the
            // id.
            return string.Format("{{Type: {0}, Id: {1}}}", Type, Id);
        }
    }

    public static class AuthDataIo
    {
        public static void WriteAuthData(ByteWriter writer, AuthData data)
        {
            writer.Write7BitEncodedInt((int)data.Type);
            writer.WriteString(data.Id);
            writer.WriteString(data.Key);
        }

        public static AuthData ReadAuthData(ByteReader reader)
        {
            return new AuthData
            {
                Type = (UserCredentialsType)reader.Read7BitEncodedInt(),
                Id = reader.ReadString(),
                Key = reader.ReadString(),
            };
        }
    }
}

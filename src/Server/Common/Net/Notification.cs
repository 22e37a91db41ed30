/*
 * Value type grouping a credentials type, device string, expiry time, token bytes and language
 * string, with checks for an absent token and for field lengths.
 */
using System;
using Common.Nexus;

namespace Common.Net
{
    public struct NotificationData
    {
        public UserCredentialsType Type;
        public string Device;
        public DateTime Expires;
        public byte[] Token;
        public string Lang;

        public bool Empty
        {
            get { return Token == null; }
        }

        public bool Valid
        {
            // Null fields pass; otherwise Device must be under 200 characters, Lang under 10 and
            // Token under 1024 bytes, so a 1024-byte token fails.
            get { return (Device == null || Device.Length < 200) && (Lang == null || Lang.Length < 10) && (Token == null || Token.Length < 1024); }
        }

        public override string ToString()
        {
            return string.Format("{{Type: {0}, Device: {1}, Expires: {2}, Token: {3}, Lang: {4}}}", Type, Device, Expires, Output.Bytes(Token), Lang);
        }
    }
}

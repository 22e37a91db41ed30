using UnityEngine;

namespace UnityClient.Utility
{
    /// <summary>PlayerPrefs for value types that PlayerPrefs does not store itself.</summary>
    public static class PlayerPrefsX
    {
        public static void SetByte(string key, byte value)
        {
            PlayerPrefs.SetInt(key, value);
        }

        public static byte GetByte(string key, byte defaultValue)
        {
            return (byte)PlayerPrefs.GetInt(key, defaultValue);
        }
    }
}

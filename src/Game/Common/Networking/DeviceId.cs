/*
 * Returns an identifier kept in PlayerPrefs, creating it on the first call from the local time and
 * a random number.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public static class DeviceId
    {
        public static string GetDeviceUniqueIdentifier() {
			var id = PlayerPrefs.GetString("identifier");
			if (string.IsNullOrEmpty(id))
				{
					id = "WEBGL_" + System.DateTime.Now.ToString("o").Replace(':', '-') + "_"+Random.Range(0,int.MaxValue);
					PlayerPrefs.SetString("identifier",id);
					         
				}
			return id;
		}
    }
}

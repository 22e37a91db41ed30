/*
 * Extension methods that copy vector and quaternion components between Unity types and Vector3Net
 * and QuaternionNet, keeping the x, y, z, w order. An error logger tags a message with the active
 * scene name and the object name from ArenaUtils.GetObjName.
 */
using Common.Geometry;
using UnityClient.Managers;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.Network
{
    public static class NetworkUtils
    {
        public static Vector3 FromNet(this Vector3Net v)
        {
            return new Vector3(v.X, v.Y, v.Z);
        }

        public static Vector3Net ToNet(this Vector3 v)
        {
            return new Vector3Net(v.x, v.y, v.z);
        }

        public static Quaternion FromNet(this QuaternionNet q)
        {
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }

        public static QuaternionNet ToNet(this Quaternion q)
        {
            return new QuaternionNet {X = q.x, Y = q.y, Z = q.z, W = q.w};
        }

        public static void ReportObjName(Transform trans, string msg)
        {
            Debug.LogErrorFormat("Obj error: {0}, Scene: {1}, name: {2}", msg, SceneManager.GetActiveScene().name, UnityClient.Utility.ArenaUtils.GetObjName(trans));
        }
    }
}

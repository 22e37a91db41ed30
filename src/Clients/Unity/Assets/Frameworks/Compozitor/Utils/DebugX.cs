/*
 * Static debug-drawing entry points for a cube, a point and two rectangle overloads, each taking a
 * Color and an optional duration that defaults to zero.
 */
using UnityEngine;

namespace Unity.Utils
{
    public static class DebugX
    {
        public static void DrawCube(Vector3 pos, Color col, Vector3 scale, float duration = 0)
        {
        }

        public static void DrawRect(Rect rect, Color col, float duration = 0)
        {
        }

        public static void DrawRect(Vector3 pos, Color col, Vector3 scale, float duration = 0)
        {
        }

        public static void DrawPoint(Vector3 pos, Color col, float scale, float duration = 0)
        {
        }
    }
}

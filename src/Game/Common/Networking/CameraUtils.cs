/*
 * Camera extension helpers that cast rays from screen or viewport points onto a plane and turn the
 * hit distance into a world position. By default the plane is the horizontal ground plane through
 * the world origin. The bool-returning ScreenToPlane reports a miss, the Vector3-returning
 * projections fall back to Vector3.zero, and DistanceToPlane falls back to 0. ItsScreenEdge does
 * not use a camera; it classifies a screen position against the screen borders by physical size in
 * inches.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public static class CameraUtils
    {
        /// <summary>
        /// Horizontal plane y = 0 with an upward normal; every method here that takes no plane
        /// argument raycasts against it.
        /// </summary>
        public static readonly Plane Plane = new Plane(Vector3.up, Vector3.zero);

        public static bool ScreenToPlane(this Camera camera,
            Vector3 screenPoint,
            Plane plane,
            out Vector3 pos)
        {
            var ray = camera.ScreenPointToRay(screenPoint);
            float distance;
            // Raycast fails when the ray is parallel to the plane or points away from it, and pos
            // is then zeroed only to satisfy the out parameter.
            if (!plane.Raycast(ray, out distance))
            {
                pos = new Vector3();
                return false;
            }

            pos = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenToPlane(this Camera camera, Vector3 screenPoint, out Vector3 pos)
        {
            return camera.ScreenToPlane(screenPoint, Plane, out pos);
        }

        /// <summary>
        /// Fills res[0..3] with the plane points under the bottom-left, bottom-right, top-left and
        /// top-right viewport corners, so res must hold at least four elements. A corner whose ray
        /// misses the plane, such as one above the horizon, keeps whatever value res already held.
        /// </summary>
        public static void ProjectViewportToPlane(this Camera camera, ref Vector3[] res)
        {
            float distance;
            var ray = camera.ViewportPointToRay(Vector3.zero);
            if (Plane.Raycast(ray, out distance))
            {
                res[0] = ray.GetPoint(distance);
            }

            ray = camera.ViewportPointToRay(new Vector3(1.0f, 0.0f));
            if (Plane.Raycast(ray, out distance))
            {
                res[1] = ray.GetPoint(distance);
            }

            ray = camera.ViewportPointToRay(new Vector3(0.0f, 1.0f));
            if (Plane.Raycast(ray, out distance))
            {
                res[2] = ray.GetPoint(distance);
            }

            ray = camera.ViewportPointToRay(new Vector3(1.0f, 1.0f));
            if (Plane.Raycast(ray, out distance))
            {
                res[3] = ray.GetPoint(distance);
            }
        }

        public static Vector3 ProjectViewportToPlane(this Camera camera, Vector2 point)
        {
            float distance;
            var ray = camera.ViewportPointToRay(point);
            return Plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : Vector3.zero;
        }

        public static Vector3 ProjectViewportToPlane(this Camera camera, float x, float y)
        {
            return camera.ProjectViewportToPlane(new Vector2(x, y));
        }

        public static Vector3 ProjectScreenToPlane(this Camera camera, Vector2 point)
        {
            float distance;
            var ray = camera.ScreenPointToRay(point);
            return Plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : Vector3.zero;
        }

        public static Vector3 ProjectCenterToPlane(this Camera camera)
        {
            float distance;
            var ray = camera.ViewportPointToRay(new Vector3(0.5f, 0.5f));
            return Plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : Vector3.zero;
        }

        public static float DistanceToPlane(this Camera camera)
        {
            var ray = new Ray(camera.transform.position, camera.transform.forward);
            float distance;
            return Plane.Raycast(ray, out distance) ? distance : 0;
        }

        [System.Flags]
        public enum ScreenEdge
        {
            None = 0,
            Left = 1,
            Right = 2,
            Top = 4,
            Bottom = 8
        }

        /// <summary>
        /// Converts pixel distances to inches and uses 96 dpi when Screen.dpi is unknown. Example:
        /// at 96 dpi on a 1920-wide screen, x = 50 is on the left half and 50 / 96 ≈ 0.52 inch, so
        /// a 0.6 inch border sets Left. Because x and y are checked separately, a corner can yield
        /// Left | Bottom.
        /// </summary>
        public static ScreenEdge ItsScreenEdge(Vector2 screenPosition, float borderWidthInch)
        {
            var edge = ScreenEdge.None;

            var dpi = (Screen.dpi <= 0) ? 96.0f : Screen.dpi;

            var isLeft = screenPosition.x < Screen.width / 2.0f;
            var dist = (isLeft ? screenPosition.x : Screen.width - screenPosition.x) / dpi;
            if (dist <= borderWidthInch)
            {
                edge = edge | (isLeft ? ScreenEdge.Left : ScreenEdge.Right);
            }

            isLeft = screenPosition.y < Screen.height / 2.0f;
            dist = (isLeft ? screenPosition.y : Screen.height - screenPosition.y) / dpi;
            if (dist <= borderWidthInch)
            {
                edge = edge | (isLeft ? ScreenEdge.Bottom : ScreenEdge.Top);
            }

            return edge;
        }
    }
}

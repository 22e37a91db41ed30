/*
 * Extends the single laser with several serialized LaserEntry beams and forwards lifecycle calls,
 * target, color, width and scale updates to every entry. Instead of turning its own transform
 * toward the camera, it turns each entry's plane by the angle change, and every Update it re-aims
 * each plane and particle system at the target transform given to SetTarget. Each entry stretches
 * its plane along local z to the beam length and places its particles halfway toward the target's
 * height.
 */
using System;
using UnityClient.Managers;
using UnityClient.Map;
using UnityEngine;

namespace UnityClient.Weapons
{
    public class Laser4Controller : Laser1Controller
    {
        [SerializeField] private LaserEntry[] laserEntries;

        protected override void OnEnable()
        {
            base.OnEnable();

            foreach (var entry in laserEntries)
                entry.OnEnable();
        }

        protected override void Start()
        {
            base.Start();

            // Runs each entry's setup a second time here, after every Awake has finished, in
            // addition to the run from OnEnable.
            foreach (var entry in laserEntries)
                entry.OnEnable();
        }

        protected override void Update()
        {
            base.Update();

            // LaserMeshController.RotateToTarget ignores the dt passed here and snaps straight to
            // the target.
            foreach (var entry in laserEntries)
                entry.OnUpdate(Time.fixedDeltaTime);
        }

        /// <summary>
        /// Frees the renderer materials that the entries' SetColor instantiated by reading
        /// material.
        /// </summary>
        private void OnDestroy()
        {
            foreach (var entry in laserEntries)
                entry.OnDestroy();
        }

        protected override void UpdateScale(float distance)
        {
            var targetYOffset = TargetYOffset();
            foreach (var entry in laserEntries)
                entry.UpdateScale(distance, targetYOffset);
        }

        /// <summary>
        /// Uses the same angle as the base class but applies it to each entry's plane, so this root
        /// transform is left unrotated.
        /// </summary>
        protected override void RotateToCamera()
        {
            if (CurrentTarget)
            {
                var dir = CurrentTarget.transform.position - transform.position;
                var cross = Vector3.Cross(dir, Vector3.up);
                var point = Camera.main.transform.position - transform.position;
                var angle = Utility.VectorUtils.AngleBetweenVectors(cross, point) + RotateToCameraAddition;

                for (var i = 0; i < laserEntries.Length; i++)
                    laserEntries[i].RotateToCamera(RotateToCameraAxis, angle - PrevAngle);

                PrevAngle = angle;
            }
        }

        public override void SetTarget(GameObject target)
        {
            base.SetTarget(target);

            // A null target clears every entry's aim as well.
            foreach (var entry in laserEntries)
                entry.SetTarget(target == null ? null : target.transform);
        }

        public override void SetColor(Color mainColor, Color coreColor, Color effectColor)
        {
            foreach (var entry in laserEntries)
                entry.SetColor(mainColor, coreColor, effectColor);
        }

        public override void SetWidth(float value)
        {
            base.SetWidth(value);

            foreach (var entry in laserEntries)
                entry.SetWidth(value);
        }

        /// <summary>
        /// One beam: a mesh plane plus optional particles, both aimed at the target transform
        /// shared by all entries.
        /// </summary>
        [Serializable]
        protected class LaserEntry
        {
            [SerializeField] private LaserMeshController laserPlane;
            [SerializeField] private UnityClient.Effects.ParticlesController particles;
            private Transform target;

            /// <summary>
            /// Plane x scale; SetWidth only stores it, and it takes effect at the next UpdateScale.
            /// </summary>
            private float width = 1f;

            private Renderer _planeRenderer { get { return laserPlane ? laserPlane._renderer : null; } }

            private void RotateToTarget(float dt)
            {
                if (target)
                {
                    if (laserPlane)
                        laserPlane.RotateToTarget(target.position, dt);

                    if (particles)
                        particles.transform.rotation = Quaternion.LookRotation(target.position - laserPlane.transform.position);
                }
            }

            public void SetTarget(Transform target)
            {
                this.target = target;
                RotateToTarget(0);
            }

            public void OnEnable()
            {
                if (particles)
                    particles.XOffset = laserPlane.transform.localPosition.x / 2;
                RotateToTarget(0);
            }

            public void OnUpdate(float dt)
            {
                RotateToTarget(dt);
            }

            public void UpdateScale(float distance, float targetYOffset)
            {
                // Plane length at a z scale of 1, the same value as Laser1Controller.StartSize; a
                // distance of 6.62 gives a z scale of 2.
                const float defaultPlaneLength = 3.31f;

                if (laserPlane)
                    laserPlane.transform.localScale = new Vector3(width, 1f, distance / defaultPlaneLength);

                if (laserPlane) laserPlane.UpdateScale(distance);
                // The particle height is the plane height plus half the target's offset: a plane
                // at y 1 and a target 2 higher give 2.
                if (particles) particles.OnChangeDistance(distance, laserPlane.transform.position.y + targetYOffset / 2f);
            }

            public void SetColor(Color mainColor, Color coreColor, Color effectColor)
            {
                if (_planeRenderer)
                {
                    // Writes the shader color properties on the renderer's instanced material.
                    _planeRenderer.material.SetColor("_Color", mainColor);
                    _planeRenderer.material.SetColor("_CoreTintColor", coreColor);
                }

                if (laserPlane) laserPlane.SetColor(effectColor);
            }

            public void SetWidth(float value)
            {
                width = value;
            }

            public void RotateToCamera(Vector3 axis, float angle)
            {
                if (laserPlane)
                    laserPlane.transform.Rotate(axis, angle, Space.World);
            }

            public void OnDestroy()
            {
                if (_planeRenderer)
                    Destroy(_planeRenderer.material);
            }
        }
    }
}

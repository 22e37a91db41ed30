/*
 * Spins a mesh around its local forward axis and hands all colour work to an EffectColorComponent
 * built in Awake with a fixed 0.05 step and vertex colours on. Start, Update, LateUpdate and
 * OnDestroy are forwarded to that component, so SetColor and SetAppearingColor need Awake to have
 * run.
 */
using UnityClient.SoundScripts;
using UnityEngine;

namespace UnityClient.Effects
{
    [RequireComponent(typeof(MeshFilter))]
    class ShellController : MonoBehaviour 
    {               
        [SerializeField]
        private float rotationSpeed = 0;

        [SerializeField]
        private float appearanceSpeed;

        [SerializeField]
        private bool mixVertexColors;

        private EffectColorComponent colorComponent;

        private readonly float appearanceStep = 0.05f;
        private readonly bool useVertexColors = true;

        void Awake()
        {
            colorComponent = new EffectColorComponent(gameObject, appearanceStep, appearanceSpeed, useVertexColors, mixVertexColors);
        }

        void Start()
        {
            colorComponent.Start();
        }

        void Update () 
        {
            if (rotationSpeed != 0)
            {
                // rotationSpeed is in degrees per second, so 90 at a 0.02 s frame turns 1.8
                // degrees; zero skips rotation.
                Rotate(Time.deltaTime);
            }
            colorComponent.Update(Time.deltaTime);
        }

        void LateUpdate()
        {
            colorComponent.LateUpdate(Time.deltaTime);
        }

        private void OnDestroy()
        {
            colorComponent.OnDestroy();
        }

        void Rotate(float dt)
        {
            transform.Rotate(Vector3.forward * rotationSpeed * dt, Space.Self);
        }

        public void SetColor(Color color)
        {
            colorComponent.SetColor(color, true);
        }

        public void SetAppearingColor(Color color, float appearingSpeed)
        {
            // Alpha is forced to 0 before the speed and colour go to the component.
            color.a = 0;
            colorComponent.SetChangeAlphaSpeed(appearingSpeed);
            colorComponent.SetColor(color, false);
        }
    }
}

/*
 * Hands colour, intensity and fading of a mesh to an EffectColorComponent created in Awake with a
 * 0.05 alpha step, zero alpha speed, mixing off and the serialized useVertexColors. The frame
 * callbacks are forwarded to that component. When the parent goes away, OnDestroyParent detaches
 * and fades the trail before destroying it; the pooled path instead detaches, fades and reparents
 * after lifetimeAfterDeath.
 */
using UnityEngine;
using System.Collections;

namespace UnityClient.Effects
{
    [RequireComponent(typeof(MeshFilter))]
    class TrailShineController : MonoBehaviour
    {
        [SerializeField]
        private bool useVertexColors;

        [SerializeField]
        private float lifetimeAfterDeath;

        private readonly bool mixVertexColors = false;

        private Color color;

        private EffectColorComponent colorComponent;

        private readonly float changeAlphaStep = 0.05f;

        private void Awake()
        {
            colorComponent = new EffectColorComponent(gameObject, changeAlphaStep, 0, useVertexColors, mixVertexColors);
        }

        void Start()
        {
            colorComponent.Start();
        }

        void Update()
        {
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
        
        private IEnumerator DespawnRoutine()
        {
            Transform parent = transform.parent;
            transform.parent = null;
            // The guard keeps a zero or negative lifetime from dividing by zero; a 2 second
            // lifetime gives a speed of -0.5.
            if (lifetimeAfterDeath > 0)
            {
                colorComponent.SetChangeAlphaSpeed(-1.0f / lifetimeAfterDeath);
            }
            yield return new WaitForSeconds(lifetimeAfterDeath);
            transform.parent = parent;
        }

        public void SetControllerParams(bool useVertexColors, float lifetimeAfterDeath)
        {
            this.useVertexColors = useVertexColors;
            this.lifetimeAfterDeath = lifetimeAfterDeath;
            // If this runs before Awake has built the component, only the fields change, and Awake
            // then reads useVertexColors from them.
            if (colorComponent != null)
            {
                colorComponent.SetUseVertexColors(useVertexColors);
            }
        }

        public void SetIntensity(float value)
        {
            colorComponent.SetIntensity(value);
        }

        public void SetColor(Color color)
        {
            colorComponent.SetColor(color, true);
        }

        public void SetAppearingColor(Color color, float appearingSpeed)
        {
            // Alpha is zeroed before the speed and colour go to the component; unlike
            // ShellController, true is passed here.
            color.a = 0;
            colorComponent.SetChangeAlphaSpeed(appearingSpeed);
            colorComponent.SetColor(color, true);
        }

        public void OnDestroyParent()
        {
            transform.parent = null;
            if (lifetimeAfterDeath > 0)
            {
                colorComponent.SetChangeAlphaSpeed(-1.0f / lifetimeAfterDeath);
            }
            // A lifetime of zero skips the fade and destroys the object at the end of the frame.
            Destroy(gameObject, lifetimeAfterDeath);
        }

        public void OnDestroyParent(bool isPoolObj)
        {
            if (isPoolObj)
            {
                StartCoroutine(DespawnRoutine());
            }
            else
            {
                OnDestroyParent();
            }
        }
    }
}

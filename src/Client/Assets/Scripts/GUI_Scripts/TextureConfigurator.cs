/*
 * Swaps the UITexture's main texture between SD and HD assets to follow the atlas quality setting.
 * It subscribes to the quality event in Awake and unsubscribes in OnDestroy. OnEnable applies the
 * current quality, so an object enabled after a change catches up. SetSd and SetHd are inspector
 * buttons that force one quality.
 */
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.GUI_Scripts
{
    [RequireComponent(typeof(UITexture))]
    class TextureConfigurator : MonoBehaviour
    {
        [SerializeField]
        private Texture _sdTexture;
        [SerializeField]
        private Texture _hdTexture;

        [SerializeField, InspectorButton("SetSd")]
        private bool _setSd;
        [SerializeField, InspectorButton("SetHd")]
        private bool _setHd;

        private UITexture _uiTexture;

        private void Awake()
        {
            _uiTexture = GetComponent<UITexture>();
            UnityConfigs.Atlases.OnSetQualityEvent += SetQuality;
        }

        private void OnEnable()
        {
            SetQuality(UnityConfigs.Atlases.CurrentQuality);
        }

        private void OnDestroy()
        {
            UnityConfigs.Atlases.OnSetQualityEvent -= SetQuality;
        }

        private void SetQuality(AtlasesConfig.AtlasQuality quality)
        {
            if (_uiTexture)
            {
                // Any quality other than SD selects the HD texture.
                _uiTexture.mainTexture = quality == AtlasesConfig.AtlasQuality.SD ? _sdTexture : _hdTexture;
            }
            else
            {
                MonoBehaviourUtils.LogError(this, "not found ui texture in texture configurator, scene {0}, Obj name {1}", SceneManager.GetActiveScene().name, name);
            }
        }

        public void SetSd()
        {
            // Awake may not have run when the inspector button is pressed, so the component is
            // fetched here.
            if (_uiTexture == null)
            {
                _uiTexture = GetComponent<UITexture>();
            }

            SetQuality(AtlasesConfig.AtlasQuality.SD);
        }

        public void SetHd()
        {
            if (_uiTexture == null)
            {
                _uiTexture = GetComponent<UITexture>();
            }

            SetQuality(AtlasesConfig.AtlasQuality.HD);
        }
    }
}

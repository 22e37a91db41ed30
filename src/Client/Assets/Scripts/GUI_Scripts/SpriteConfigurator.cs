/*
 * Applies a configured color type to the UISprite on the same object through UnityConfigs.Sprites,
 * in edit mode as well as play mode. It applies once at Start, and again every frame while
 * _realtimeUpdate is set, so inspector changes show at once.
 */
using UnityClient.Configs;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    [ExecuteInEditMode]
    class SpriteConfiguratorNGUI : MonoBehaviour
    {
        [SerializeField]
        private SpritesConfig.SpriteType _colorType;
        [SerializeField]
        private bool _realtimeUpdate;

        private UISprite _sprite;

        private void Awake()
        {
            _sprite = GetComponent<UISprite>();
        }

        private void Start()
        {
            SetSprite();
        }
        private void Update()
        {
            if (_realtimeUpdate)
            {
                SetSprite();
            }
        }

        private void SetSprite()
        {
            // Without a UISprite found in Awake, nothing is applied.
            if (!_sprite)
            {
                return;
            }
            UnityConfigs.Sprites.SetColor(ref _sprite, _colorType);
        }
    }
}

/*
 * Wraps a UIImageButton for one map: Awake caches it, SetActiveState enables or disables it, and
 * Level returns the serialized map. Its click handler is empty.
 */
using UnityClient.Configs;
using UnityEngine;

namespace UnityClient.GUI_Scripts.SelectLevel
{
    class SelectLevelButton : MonoBehaviour
    {
        [SerializeField]
        private MultiplayerLevels gameScene;

        private UIImageButton buttonController;

        void Awake()
        {
            buttonController = GetComponent<UIImageButton>();
        }

        void OnClick()
        {}

        public void SetActiveState(bool state)
        {
            buttonController.isEnabled = state;
        }

        public MultiplayerLevels Level()
        {
            return gameScene;
        }
    }
}

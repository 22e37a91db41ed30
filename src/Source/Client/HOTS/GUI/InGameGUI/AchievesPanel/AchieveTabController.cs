using TorriRex.Extensions;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Helpers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    /// <summary>
    /// Управляет текущей вкладкой показа: "общий экран", "улучшения", "способности" и т.п.
    /// </summary>
    class AchieveTabController : ToggleController
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private UISprite _highlighter;

        [SerializeField]
        private UISprite _notificationBG;

        [SerializeField]
        private TMPro.TextMeshPro _notificationLabel;

        // Требуется для корректного отображения скользящих спрайтов, которые содержат пустое пространство в атласе.
        #region Масштаб иконки при смене состояний
        [SerializeField, Tooltip("Масштаб иконки при выключенном состоянии")]
        private float _disableTabIconScale = 1f;

        [SerializeField]
        private float _enableTabIconScale = 1f;
        #endregion

        /// <summary>
        /// говорим что кнопку надо подсветить ("требуется внимание")
        /// </summary>
        public void SetNotification(string text)
        {
            GUIUtils.SetActive(true, _notificationBG, _notificationLabel);
            _notificationLabel.text = text;
        }

        /// <summary>
        /// выключаем подсветку
        /// </summary>
        public void Hide()
        {
            GUIUtils.SetActive(false, _notificationBG, _notificationLabel);
        }

        public override void SetState(bool state)
        {
            base.SetState(state);

            // The icon stays active in both states; only the highlighter follows state.
            GUIUtils.SetActive(true, _icon);
            GUIUtils.SetActive(state, _highlighter);
            
            // Предотвращениt "вползания" спрайтов на соседние в случае большого свободного пространства в атласе.
            // При выборе вкладки спрайт становится чуть больше, что привлекает внимание и повышает интерфейсность.
            var spriteData = _icon.GetAtlasSprite();
            var scale = state ? _enableTabIconScale : _disableTabIconScale;
            // Size comes from atlas pixels times scale and pixelSize, truncated. For example, 64
            // px at scale 1.2 and pixelSize 1 gives 76.
            _icon.width = (int)(spriteData.width * scale * _icon.pixelSize);
            _icon.height = (int)(spriteData.height * scale * _icon.pixelSize);
        }
    }
}

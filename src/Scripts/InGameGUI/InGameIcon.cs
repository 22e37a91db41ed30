/*
 * Base for clickable in-game icons that carry an optional keyboard hotkey. Awake hides the time
 * label and the reassign description. SetHotKey stores a key and shows its display name. OnClick
 * turns a mouse release into a call to OnClickLMB or OnClickRMB, and each subclass supplies both.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using Managers;

    using TMPro;

    using UnityEngine;
    using Utility;

    public abstract class InGameIcon : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        protected TextMeshPro _timeLabel;

        [SerializeField]
        private TextMeshPro _hotKeyLabel;

        [SerializeField]
        private TextMeshPro _reassignDesc;

        #endregion

        #region Properties

        internal TextMeshPro HotKeyLabel
        {
            get { return _hotKeyLabel; }
        }

        internal TextMeshPro ReassignDesc
        {
            get { return _reassignDesc; }
        }

        public abstract bool OnClickLMB();
        public abstract bool OnClickRMB();

        #endregion

        /// <summary>
        /// Null until SetHotKey or a subclass assigns a key; SetHotKeyLabelText reads it to decide
        /// what the label shows.
        /// </summary>
        public KeyCode? hotKey { get; protected set; }

        #region Methods

        protected virtual void Awake()
        {
            GUIUtils.SetActive(false, _timeLabel, ReassignDesc);
        }

        public virtual void SetHotKey(KeyCode key)
        {
            hotKey = key;
            SetHotKeyLabelText();

        }

        protected void SetHotKeyLabelText()
        {
            // Without a key the text is cleared, but the label's active state is left as it was.
            if (hotKey != null)
            {
                HotKeyLabel.text = ArenaUtils.GetKeyCodeName(hotKey.Value);
                GUIUtils.SetActive(true, HotKeyLabel);
            }
            else
            {
                HotKeyLabel.text = string.Empty;
            }
        }

        private void OnClick()
        {
            // Clicks are ignored while there is no current battle or no local player.
            if (Share.CurrentBattle == null || Share.CurrentBattle.Me == null)
            {
                return;
            }

            // On mobile every click counts as a left click, even while the player is blocked. On
            // desktop a left-button release calls OnClickLMB only when the player is not blocked,
            // and a right-button release calls OnClickRMB.
            if (DevelopManager.IsMobile)
            {
                OnClickLMB();
            }
            else if (Input.GetMouseButtonUp(0) && !Share.CurrentBattle.Me.Blocked)
            {
                OnClickLMB();
            }
            else if (Input.GetMouseButtonUp(1))
            {
                OnClickRMB();
            }
        }

        #endregion
    }
}

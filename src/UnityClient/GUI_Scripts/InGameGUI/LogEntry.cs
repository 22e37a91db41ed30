/*
 * One line of the kill feed. SetEntry writes a localized kill text with coloured killer and victim
 * names and keeps it fully visible for a delay. It then fades the line out, hands the entry to the
 * callback and deactivates it.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using System.Collections;

    using TMPro;

    using Unity.Localization;

    using UnityEngine;

    public class LogEntry : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private TextMeshPro _label;

        #endregion

        #region Methods

        private void SetAlpha(float alpha)
        {
            _label.color = _label.color.ChangeAlpha(alpha);
        }

        /// <summary>
        /// Example: a delay of 3 and a hidingDuration of 1 keep the line opaque for 3 seconds, then
        /// alpha falls from 1 to 0 over the next second, updated at each fixed step.
        /// </summary>
        private IEnumerator SetHiding(float delay, float hidingDuration, System.Action<LogEntry> callback)
        {
            yield return new WaitForSeconds(delay);
            var startHidingTime = Time.time;
            while (Time.time < startHidingTime + hidingDuration)
            {
                var progr = (Time.time - startHidingTime) / hidingDuration;
                SetAlpha(Mathf.Clamp01(1 - progr));

                yield return new WaitForFixedUpdate();
            }

            // The callback receives this entry before the entry is deactivated.
            callback.Invoke(this);
            Disable();
        }

        #endregion

        #region Public Methods and Operators

        public void SetEntry(string killerName, Color killerNameColor, string victimName, Color victimNameColor, float duration, float hidingDuration, System.Action<LogEntry> callback)
        {
            gameObject.SetActive(true);

            // Activating can still leave the entry inactive when a parent is inactive. In that
            // case nothing is written and no coroutine starts, so the callback is never called.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            _label.text = "InGame.KilledEntry".Lang<string, string>(GUIUtils.TextMeshColoredString(killerName, killerNameColor),
                GUIUtils.TextMeshColoredString(victimName, victimNameColor));
            // Restores full opacity in case the entry is being reused after fading out.
            SetAlpha(1);
            StartCoroutine(SetHiding(duration, hidingDuration, callback));
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void SetAlignment(TextAlignmentOptions option)
        {
            _label.alignment = option;
        }

        #endregion
    }
}

/*
 * Shows the latest incoming chat line on a TextMeshPro label at full opacity, then fades it out
 * over _disappearDuration seconds. Each SetText stops the previous fade and starts a new one. The
 * fade coroutine runs on the parent ChatPanelBase, so without such a parent the text stays fully
 * visible.
 */
using System.Collections;
using TMPro;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Chat
{
    internal class HiddenChatLabel : MonoBehaviour
    {
        private TextMeshPro _label;

        private ChatPanelBase _routineHost;
        private Coroutine _disappearRoutine;

        [SerializeField]
        private float _disappearDuration = 3.0f;

        private void Awake()
        {
            _label = GetComponent<TextMeshPro>();
            _label.text = string.Empty;
        }

        /// <summary>
        /// Alpha falls linearly: 1.5 seconds into a 3-second fade it is 0.5. Each step waits for a
        /// fixed update, and the end forces alpha to 0.
        /// </summary>
        private IEnumerator DisappearRoutine(float duration)
        {
            var startTime = Time.time;

            while (Time.time < (startTime + duration))
            {
                var progress = (Time.time - startTime)/duration;
                _label.color = GUIUtils.ChangeAlpha(_label.color, Mathf.Clamp01(1.0f - progress));
                yield return new WaitForFixedUpdate();
            }

            _label.color = GUIUtils.ChangeAlpha(_label.color, 0.0f);
        }

        public void SetText(string text)
        {
            // Stops coroutines both here and on the previous host, so at most one fade runs at a
            // time.
            StopAllCoroutines();
            if (_routineHost != null && _disappearRoutine != null)
                _routineHost.StopCoroutine(_disappearRoutine);
            _disappearRoutine = null;

            _label.color = GUIUtils.ChangeAlpha(_label.color, 1.0f);
            _label.text = text;

            var chat = GetComponentInParent<ChatPanelBase>();
            _routineHost = chat;
            if (chat!= null)
                _disappearRoutine = chat.StartCoroutine(DisappearRoutine(_disappearDuration));
        }
    }
}

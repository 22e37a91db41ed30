/*
 * Writes the localized text for Key into the TextMeshProUGUI on the same object, using "[Key]"
 * when the lookup comes back empty. With RealtimeUpdate it reapplies the text on every
 * LanguageChanged event from Lang.Instance.
 */
using UnityEngine;
using TMPro;

namespace Unity.Localization
{
    [AddComponentMenu("UI/UiLang", 100)]
    public class UiLang : MonoBehaviour
    {
        public string Key;
        public bool RealtimeUpdate = true;

        protected virtual void Set(string v)
        {
            var text = GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = v;
            }
        }

        public void Start()
        {
            OnLocalize();
            if (RealtimeUpdate)
            {
                Lang.Instance.LanguageChanged += OnLocalize;
            }
        }

        public void OnDestroy()
        {
            // RealtimeUpdate is read again to decide whether to unsubscribe, so turning it off
            // after Start leaves the handler attached to Lang.Instance.
            if (RealtimeUpdate)
            {
                Lang.Instance.LanguageChanged -= OnLocalize;
            }
        }

        private void OnLocalize()
        {
            // An empty Key leaves the existing text untouched.
            if (!string.IsNullOrEmpty(Key))
            {
                var res = Lang.Instance[Key];
                if (string.IsNullOrEmpty(res))
                {
                    res = "[" + Key + "]";
                }
                Set(res);
            }
        }
    }
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class UiLangTextMeshPro : UiLang
    {
        protected override void Set(string v)
        {
            var text = GetComponent<TextMeshProUGUI>();
            if (text != null)
            {
                text.text = v;
            }
        }
    }
}

/*
 * Shows short floating labels when the player picks up a damage, energy or health bonus. Start
 * colours the three bonus labels and hides the respawn time label. ActivateBonusLabel shows the
 * matching label and runs a coroutine on it that slides it upward while fading it out, then hides
 * it.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using System.Collections;

    using TorriRex.Model.Config;

    using TMPro;

    using Unity.Localization;

    using UnityEngine;

    internal class InGameLabels : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        private TextMeshPro _respawnTimeLabel;

        [SerializeField]
        private TextMeshPro _damageBonusLabel;

        [SerializeField]
        private TextMeshPro _healthBonusLabel;

        [SerializeField]
        private TextMeshPro _energyBonusLabel;

        [SerializeField]
        private Color _damageLabelColor = Color.red;

        [SerializeField]
        private Color _healthLabelColor = Color.green;

        [SerializeField]
        private Color _energyLabelColor = Color.blue;

        /// <summary>
        ///     x - start pos, y - end pos
        /// </summary>
        [SerializeField]
        [Tooltip("x - start pos, y - end pos")]
        private Vector2 _animYPos = new Vector2(150, 180);

        [SerializeField]
        private float _animDuration = 1.0f;

        #endregion

        #region Methods

        private void Start()
        {
            SetLabel(_damageBonusLabel, _damageLabelColor);
            SetLabel(_energyBonusLabel, _energyLabelColor);
            SetLabel(_healthBonusLabel, _healthLabelColor);

            GUIUtils.SetActive(false, _respawnTimeLabel);
        }

        /// <summary>
        /// Turns off the label's LabelConfiguratorNGUI component, then sets its colour; each label
        /// passed in must have that component.
        /// </summary>
        private void SetLabel(TextMeshPro label, Color color)
        {
            label.GetComponent<LabelConfiguratorNGUI>().enabled = false;
            label.color = color;
        }

        private IEnumerator AnimateLabel(TextMeshPro label, float duration)
        {
            var startTime = Time.time;

            // With the defaults, at t = 0.5 the label's y is 165 and its alpha is 0.5; x and z are
            // kept.
            while (Time.time < startTime + duration)
            {
                var t = (Time.time - startTime) / duration;
                label.transform.localPosition = new Vector3(label.transform.localPosition.x, Mathf.Lerp(_animYPos.x, _animYPos.y, t), label.transform.localPosition.z);
                // The first frame sets alpha back to 1, so a label left transparent by an earlier
                // run becomes visible again.
                label.color = label.color.ChangeAlpha(Mathf.Lerp(1, 0, t));
                yield return null;
            }

            GUIUtils.SetActive(false, label);
        }

        private TextMeshPro GetBonusLabel(BonusType type)
        {
            // Bonus types other than these three log a warning and return null.
            switch (type)
            {
                case BonusType.Damage:
                    return _damageBonusLabel;

                case BonusType.Energy:
                    return _energyBonusLabel;

                case BonusType.Health:
                    return _healthBonusLabel;

                default:
                    Debug.LogWarning("unexpected bonus type for get label");
                    return null;
            }
        }

        public void ActivateBonusLabel(BonusType type)
        {
            var label = GetBonusLabel(type);

            GUIUtils.SetActive(true, label);

            // The coroutine runs on the label itself. Stopping the label's coroutines cancels an
            // earlier animation of the same label, and a new bonus restarts the animation from the
            // bottom.
            label.StopAllCoroutines();
            label.StartCoroutine(AnimateLabel(label, _animDuration));
        }

        #endregion
    }
}

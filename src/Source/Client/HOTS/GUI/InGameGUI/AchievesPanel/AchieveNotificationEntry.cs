/*
 * Runs the slide-in and fade-out animation of one new-achievement notification. Init records the
 * substrate's alpha and hides the entry. The owning panel starts AppearAnimation as a coroutine
 * and reads IsActive and IsDisturbAnother to decide whether this entry or its neighbour may start
 * the next notification. The callback can run twice: once when the fade passes the disturb
 * threshold, and once when the animation ends.
 */
using TorriRex.Model.Config;
using System.Collections;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Achievements
{
    class AchieveNotificationEntry : MonoBehaviour
    {
        [SerializeField]
        private UITexture _substrate;
        [SerializeField]
        private TMPro.TextMeshPro _title;
        [SerializeField]
        private TMPro.TextMeshPro _description;
        [SerializeField]
        private UISprite[] _images;

        /// <summary>
        /// The substrate's own alpha from Init, so fading scales it: with alpha 0.6, a transparency
        /// of 0.5 gives 0.3.
        /// </summary>
        private float _substrateTranspCoef = 1;

        public bool IsActive { get; private set; }
        /// <summary>
        /// True from the start of an animation until the fade drops below the disturb value, while
        /// the neighbouring entry must not start.
        /// </summary>
        public bool IsDisturbAnother { get; private set; }

        void MoveX(float xPos)
        {
            transform.localPosition = new Vector3(xPos, transform.localPosition.y);
        }

        void MoveY(float yPos)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, yPos);
        }

        void SetTransparency(float value)
        {
            _title.color = _title.color.ChangeAlpha(value);
            if (_description)
                _description.color = _description.color.ChangeAlpha(value);

            _substrate.color = _substrate.color.ChangeAlpha(value * _substrateTranspCoef);

            for (int i = 0; i < _images.Length; i++)
            {
                _images[i].color = _images[i].color.ChangeAlpha(value);
            }
        }

        public void Init()
        {
            if (_title)
                _title.GetComponent<LabelConfiguratorNGUI>().enabled = false;

            if (_description)
                _description.GetComponent<LabelConfiguratorNGUI>().enabled = false;

            GUIUtils.SetActive(false, this);

            IsDisturbAnother = false;

            // Must run before any animation, otherwise the substrate fades from full opacity.
            _substrateTranspCoef = _substrate.color.a;
        }

        public IEnumerator AppearAnimation(AchieveId id, int lvl, float moveOffset, AnimationCurve movementCurve, AnimationCurve transparentCurve, float transparencyDisturbValue, System.Action callback)
        {
            _title.text = LangUtils.Lang("Achievements.NewAchieve");
            if (_description)
                _description.text = ArenaUtils.Text(id, lvl - 1);

            IsActive = true;
            IsDisturbAnother = true;

            float startYPos = 312.5f;
            // Example: a substrate height of 100 and moveOffset 20 move the entry from 312.5 down
            // to 232.5.
            float endYPos = startYPos - _substrate.height + moveOffset;
            MoveY(startYPos);
            SetTransparency(1f);

            GUIUtils.SetActive(true, this);
            float startTime = Time.time;

            // Each phase lasts until the time of its curve's last key, and each curve is evaluated
            // with the time elapsed in that phase.
            float moveDuration = movementCurve.keys[movementCurve.length - 1].time;
            while (Time.time < startTime + moveDuration)
            {
                // LerpUnclamped lets curve values above 1 or below 0 move the entry past its end
                // or start position.
                MoveY(Mathf.LerpUnclamped(startYPos, endYPos, movementCurve.Evaluate(Time.time - startTime)));
                yield return new WaitForFixedUpdate();
            }

            startTime = Time.time;
            float transparentDuration = transparentCurve.keys[transparentCurve.length - 1].time;
            while (Time.time < startTime + transparentDuration)
            {
                float transp = transparentCurve.Evaluate(Time.time - startTime);
                SetTransparency(transp);

                if (IsDisturbAnother)
                {
                    // The first time the fade drops below the threshold, the flag clears and the
                    // callback runs, so the panel can start the next notification while this one
                    // is still fading.
                    if (transp < transparencyDisturbValue)
                    {
                        IsDisturbAnother = false;
                        if (callback != null) callback();
                    }
                }

                yield return new WaitForFixedUpdate();
            }

            IsActive = false;
            IsDisturbAnother = false;
            // The final callback lets the panel take the next queued notification once this entry
            // is free again.
            if (callback != null) callback();
        }
    }
}

/*
 * Shows one wallet currency as a grouped number and can count it up or down to the wallet's
 * current amount over a duration. Set binds the currency and shows its value at once; UpdateValue
 * later either jumps to the wallet amount or restarts a frame-by-frame interpolation coroutine.
 * _currentValue holds the number on screen, while _animating and _targetAnimationValue let a
 * repeated update toward the same amount leave a running animation alone.
 */
using TorriRex.Model.Types;
using System;
using System.Collections;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// Controller for hangar currency entry at top panel.
    /// </summary>
    class CurrencyEntryController : MonoBehaviour
    {
        #region fields

        [SerializeField] private UISprite _substrate;
        [SerializeField] private TMPro.TextMeshPro _label;
        [SerializeField] private UISprite _currencyImage;
        [SerializeField] private UIButton _button;

        private int _currentValue;
        private bool _animating;
        private int _targetAnimationValue;

        #endregion

        #region properties

        internal Currency Currency { get; private set; }

        private int RealValue
        {
            // Test runs show 0 instead of reading the wallet; otherwise Currency must already be
            // set through Set.
            get { return GameManager.IsTestRun ? 0 : Share.Client.User.Wallet[Currency]; }
        }

        internal TMPro.TextMeshPro Label
        {
            get { return _label; }
        }
        #endregion

        #region methods
        #region public

        internal void Set(Currency currency)
        {
            Currency = currency;
            SetValue(RealValue);
        }

        private void SetValue(int value)
        {
            _currentValue = value;
            // Example: 1234567 formats as 1,234,567 under a comma-grouping culture and is shown as
            // 1'234'567.
            _label.text = value.ToString("#,##0").Replace(',', '\'');
        }

        private IEnumerator UpdateValueRoutine(float duration)
        {
            float startTime = Time.time;
            float startValue = _currentValue;
            _targetAnimationValue = RealValue;
            // No animation runs when the shown value already equals the wallet amount, and
            // _animating is not raised in that case.
            if (Math.Abs(startValue - _targetAnimationValue) < 0.00001f)
            {
                yield break;
            }
            _animating = true;
            while (Time.time - startTime < duration)
            {
                // Example: from 100 to 200 over 2 seconds, after 0.5 seconds t is 0.25 and the
                // label shows 125; the SetValue after the loop lands exactly on the target.
                float t = (Time.time - startTime) / duration;
                float value = Mathf.Lerp(startValue, _targetAnimationValue, t);
                SetValue((int)value);
                yield return null;
            }
            SetValue(_targetAnimationValue);
            _animating = false;
        }

        internal void UpdateValue(float duration = 0)
        {
            int realValue = RealValue;
            if (_animating && (realValue == _targetAnimationValue))
            {
                // target value is same with animation, let animation run
                return;
            }

            if (duration > 0)
            {
                // Stopping all coroutines first keeps a single interpolation writing the label.
                StopAllCoroutines();
                StartCoroutine(UpdateValueRoutine(duration));
            }
            else
            {
                SetValue(realValue);
            }
        }

        internal void UpdateAnchors()
        {
            if (_substrate != null)
            {
                _substrate.UpdateAnchors();
            }
        }
        #endregion
        #endregion
    }
}

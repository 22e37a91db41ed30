/*
 * Displays the user's balance of one inspector-chosen currency in the TextMeshPro on the same
 * GameObject, with apostrophe thousands separators. UpdateValue writes the balance at once, while
 * AnimateUpdateValue stops any running animation and moves the number toward the balance over a
 * duration, stepping on fixed updates.
 */
using TorriRex.Model.Types;
using System.Collections;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    class CurrencyLabelController : MonoBehaviour
    {
        #region Fields
        
        private const char Separator = '\'';

        [SerializeField] private Currency _currency;                       //what currency to show?

        private TMPro.TextMeshPro _label;                   //script that changes text    
        private uint _prevValue = 0;                        //previous value
        private Coroutine _coroutine = null;                //link to routine that changes value

        #endregion

        #region Properties

        public Currency Currency
        {
            get { return _currency; }
        }

        #endregion

        #region Methods

        void Awake()
        {
            _label = GetComponent<TMPro.TextMeshPro>();
        }

        private static uint GetBallance(Currency cur)
        {
            return (uint)Share.Client.User.Wallet[cur];
        }

        private void SetValue(uint value)
        {
            _label.text = value.ToString("#,##0").Replace(',', Separator);
            _prevValue = value;
        }

        private static uint Lerp(uint from, uint to, float t)
        {
            // The arithmetic runs in long so a falling value does not wrap as unsigned subtraction
            // would: from 500 to 200 at t 0.5 gives 500 + (-300 * 0.5) = 350.
            return (uint)((long)from + (long)(((long)to - (long)from) * t));
        }

        private IEnumerator AnimateText(uint targetValue, float duration)
        {
            float startTime = Time.time;
            while (Time.time - startTime < duration)
            {
                float progr = Mathf.Clamp01((Time.time - startTime) / duration);
                // SetValue overwrites _prevValue each step, so every step interpolates from the
                // last shown number rather than the starting one, and the display closes in on the
                // target faster than linearly before the final exact SetValue.
                SetValue(Lerp(_prevValue, targetValue, progr));
                yield return new WaitForFixedUpdate();
            }
            SetValue(targetValue);
            _coroutine = null;
        }

        public void UpdateValue()
        {
            SetValue(GetBallance(Currency));
        }

        public void AnimateUpdateValue(float duration)
        {
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
            }
            _coroutine = StartCoroutine(AnimateText(GetBallance(Currency), duration));
        }
        
        #endregion
    }
}

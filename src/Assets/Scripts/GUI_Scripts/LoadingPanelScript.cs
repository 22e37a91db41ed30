/*
 * Shows a looping progress bar while loading and hides itself once the client becomes active.
 */
using System.Collections;
using Unity.Localization;
using UnityEngine;
using TorriRex;

namespace UnityClient.GUI_Scripts
{
    public class LoadingPanelScript : MonoBehaviour
    {
        public UISlider ProgressBar;
        public float TimeForFullCircle = 100f;

        [SerializeField]
        TMPro.TextMeshPro _textLabel;

        UISprite foregroundSprite;

        void OnEnable()
        {
            ProgressBar.value = 0;
            foregroundSprite = ProgressBar.foregroundWidget.GetComponent<UISprite>();
            StartCoroutine(UpdateProgressRoutine(Time.fixedDeltaTime));
            // Seeding _prevState opposite to the client's state makes the immediate Update act: an
            // active client hides the panel, an inactive one shows the waiting text.
            _prevState = !Share.Client.Active;
            Update();
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        bool _prevState;

        void Update()
        {
            // Acts only on a change in client activity, flipping the stored state to match.
            if (Share.Client.Active == _prevState) return;
            _prevState = !_prevState;
            if (_prevState) gameObject.SetActive(false);
            else
            {
                _textLabel.text = LangUtils.Lang("Common.WaitingGameServer");
            }
        }


        /// <summary>
        /// Fills the bar from 0 to 1 in steps of delay / TimeForFullCircle every delay seconds,
        /// then inverts the sprite and drains it back, forever. With delay 0.02 and 100, each step
        /// is 0.0002 and a fill takes 5000 steps, about 100 seconds.
        /// </summary>
        IEnumerator UpdateProgressRoutine(float delay)
        {
            float progr = 0f;
            while (true)
            {
                while (progr < 1f)
                {
                    ProgressBar.value = progr;
                    yield return new WaitForSeconds(delay);
                    progr += delay / TimeForFullCircle;
                }

                progr = 1;
                
                foregroundSprite.invert = true;
                yield return new WaitForSeconds(delay);

                while (progr > 0f)
                {
                    ProgressBar.value = progr;
                    yield return new WaitForSeconds(delay);
                    progr -= delay / TimeForFullCircle;
                }
                progr = 0;
                foregroundSprite.invert = false;

                yield return new WaitForSeconds(delay);
            }
        }
    }
}

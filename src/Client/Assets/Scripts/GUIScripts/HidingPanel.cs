/*
 * Slides a UI panel between a shown and a hidden layout by moving one widget's anchor between two
 * parameter vectors set in the Inspector. SetState either jumps straight to the target or runs
 * AnimateChangeState, which interpolates from the last applied parameters. SetAnchor applies every
 * value and remembers it, so a later animation starts from wherever the panel currently is. An
 * optional object is kept active only while the panel is shown.
 */
using System.Collections;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class HidingPanel : MonoBehaviour
    {
        public enum HideState : byte
        {
            Show,
            Hide,
        }

        public enum StartHidingState : byte
        {
            AsBefore,
            Show,
            Hide,
        }

        [SerializeField] private UIWidget _anchor;
        [SerializeField] private Vector4 _showStateAnchorParams;
        [SerializeField] private Vector4 _hideStateAnchorParams;
        [SerializeField] private GameObject _deactivateOnHide;
        [SerializeField] private StartHidingState _startHidingState;

        [SerializeField] private readonly float _animationDuration = 0.4f;

        public StartHidingState startHidingState
        {
            get { return _startHidingState; }
        }
        private Coroutine _animCoroutine;
        private Vector4 _currentAnchorParams;

        public void SetState(HideState state, bool animate)
        {
            if (animate)
            {
                // A running animation is stopped first. The new one starts from the halfway
                // parameters the old one left behind, so reversing direction has no jump.
                if (_animCoroutine != null)
                    StopCoroutine(_animCoroutine);

                if (state == HideState.Show)
                    _animCoroutine = StartCoroutine(AnimateChangeState(hide: false, duration: _animationDuration));
                else if (state == HideState.Hide)
                    _animCoroutine = StartCoroutine(AnimateChangeState(hide: true, duration: _animationDuration));
                else
                    throw new System.ArgumentException();
            }
            else
            {
                switch (state)
                {
                    case HideState.Show:
                        SetAnchor(_anchor, _showStateAnchorParams);
                        ChangeActivate(hide: false);
                        break;
                    case HideState.Hide:
                        SetAnchor(_anchor, _hideStateAnchorParams);
                        ChangeActivate(hide: true);
                        break;
                    default:
                        throw new System.ArgumentException();
                }
            }
        }

        private void SetAnchor(UIWidget anchor, Vector4 anchorParams)
        {
            GUIUtils.ResetAnchor(anchor, anchorParams);
            _currentAnchorParams = anchorParams;
        }

        private void DisableChildrenAnchors()
        {
            var childAnchors = GetComponentsInChildren<UIAnchor>();
            for (var i = 0; i < childAnchors.Length; i++)
                childAnchors[i].enabled = false;
        }

        private IEnumerator AnimateChangeState(bool hide, float duration)
        {
            // When showing, the content is activated before the slide so it is visible while
            // moving in. When hiding, it is deactivated only after the slide ends.
            if (!hide)
                ChangeActivate(false);

            Vector4 endPos = hide ? _hideStateAnchorParams : _showStateAnchorParams;

            if (duration > 0)
            {
                Vector4 startPos = _currentAnchorParams;

                // Real time since startup is used, so the slide keeps running even when
                // Time.timeScale is zero.
                float startTime = Time.realtimeSinceStartup;

                while (true)
                {
                    // With a duration of 0.4, after 0.1 s progr is 0.25 and the anchor sits a
                    // quarter of the way to endPos. At 1 or more the loop exits.
                    float progr = (Time.realtimeSinceStartup - startTime) / duration;

                    if (progr >= 1)
                        break;

                    Vector4 currentParams = Vector4.Lerp(startPos, endPos, progr);
                    SetAnchor(_anchor, currentParams);

                    yield return null;
                }
            }

            // The end values are applied exactly after the loop, and at once when duration is zero
            // or less.
            SetAnchor(_anchor, endPos);
            ChangeActivate(hide);
        }

        private void ChangeActivate(bool hide)
        {
            // _deactivateOnHide is optional; without it, only the anchor changes.
            if (_deactivateOnHide != null)
                _deactivateOnHide.SetActive(!hide);
        }
    }
}

/*
 * Shows a respawn countdown after the current player dies. Init wires Show to the scene's death
 * event and Hide to its player-created event, and OnDestroy removes the same two handlers. Show
 * starts a loop that, once a second, writes the respawn time into one of two labels in turn. It
 * then animates that label's size and alpha from two curves and hides the label again. Hide stops
 * all of this.
 */
using System.Collections;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    internal class OnDeathPanel : MonoBehaviour
    {
        [SerializeField] private TMPro.TextMeshPro _textLabel;
        [SerializeField] private TMPro.TextMeshPro[] _timeLabels;
        [SerializeField] private AnimationCurve _animSizeCurve;
        [SerializeField] private AnimationCurve _animAlphaCurve;

        private void Awake()
        {
            // Labels start hidden, transparent and at the size the curve gives at time zero, so
            // each animation's first frame matches this state.
            GUIUtils.SetActive(false, _timeLabels);

            for (var i = 0; i < _timeLabels.Length; i++)
            {
                _timeLabels[i].color = GUIUtils.ChangeAlpha(_timeLabels[i].color, 0f);
                _timeLabels[i].fontSize = _animSizeCurve.Evaluate(0f);
            }
        }

        private void OnDestroy()
        {
            if (Share.GameScene)
            {
                Share.GameScene.OnCurrentPlayerDieEvent -= Show;
                Share.GameScene.OnCreateCurrentPlayerEvent -= Hide;
            }
        }

        private IEnumerator AnimRespTimeLabel(TMPro.TextMeshPro label)
        {
            var startTime = Time.time;
            // Run time is the span between the first and last keys of the size curve; the alpha
            // curve is read at the same offsets.
            var duration = _animSizeCurve[_animSizeCurve.length - 1].time - _animSizeCurve[0].time;

            yield return null; // не убирать yield return null, он не дает мигать при первом вкл

            GUIUtils.SetActive(true, label);

            while (Time.time < startTime + duration)
            {
                var t = Time.time - startTime;
                label.fontSize = _animSizeCurve.Evaluate(t);
                label.color = GUIUtils.ChangeAlpha(label.color, _animAlphaCurve.Evaluate(t));
                yield return null;
            }

            GUIUtils.SetActive(false, label);
        }

        private IEnumerator AnimRoutine()
        {
            _textLabel.text = LangUtils.Lang("InGame.RespawnTimer");

            var labelNum = 0;
            while (true)
            {
                var label = _timeLabels[labelNum];
                // Alternates between index 0 and 1, so only the first two labels are used, and one
                // can still be fading while the next appears.
                labelNum = (labelNum + 1) % 2;
                label.text = GameStatHandler.TimeToRespawnText();
                StartCoroutine(AnimRespTimeLabel(label));
                yield return new WaitForSeconds(1f);
            }
        }

        public void Init()
        {
            Share.GameScene.OnCurrentPlayerDieEvent += Show;
            Share.GameScene.OnCreateCurrentPlayerEvent += Hide;

            // With no battle, the panel keeps its current state; otherwise it hides when there is
            // no own entry or that entry is alive.
            if (Share.CurrentBattle != null)
            {
                if (Share.CurrentBattle.Me == null || Share.CurrentBattle.Me.Alive)
                {
                    Hide();
                }
            }
        }

        public void Show()
        {
            // The panel is activated before the coroutine starts because Unity cannot start
            // coroutines on an inactive object.
            GUIUtils.SetActive(true, this);
            StartCoroutine(AnimRoutine());
        }

        public void Hide()
        {
            // Stops the loop and every label animation it started.
            StopAllCoroutines();
            GUIUtils.SetActive(false, this);
        }
    }
}

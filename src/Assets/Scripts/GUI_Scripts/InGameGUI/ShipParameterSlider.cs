/*
 * Shows the player's health or energy as a bar, a "value / max" label and a colored backlight.
 * Update reads the current and maximum values from the player or the current battle, and redraws
 * only when either one differs from the last drawn value; Reset forces one redraw. The backlight
 * comes from a list of states with enter and exit thresholds on the bar fraction, so a state stays
 * on until the bar rises past its exit value.
 */
using System;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    internal class ShipParameterSlider : MonoBehaviour
    {
        [SerializeField] private ParameterType _type;
        [SerializeField] private UISlider _slider;
        [SerializeField] private TMPro.TextMeshPro _label;
        [SerializeField] private UISprite _backlighter;
        [SerializeField] private BacklightState[] _backlightStates;

        /// <summary>
        /// Last drawn values, compared exactly so that unchanged frames can be skipped.
        /// </summary>
        private float _prevValue;
        private float _prevMaxValue;
        private BacklightState _currentState;

        private static CurrentPlayerController Player
        {
            get { return CurrentPlayerController.Instance; }
        }

        private void Update()
        {
            var value = GetCurrentParamValue(_type);
            var maxValue = GetMaxParamValue(_type);

            if (value == _prevValue && maxValue == _prevMaxValue)
                return;

            _prevValue = value;
            _prevMaxValue = maxValue;

            // A maximum of zero or less gives an empty bar instead of a division.
            _slider.value = maxValue > 0f ? value / maxValue : 0f;
            // Values round to whole numbers, so 73.6 of 120 shows 74 / 120.
            _label.text = string.Format("{0:0} / {1:0}", value, maxValue);

            var newState = GetBacklightState(_slider.value, _currentState);
            // A null result leaves both the backlight and _currentState unchanged.
            if (newState != null && newState != _currentState)
            {
                newState.SetState(_backlighter);
                _currentState = newState;
            }
        }

        private float GetMaxParamValue(ParameterType type)
        {
            if (Share.CurrentBattle == null || Share.CurrentBattle.Me == null)
            {
                return 0f;
            }

            // Any type other than Health maps to the energy maximum.
            return type == ParameterType.Health ? Share.CurrentBattle.Me.MaxHp : Share.CurrentBattle.Me.MaxMp;
        }

        private float GetCurrentParamValue(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Health:
                    // A dead or missing player reads as 0 health.
                    return Player != null && Player.Alive ? Player.Health : 0f;
                case ParameterType.Energy:
                    return Share.CurrentBattle != null && Share.CurrentBattle.Me != null ? Share.CurrentBattle.Me.Mp : 0f;
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        private BacklightState GetBacklightState(float value, BacklightState currentState)
        {
            if (_backlightStates.Length == 0)
                return null;

            // The current state is kept while the fraction is at or below its exit value; after
            // that, any state whose enter value the fraction has reached wins if its enter value
            // is lower. With A (enter 0.5, exit 0.6) and B (enter 0.25): 0.45 gives A, 0.55 keeps
            // A, 0.2 gives B, and 0.7 gives null.
            var result = currentState != null && value <= currentState.exitValue ? currentState : null;

            for (var i = 0; i < _backlightStates.Length; i++)
            {
                if (value <= _backlightStates[i].enterValue)
                {
                    if (result == null || _backlightStates[i].enterValue < result.enterValue)
                    {
                        result = _backlightStates[i];
                    }
                }
            }

            return result;
        }

        public void Reset()
        {
            // -1 makes the next comparison fail unless both values really are -1, and Update then
            // redraws at once.
            _prevValue = -1f;
            _prevMaxValue = -1f;
            Update();
        }

        [Serializable]
        private class BacklightState
        {
            [Range(0f, 1f)] [SerializeField] [Tooltip("Состояние становится активным, когда реальное значение становится меньше этого значения")]
            private float _enterValue;

            [Range(0f, 1f)] [Tooltip("Состояние перестает быть активным, когда реальное значение становится больше этого значения")] [SerializeField]
            private float _exitValue;

            [SerializeField] private bool _backlighterState;
            [SerializeField] private Color _color = Color.white;

            public float enterValue
            {
                get { return _enterValue; }
            }

            public float exitValue
            {
                get { return _exitValue; }
            }

            /// <summary>
            /// An enabled state shows the backlight in its color; a disabled state hides it.
            /// </summary>
            public void SetState(UISprite backlighter)
            {
                if (_backlighterState)
                {
                    GUIUtils.SetActive(true, backlighter);
                    backlighter.color = _color;
                }
                else
                {
                    GUIUtils.SetActive(false, backlighter);
                }
            }
        }

        private enum ParameterType
        {
            Health,
            Energy
        }
    }
}

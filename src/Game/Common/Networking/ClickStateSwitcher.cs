/*
 * An input state that holds back the first touch until it can tell a click from a drag, then hands
 * control to one of two other states. When it switches, it registers the chosen state on the
 * scene, marks itself finished and replays the stored Began touch, plus the current touch, into
 * the new state. InputStateOnUp is a simple state that runs an action when a touch ends.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public class InputStateSwitcher : IInputState
    {
        private readonly SceneBase _scene;
        private readonly IInputState _inputStateClick;
        private readonly IInputState _inputStateMove;
        private readonly float _timeout;
        private Touch _initial;
        private bool _inited;
        private bool _finished;

        public InputStateSwitcher(SceneBase scene, IInputState inputStateClick,
            IInputState inputStateMove, float timeout = 0.0f)
        {
            _scene = scene;
            _inputStateClick = inputStateClick;
            _inputStateMove = inputStateMove;
            if (timeout > 0.0f)
            {
                // Stored as an absolute unscaled deadline; with the default of 0 it stays 0, and
                // Update never fires the click switch.
                _timeout = Time.unscaledTime + timeout;
            }
        }

        public bool OnTouch(Touch touch)
        {
            if (_finished)
                return false;
            if (!_inited)
            {
                if (touch.Phase == TouchPhase.Began)
                {
                    _inited = true;
                    _initial = touch;
                }
            }
            else
            {
                if (touch.Finger == _initial.Finger)
                {
                    if (touch.Phase == TouchPhase.Ended)
                    {
                        return SwitchTo(_inputStateClick, touch);
                    }
                    if (touch.Phase == TouchPhase.Moved)
                    {
                        // Movement of more than 10 pixels from the start point (compared squared,
                        // so 100) counts as a drag; smaller jitter keeps waiting.
                        if ((touch.Position - _initial.Position).sqrMagnitude > 10 * 10)
                        {
                            return SwitchTo(_inputStateMove, touch);
                        }
                    }
                }
                else
                {
                    // Any touch from another finger, such as a second finger landing, is treated
                    // as a move gesture.
                    return SwitchTo(_inputStateMove, touch);
                }
            }
            return true;
        }

        public void Update()
        {
            if (_timeout > 0.0f)
            {
                if (_timeout <= Time.unscaledTime)
                    SwitchTo(_inputStateClick);
            }
        }

        private bool SwitchTo(IInputState inputState)
        {
            _finished = true;
            _scene.SetInputState(inputState);
            // The returned value is what SceneBase.OnTouch sees for this switcher, and false there
            // clears the scene's input state, including the one just set.
            return inputState != null && inputState.OnTouch(_initial);
        }

        private bool SwitchTo(IInputState inputState, Touch currentTouch)
        {
            _finished = true;
            _scene.SetInputState(inputState);
            return inputState != null && inputState.OnTouch(_initial) && inputState.OnTouch(currentTouch);
        }
    }

    public class InputStateOnUp : IInputState
    {
        private readonly System.Action _action;

        public InputStateOnUp(System.Action action)
        {
            _action = action;
        }

        public bool OnTouch(Touch touch)
        {
            if (touch.Phase == TouchPhase.Ended)
            {
                if (_action != null)
                    _action.Invoke();
                // Returning false tells the caller this state is done.
                return false;
            }
            return true;
        }

        public void Update()
        {
        }
    }
}

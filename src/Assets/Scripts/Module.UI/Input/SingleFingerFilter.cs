/*
 * Narrows multi-touch events to a single finger and forwards that finger's down, move and up
 * positions to the wrapped input.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    public class SingleFingerFilter : IInputState
    {
        int? _finger;
        readonly ISingleFingerInput _impl;

        public SingleFingerFilter(ISingleFingerInput impl)
        {
            _impl = impl;
        }

        public bool OnTouch(Touch touch)
        {
            // Only a Began event arriving while no finger is held claims tracking; other fingers
            // are ignored until the tracked one ends or is cancelled.
            if (!_finger.HasValue && touch.Phase == TouchPhase.Began)
                _finger = touch.Finger;
           
            if (_finger == touch.Finger && _finger != null)
            {
                switch (touch.Phase)
                {
                    case TouchPhase.Began:
                        return _impl.TouchDown(touch.Position);
                    case TouchPhase.Ended:
                        _finger = null;
                        return _impl.TouchUp(touch.Position);
                    case TouchPhase.Moved:
                        return _impl.TouchMove(touch.Position);
                    // Cancel releases the finger without notifying the wrapped input and returns
                    // true, as do untracked fingers and any other phase.
                    case TouchPhase.Canceled:
                        _finger = null;
                        break;
                }
            }
            return true;
        }

        public void Update()
        {
            _impl.Update();
        }
    }
}

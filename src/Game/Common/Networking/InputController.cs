/*
 * Collects mouse and touch input each frame and feeds it as Touch values to the top scene. A
 * finger whose press began over a UI element is skipped until that finger ends. The nested Touches
 * enumerator produces mouse-driven touches first, then real device touches. In fake mode it turns
 * mouse buttons, modifier keys and the wheel into synthetic multi-finger gestures with negative
 * finger ids. InputController also forwards wheel scrolling and the Escape key to the scene and
 * records the time of the last input in LastAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Unity.GameEngine
{
    public struct FingerInfo
    {
        internal int Id;
        internal Vector2 InitialScreenPos, CurrentScreenPos;
        internal Vector3 InitialPlanePos, CurrentPlanePos;

        /// <summary>
        /// Points from the current plane position back to the initial one, the opposite of the drag
        /// direction.
        /// </summary>
        public Vector3 Delta { get { return InitialPlanePos - CurrentPlanePos; } }
    }

    public class InputController
    {
        /// <summary>
        /// Tag of UI objects under which the mouse wheel must not produce a synthetic pinch;
        /// MouseInScreen checks it.
        /// </summary>
        const string BlockUiTag = "BlockMouseWheel";

        readonly Scenes _scenes;
        readonly EventSystem _eventSystem;
        readonly Touches _touches;

        public InputController(Scenes scenes, bool fakeTouches)
        {
            _scenes = scenes;
            _eventSystem = UnityEngine.Object.FindObjectOfType<EventSystem>();
            _touches = new Touches(fakeTouches);
            LastAction = DateTime.UtcNow;
        }

        public DateTime LastAction { get; private set; }

        /// <summary>
        /// Bit set of fingers whose press started over UI, using the mask computed in Update.
        /// </summary>
        long _blockedFingers;
        static readonly List<RaycastResult> PointerUiResults = new List<RaycastResult>();
        static readonly PointerEventData PointerUiData = new PointerEventData(EventSystem.current) { pointerId =-1};

        internal void Update()
        {
            var scene = _scenes.TopScene;
            if (scene == null)
                return;

            bool lastAction = false;
            foreach (var touch in _touches)
            {
                lastAction = true;
                // The offset of 10 gives the negative fake ids their own bits: finger -1 maps to
                // bit 9, -8 to bit 2, and real finger 0 to bit 10.
                var blockMask = 1 << (touch.Finger + 10);
                if (touch.Phase == TouchPhase.Began && (_blockedFingers & blockMask) == 0)
                {
                    // Mouse-made touches are tested with the default mouse pointer, because their
                    // finger ids come from buttons or fake gestures rather than device touches.
                    if (touch.ItsMouse ? _eventSystem.IsPointerOverGameObject() : _eventSystem.IsPointerOverGameObject(touch.Finger))
                    {
                        _blockedFingers |= blockMask;
                    }
                }

                if ((_blockedFingers & blockMask) == 0)
                {
                    scene.OnTouch(touch);
                }

                // Unblocking happens after dispatch, so the Ended touch of a blocked finger is
                // also withheld from the scene.
                if (touch.Phase == TouchPhase.Ended)
                {
                    _blockedFingers &= ~blockMask;
                }
            }

            // Scroll reaches the scene separately from the touches; in fake mode the same wheel
            // movement also yields a synthetic pinch.
            if (Math.Abs(_touches.ScrollWheel) > 0.00001f)
            {
                lastAction = true;
                scene.Scroll(_touches.ScrollWheel);
            }

            if (lastAction)
                LastAction = DateTime.UtcNow;

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                scene.OnBackButton();
            }
        }

        /// <summary>
        /// Returns false when the pointer is over a UI object tagged BlockUiTag or lies outside the
        /// screen. The static result list is cleared before each raycast.
        /// </summary>
        private static bool MouseInScreen(Vector3 p)
        {
            if (EventSystem.current.IsPointerOverGameObject())
            {
                PointerUiData.position = p;
                PointerUiResults.Clear();
                EventSystem.current.RaycastAll(PointerUiData, PointerUiResults);
                foreach (var result in PointerUiResults)
                {
                    if (result.gameObject.CompareTag(BlockUiTag))
                    {
                        return false;
                    }
                }
            }

            return p.x >= 0 && p.y >= 0 && p.x < Screen.width && p.y < Screen.height;
        }

        internal class Touches : IEnumerable<Touch>
        {
            Vector3 _oldPosition;
            bool _controlTouch, _shiftTouch;
            private readonly bool _fakeTouches;

            public Touches(bool fakeTouches)
            {
                _fakeTouches = fakeTouches;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            private bool MousePresent { get { return Input.mousePresent; } }
            public float ScrollWheel
            {
                get
                {
                    if (!MousePresent)
                        return 0;
                    var v = Input.GetAxis("Mouse ScrollWheel");
                    return v;
                }
            }

            /// <summary>
            /// Mouse touches come first when a mouse is present, then device touches; a device with
            /// both yields both in one pass.
            /// </summary>
            public IEnumerator<Touch> GetEnumerator()
            {
                if (MousePresent)
                {
                    if (_fakeTouches)
                    {
                        foreach (var touch in FakeMouseTouches()) {
                            yield return touch;
                            }
                    }
                    else
                    {
                        foreach (var touch in MouseTouches()) {
                            yield return touch;
                            }
                    }
                }

                if (Input.touchSupported)
                {
                    foreach (var t in Input.touches)
                    {
                        var touch = new Touch { Finger = t.fingerId, Position = t.position, Phase = t.phase };
                        yield return touch;
                    }
                }
            }

            /// <summary>
            /// In real-mouse mode, buttons 0 and 1 become fingers 0 and 1, and a held button
            /// reports Moved only when the position differs from _oldPosition.
            /// </summary>
            public IEnumerable<Touch> MouseTouches()
            {
                var position = Input.mousePosition;
                bool moved = _oldPosition != position;

                int i = 0;
                while (i != 2)  {
                    if (Input.GetMouseButtonDown(i))
                    {
                        yield return CreateTouch(TouchPhase.Began, i);
                    }
                    else
                    if (Input.GetMouseButton(i))
                    {
                        if (moved)
                        {
                            yield return CreateTouch(TouchPhase.Moved, i);
                        }
                    }
                    else
                    if (Input.GetMouseButtonUp(i))
                    {
                        yield return CreateTouch(TouchPhase.Ended, i);
                    }                    i++;
                }
            }


            /// <summary>
            /// Fake-touch mode, meant for one call per frame because it updates _oldPosition. The
            /// left button is finger -1, and Ctrl, Shift, the right button and the wheel add
            /// further fingers with fixed ids that CreateTouch places on screen.
            /// </summary>
            public IEnumerable<Touch> FakeMouseTouches()
            {
                bool controlDown = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
                bool shiftDown = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);

                bool pressed = false;

                var position = Input.mousePosition;
                bool moved = _oldPosition != position;
                _oldPosition = position;

                if (Input.GetMouseButtonDown(0))
                {
                    pressed = true; 
                    yield return CreateTouch(TouchPhase.Began,-1);
                }
                else if (Input.GetMouseButton(0))
                {
                    pressed = true;
                    if (moved)
                    {
                        yield return CreateTouch(TouchPhase.Moved, -1);
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    yield return CreateTouch(TouchPhase.Ended, -1);
                }

                // Ctrl while dragging adds finger -2 at the screen center, turning the drag into a
                // two-finger gesture about the center. It starts only when the mouse is more than
                // 50 pixels from the center (5000 / 2 is the integer 2500, the squared distance).
                var touch = ExtraTouches(controlDown, pressed && (ScreenCenter - position).sqrMagnitude > 5000 / 2, moved, ref _controlTouch, -2);
                // ExtraTouches returns default(Touch), whose Finger is 0, when there is nothing to
                // report. That makes 0 the no-touch marker, so fake ids are never 0.
                if (touch.Finger!=0)
                    yield return touch;

                touch = ExtraTouches(shiftDown, pressed, moved, ref _shiftTouch, -3);
                if (touch.Finger != 0)
                {
                    yield return touch;
                    // Shift adds fingers -3 and -4, one tenth of the screen width left and right
                    // of the mouse, which move in step as a parallel two-finger drag.
                    yield return CreateTouch(touch.Phase, -4);
                }


                // The right button gives fingers -5 and -6 around the ground point under the
                // screen center; CreateTouch places them.
                if (Input.GetMouseButtonDown(1))
                {
                    yield return CreateTouch(TouchPhase.Began, -5);
                    yield return CreateTouch(TouchPhase.Began, -6);
                }
                else if (Input.GetMouseButton(1))
                {
                    if (moved)
                    {
                        yield return CreateTouch(TouchPhase.Moved, -5);
                        yield return CreateTouch(TouchPhase.Moved, -6);
                    }
                }
                else if (Input.GetMouseButtonUp(1))
                {
                    yield return CreateTouch(TouchPhase.Ended, -5);
                    yield return CreateTouch(TouchPhase.Ended, -6);
                }

                // A wheel step is replayed as a complete pinch within one frame: two fingers a
                // quarter screen height below and above center move apart for a positive scroll.
                // Example: height 1000 and scroll 0.1 give offset 250 and speed 30, so the fingers
                // go from 250 to 280 pixels off center.
                var scroll = Input.GetAxis("Mouse ScrollWheel");
                if (Math.Abs(scroll) > 0.00001f && MouseInScreen(position))
                {
                    var center = ScreenCenter;
                    var offset = Vector3.up * Screen.height / 4.0f;
                    var speed = Vector3.up * scroll * Screen.height * 0.3f;

                    yield return CreateTouch(center - offset, TouchPhase.Began, -7);
                    yield return CreateTouch(center + offset, TouchPhase.Began, -8);
                    yield return CreateTouch(center - offset - speed, TouchPhase.Moved, -7);
                    yield return CreateTouch(center + offset + speed, TouchPhase.Moved, -8);
                    yield return CreateTouch(center - offset - speed, TouchPhase.Ended, -7);
                    yield return CreateTouch(center + offset + speed, TouchPhase.Ended, -8);
                }
            }

            static Vector3 ScreenCenter
            {
                get { return new Vector3(Screen.width, Screen.height, 0) * 0.5f; }
            }

            /// <summary>
            /// Tracks one extra finger across frames through state. It reports Began on the first
            /// frame the key and the press are both held, Moved while both are held and the mouse
            /// moves, and Ended on the first frame either is released.
            /// </summary>
            private Touch ExtraTouches(bool keyDown, bool pressed, bool moved, ref bool state, int finger)
            {
                if (keyDown && pressed)
                {
                    if (!state)
                    {
                        state = true;
                        return CreateTouch(TouchPhase.Began, finger);
                    }
                    if (moved)
                    {
                        return CreateTouch(TouchPhase.Moved, finger);
                    }
                }
                else
                {
                    if (state)
                    {
                        state = false;
                        return CreateTouch(TouchPhase.Ended, finger);
                    }
                }
                return default(Touch);
            }

            private Touch CreateTouch(TouchPhase phase, int finger=-1)
            {
                var pos = Input.mousePosition;
                // Each fake id has a fixed placement: -2 at the screen center, -3 and -4 offset
                // horizontally from the mouse, and the rest at the mouse.
                if (finger == -2)
                {
                    pos = ScreenCenter;
                }
                else if (finger == -3)
                {
                    pos.x -= Screen.width * 0.1f;
                }
                else if (finger == -4)
                {
                    pos.x += Screen.width * 0.1f;
                }
                else if (finger == -5 || finger == -6)
                {
                    // Without a main camera, -5 and -6 stay at the mouse position. With one, -6
                    // sits on the ground point under the screen center, and -5 sits one world unit
                    // from it toward the ground point under the mouse, so dragging swings -5
                    // around -6.
                    var cam = Camera.main;
                    if (cam != null)
                    {
                        var center = cam.ProjectCenterToPlane();
                        var mouse = cam.ProjectScreenToPlane(pos);
                        var direction = (mouse - center).normalized;
                        direction = center + (finger == -5 ? direction : Vector3.zero);

                        pos = cam.WorldToScreenPoint(direction);
                    }
                }

                return CreateTouch(pos, phase, finger);
            }

            private Touch CreateTouch(Vector3 pos, TouchPhase phase, int finger)
            {
                var touch = new Touch { Finger = finger, Position = pos, Phase = phase, ItsMouse = true };
                return touch;
            }
        }
    }

}

/*
 * Turns touches on one on-screen stick into a 2D value in Coords, moves the stick sprite, and lays
 * out the ship's ability and weapon icons around it. OnPress(true) claims a finger near the centre
 * and starts HandlePressing, which reads that finger's offset every frame. OnPress(false) stops
 * that coroutine and starts RestoreStickRoutine, which eases the stick back to centre and then
 * clears Pressed. Set is a second input path that writes Coords directly; LateUpdate releases the
 * stick once Set calls stop. Setup picks the icons for the ship by the joystick's type and
 * positions them with RelocateIcons.
 */
using System;
using System.Collections;
using System.Linq;

using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Managers;
using UnityClient.Utility;

using UnityEngine;

namespace UnityClient.Controllers
{
    /// <summary>
    /// Because the component also runs outside play mode, Start and LateUpdate check
    /// Application.isPlaying and skip their runtime work there.
    /// </summary>
    [ExecuteInEditMode]
    internal class JoystickController : MonoBehaviour
    {
        /// <summary>
        /// Slope of the two lines in HandlePressing that split the Move plane into forward,
        /// backward and sideways wedges.
        /// </summary>
        private const float MovementDirectionCoef = 0.5f;
        /// <summary>
        /// Seconds: a press that starts less than 0.2 s after _lastPressTime counts as a double
        /// press.
        /// </summary>
        private const float DoublePressTime = 0.2f;

        [SerializeField]
        private UISprite _background = null;
        [SerializeField]
        private UISprite _stick = null;
        /// <summary>
        /// Local-space reach of the stick sprite; JoystickRadius scales it to screen pixels for hit
        /// tests and offsets.
        /// </summary>
        [SerializeField]
        private float _radius;
        [SerializeField]
        private AnimationCurve _restoreStickCurve = null;
        [SerializeField]
        private JoystickType _type = JoystickType.Move;
        /// <summary>
        /// Compared with |x|+|y| of the normalized offset, so the dead zone is a diamond: with 0.2,
        /// an offset of (0.1, 0.05) sums to 0.15 and gives zero Coords.
        /// </summary>
        [SerializeField]
        private float _deadZoneRadius = 0;
        [SerializeField]
        private SceneAbilityIcon[] _abilityIcons = null;
        [SerializeField]
        private MobileWeaponIcon[] _weaponIcons = null;
        [SerializeField, Tooltip("x - when joystick inactive, y - when active")]
        private Vector2 _abilityIconAlpha;
        [SerializeField]
        private Vector2 _weaponIconAlpha;
        [SerializeField]
        private bool _moderatePositions = false;
        /// <summary>
        /// RelocateIcons picks one of these four arrays by row and by icon-count parity, so each
        /// needs at least as many entries as icons placed on it.
        /// </summary>
        [SerializeField]
        private Vector3[] _topIconEvenPositions = null;
        [SerializeField]
        private Vector3[] _topIconOddPositions = null;
        [SerializeField]
        private Vector3[] _bottomIconEvenPositions = null;
        [SerializeField]
        private Vector3[] _bottomIconOddPositions = null;

        [SerializeField, InspectorButton("Set1Abil")]
        private bool _set1Abil;
        [SerializeField, InspectorButton("Set2Abil")]
        private bool _set2Abil;
        [SerializeField, InspectorButton("Set3Abil")]
        private bool _set3Abil;
        [SerializeField, InspectorButton("Set1Weapon")]
        private bool _set1Weapon;
        [SerializeField, InspectorButton("Set2Weapon")]
        private bool _set2Weapon;
        [SerializeField, InspectorButton("SetPressed")]
        private bool _setPressed;
        [SerializeField, InspectorButton("SetInactive")]
        private bool _setInactive;

        /// <summary>
        /// The null checks in OnPress use these handles to keep at most one pressing and one
        /// restore coroutine started at a time.
        /// </summary>
        private Coroutine _pressingRoutine;
        private Coroutine _stickRestoreRoutine;
        /// <summary>
        /// Screen-space centre, computed once in Start; touch offsets are measured from it, so it
        /// does not follow later moves of the transform.
        /// </summary>
        private Vector3 _joystickPos;
        private float _lastPressTime;
        /// <summary>
        /// _lastSetTime and _resetDone drive the timed auto-release of the Set path in LateUpdate.
        /// </summary>
        private float _lastSetTime;
        private bool _resetDone;

        private bool _fakePressed;  // movement for android-editor and emulator
        private bool _pressed;

        [SerializeField]
        private float _restoreStickDuration = 0.1f;

        //=====================================================================
        public event Action OnDoublePress;
        public event Action OnRelease;

        /// <summary>
        /// -1 means no finger owns the joystick; otherwise FindTouch keeps following that finger so
        /// a second touch cannot take over the stick.
        /// </summary>
        public int TouchFingerId { get; private set; }

        public bool Pressed
        {
            get { return _pressed; }
            // Becomes true on a fresh press in OnPress and false only when RestoreStickRoutine
            // finishes, so it stays true while the stick slides back.
            private set
            {
                if (_pressed == value)
                    return;

                _pressed = value;
            }
        }

        public bool DoublePressed { get; private set; }
        /// <summary>
        /// Set in OnPress(false) and cleared in the next LateUpdate, so it reads true until the end
        /// of that frame.
        /// </summary>
        public bool Released { get; private set; }

        /// <summary>
        /// For Move, x is the signed square of the offset and y is snapped to -1, 0 or 1; for
        /// Attack it is the raw offset over JoystickRadius and may exceed length 1.
        /// </summary>
        public Vector2 Coords { get; private set; }

        /// <summary>
        /// After a release this counts from the end of the stick's return animation, because
        /// RestoreStickRoutine resets _lastPressTime.
        /// </summary>
        public float PressingTime
        {
            get { return Time.time - _lastPressTime; }
        }

        private float JoystickRadius
        {
            get { return _radius * ArenaSettings.ScreenWidthRatio; }
        }

        //=====================================================================
        private void Start()
        {
            if (!Application.isPlaying)
                return;

            // Other platforms deactivate the object, but the rest of Start still runs.
            if (!DevelopManager.IsMobile && !DevelopManager.IsEditor)
            {
                gameObject.SetActive(false);
            }

            TouchFingerId = -1;

            var uiRect = GetComponent<UIRect>();
            uiRect.SetAnchorsTarget(Share.GameScene.Gui.transform);

            // Both types get a box 300 units wide and 300 high; Move measures its horizontal
            // offsets from relative 0 and Attack from relative 1, mirroring it to the other side.
            if (_type == JoystickType.Move)
                uiRect.ResetAnchor(new Vector4(20, 320, 25, 325), new Vector4(0, 0, 0, 0));
            else if (_type == JoystickType.Attack)
                uiRect.ResetAnchor(new Vector4(-320, -20, 25, 325), new Vector4(1, 1, 0, 0));

            uiRect.ResetAndUpdateAnchors();

            // Read after the anchors are updated so the stored centre matches the anchored
            // position.
            _joystickPos = UICamera.mainCamera.WorldToScreenPoint(transform.position);
        }

        private void LateUpdate()
        {
            if (!Application.isPlaying)
                return;

            Released = false;

            // Auto-release for the Set path: more than 0.1 s without a Set call releases and
            // centres the stick, once. Because _resetDone starts false, this also fires once
            // shortly after start.
            if (!_resetDone && Time.time - _lastSetTime > 0.1f)
            {
                OnPress(false);
                _stick.transform.localPosition = Vector3.zero;

                _resetDone = true;
            }
        }

        private void OnLostFocus()
        {
            OnPress(false);
        }

        /// <summary>
        /// On press, a touch is accepted only inside JoystickRadius. Example: with a radius of 150
        /// px, a touch 120 px right and 100 px up gives 14400 + 10000 = 24400 &gt; 22500, so it is
        /// rejected and the finger is dropped.
        /// </summary>
        private void OnPress(bool state)
        {
            if (state)
            {    
                var touch = FindTouch();
                if (touch.HasValue)
                {
                    var dx = touch.Value.position.x - _joystickPos.x;
                    var dy = touch.Value.position.y - _joystickPos.y;

                    if (dx * dx + dy * dy > JoystickRadius * JoystickRadius) // out of joystick bounds (click miss)
                    {
                        TouchFingerId = -1;
                        return;
                    }

                    TouchFingerId = touch.Value.fingerId;
                }
                else if (!DevelopManager.IsEditor)
                {
                    TouchFingerId = -1;
                    return;
                }

                // The return animation is stopped so it does not pull the stick to centre while a
                // finger drags it.
                if (_stickRestoreRoutine != null)
                {
                    StopCoroutine(_stickRestoreRoutine);
                    _stickRestoreRoutine = null;
                }

                if (_pressingRoutine == null)
                {
                    _pressingRoutine = StartCoroutine(HandlePressing());
                }
            }
            else
            {
                if (_pressingRoutine != null)
                {
                    StopCoroutine(_pressingRoutine);
                    _pressingRoutine = null;
                }

                if (_stickRestoreRoutine == null)
                {
                    _stickRestoreRoutine = StartCoroutine(RestoreStickRoutine(_restoreStickCurve, _restoreStickDuration));
                }

                TouchFingerId = -1;
            }

            // Evaluated before _lastPressTime is updated below, so it compares against the
            // previous value; a release always clears it.
            DoublePressed = state && Time.time - _lastPressTime < DoublePressTime;
            if (DoublePressed && OnDoublePress != null)
                OnDoublePress();

            if (!state)
            {
                Released = true;
                if (OnRelease != null)
                    OnRelease();
            }

            // Only the first press after the stick has fully returned records a new press time.
            if (!Pressed && state)
            {
                Pressed = true;
                _lastPressTime = Time.time;
            }
        }

        /// <summary>
        /// Keeps the owning finger if it is still down; otherwise returns the touch nearest the
        /// centre at any distance (OnPress applies the radius check), or null when there are no
        /// touches.
        /// </summary>
        private Touch? FindTouch()
        {
            if (TouchFingerId >= 0) // previously press was correct
            {
                for (var i = 0; i < UnityEngine.Input.touchCount; ++i)
                {
                    var touch = UnityEngine.Input.GetTouch(i);
                    if (touch.fingerId == TouchFingerId)
                        return touch;
                }
            }

            // find touch closest to joystick center
            Touch? closestTouch = null;
            var minDist = float.MaxValue;

            for (var i = 0; i < UnityEngine.Input.touchCount; ++i)
            {
                var touch = UnityEngine.Input.GetTouch(i);
                var dist = Vector2.Distance(touch.position, _joystickPos);

                if (dist < minDist)
                {
                    closestTouch = touch;
                    minDist = dist;
                }
            }

            return closestTouch;
        }

        /// <summary>
        /// Offsets are in units of JoystickRadius: with a radius of 150 px, a touch 75 px to the
        /// right gives x = 0.5. On non-mobile platforms it logs and returns zeros.
        /// </summary>
        private void GetInputCoords(out float x, out float y)
        {
            if (DevelopManager.IsMobile)
            {
                var touch = FindTouch();

                if (touch.HasValue)
                {
                    x = (touch.Value.position.x - _joystickPos.x) / JoystickRadius;
                    y = (touch.Value.position.y - _joystickPos.y) / JoystickRadius;
                }
                else
                {
                    this.Log("touch was not found while handle pressing");
                    x = 0;
                    y = 0;
                }
            }
            else
            {
                this.LogError("unexpected target platform for getting joystick positions: {0}", DevelopManager.CurrentPlatform);
                x = 0;
                y = 0;
            }
        }

        /// <summary>
        /// Runs once per frame until OnPress(false) stops it.
        /// </summary>
        private IEnumerator HandlePressing()
        {
            while (true)
            {
                float x, y;
                GetInputCoords(out x, out y);

                if (Mathf.Abs(x) + Mathf.Abs(y) < _deadZoneRadius)
                {
                    Coords = Vector2.zero;
                }
                else if (_type == JoystickType.Move)
                {
                    // Keeps the sign and squares the size, softening small moves: 0.5 becomes 0.25
                    // and -0.5 becomes -0.25.
                    var inputX = x * Mathf.Abs(x);

                    // Above both lines y = ±0.5·inputX means forward (y = 1), below both means
                    // backward (-1), otherwise sideways (0). Example: x = 0.8, y = 0.2 gives
                    // inputX 0.64; 0.2 > 0.32 fails and 0.2 > -0.32 holds, so Coords = (0.64, 0).
                    var nw = y > MovementDirectionCoef * inputX;
                    var ne = y > -MovementDirectionCoef * inputX;

                    if (nw)
                        Coords = ne ? new Vector2(inputX, 1) : new Vector2(inputX, 0);
                    else if (ne)
                        Coords = new Vector2(inputX, 0);
                    else
                        Coords = new Vector2(inputX, -1);
                }
                else if (_type == JoystickType.Attack)
                {
                    Coords = new Vector2(x, y);
                }

                // The sprite uses the raw offset clamped to the unit circle, independent of the
                // Coords mapping, and scales it by the local _radius.
                var coords = new Vector2(x, y);

                if (coords.sqrMagnitude >= 1)
                    coords.Normalize();

                _stick.transform.localPosition = coords * _radius;

                yield return null;
            }
        }

        /// <summary>
        /// Stretches the curve's own length over duration: with duration 0.1 and a curve one unit
        /// long, at 0.05 s it evaluates the curve at 0.5. The final assignment lands the stick
        /// exactly on zero after the last frame.
        /// </summary>
        private IEnumerator RestoreStickRoutine(AnimationCurve curve, float duration)
        {
            var startTime = Time.time;
            var startPos = _stick.transform.localPosition;
            var curveDur = curve.Duration();

            while (Time.time < startTime + duration)
            {
                var t = curve.Evaluate(curveDur * (Time.time - startTime) / duration);

                _stick.transform.localPosition = Vector3.Lerp(startPos, Vector3.zero, t);

                yield return null;
            }

            _stick.transform.localPosition = Vector3.zero;
            Pressed = false;

            _lastPressTime = Time.time;
        }

        /// <summary>
        /// Centres the icons inside the chosen array with start = (positions - icons) / 2; five
        /// positions and three icons use entries 1, 2 and 3. Choosing the array by parity keeps
        /// that slice symmetric.
        /// </summary>
        internal void RelocateIcons(bool topSide, params Transform[] icons)
        {
            var even = icons.Length % 2 == 0;
            var positions =
                topSide
                ? (even ? _topIconEvenPositions : _topIconOddPositions)
                : (even ? _bottomIconEvenPositions : _bottomIconOddPositions);
            var start = (positions.Length - icons.Length) / 2;

            for (var i = 0; i < icons.Length; ++i)
            {
                icons[i].localPosition = positions[i + start];
            }
        }
        //=====================================================================
        // for android
        public void Set(Vector2 coords, bool doublePressed)
        {
            if (coords.sqrMagnitude > Mathf.Epsilon)
            {
                Coords = coords;
                _fakePressed = true;
                DoublePressed = doublePressed;

                var sqrMag = coords.sqrMagnitude;
                if (sqrMag > 1)
                {
                    coords /= Mathf.Sqrt(sqrMag);
                }
                if (coords.sqrMagnitude >= 1)
                    coords.Normalize();

                _stick.transform.localPosition = coords * _radius;
                _lastSetTime = Time.time;
                _resetDone = false;
            }
            else
                _fakePressed = false;
        }
        //=====================================================================
        public void Setup(Ship ship)
        {
            var abilities = ship.Abilities.MakeOrdered();
            var abilsNum = 0;
            foreach (var id in abilities)
            {
                // fireball, death ray, etc.
                if (id.IsDamage() != (_type == JoystickType.Attack))
                    continue;

                if (abilsNum >= _abilityIcons.Length)
                {
                    this.LogError("not enough ability icons for ship {0}", ship.Id);
                    break;
                }

                var icon = _abilityIcons[abilsNum++];
                GUIUtils.SetActive(true, icon);
                icon.Set(ship, id);
            }

            SetAbils(abilsNum);

            if (_type == JoystickType.Attack)
            {
                var weaponsData = ship.Template.SettableWeapons;
                var weaponsNum = 0;
                foreach (var weaponType in weaponsData.GetSettableWeaponTypes())
                {
                    var icon = _weaponIcons[weaponsNum++];
                    icon.Set(weaponType);
                }

                SetWeaponIcons(weaponsNum);
            }
        }

        /// <summary>
        /// Returns the first icon bound to id, or the default value when none matches.
        /// </summary>
        internal SceneAbilityIcon GetAbilityIcon(AbilityId id)
        {
            return _abilityIcons.FirstOrDefault(icon => icon.AbilityId == id);
        }

        /// <summary>
        /// Counts above three are logged and leave the icons as they are; the zero case touches the
        /// first three icons, so the array needs at least three.
        /// </summary>
        private void SetAbils(int abilsNum)
        {
            switch (abilsNum)
            {
                case 0:
                    GUIUtils.SetActive(false, _abilityIcons[0], _abilityIcons[1], _abilityIcons[2]);
                    break;
                case 1:
                    Set1Abil();
                    break;
                case 2:
                    Set2Abil();
                    break;
                case 3:
                    Set3Abil();
                    break;
                default:
                    this.LogError("wrong number of buff abils");
                    break;
            }
        }

        /// <summary>
        /// Counts above two are logged; the zero case touches two icons, so the array needs at
        /// least two.
        /// </summary>
        private void SetWeaponIcons(int weaponsNum)
        {
            switch (weaponsNum)
            {
                case 0:
                    GUIUtils.SetActive(false, _weaponIcons[0], _weaponIcons[1]);
                    break;
                case 1:
                    Set1Weapon();
                    break;
                case 2:
                    Set2Weapon();
                    break;
                default:
                    this.LogError("wrong number of weapons");
                    break;
            }
        }

        /// <summary>
        /// Each SetNAbil method enables the first N ability icons, hides the rest of the three and
        /// centres them on the top row.
        /// </summary>
        private void Set1Abil()
        {
            GUIUtils.SetActive(true, _abilityIcons[0]);
            GUIUtils.SetActive(false, _abilityIcons[1], _abilityIcons[2]);

            RelocateIcons(true,
                _abilityIcons[0].transform);
        }

        private void Set2Abil()
        {
            GUIUtils.SetActive(true, _abilityIcons[0], _abilityIcons[1]);
            GUIUtils.SetActive(false, _abilityIcons[2]);

            RelocateIcons(true,
                _abilityIcons[0].transform, _abilityIcons[1].transform);
        }

        private void Set3Abil()
        {
            GUIUtils.SetActive(true, _abilityIcons[0], _abilityIcons[1], _abilityIcons[2]);

            RelocateIcons(true,
                _abilityIcons[0].transform, _abilityIcons[1].transform, _abilityIcons[2].transform);
        }

        /// <summary>
        /// A single weapon icon gets its BoxCollider disabled so it cannot be tapped; Set2Weapon
        /// re-enables both. Weapon icons go on the bottom row.
        /// </summary>
        private void Set1Weapon()
        {
            if (_weaponIcons.Length == 0)
                return;

            GUIUtils.SetActive(true, _weaponIcons[0]);
            _weaponIcons[0].GetComponent<BoxCollider>().enabled = false;
            GUIUtils.SetActive(false, _weaponIcons[1]);

            RelocateIcons(false,
                _weaponIcons[0].transform);
        }

        private void Set2Weapon()
        {
            if (_weaponIcons.Length == 0)
                return;

            GUIUtils.SetActive(true, _weaponIcons[0], _weaponIcons[1]);
            _weaponIcons[0].GetComponent<BoxCollider>().enabled = true;
            _weaponIcons[1].GetComponent<BoxCollider>().enabled = true;

            RelocateIcons(false,
                _weaponIcons[0].transform, _weaponIcons[1].transform);
        }

        /// <summary>
        /// The type chooses the anchoring, the Coords mapping, which abilities Setup accepts, and
        /// whether weapons are shown.
        /// </summary>
        private enum JoystickType
        {
            Move,
            Attack
        }
    }
}

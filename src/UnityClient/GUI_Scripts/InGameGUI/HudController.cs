/*
 * Floating HUD above a game object that shows its name and a coloured health bar. SetParams binds
 * the target and the anchor transform the HUD follows. Update then moves the anchor each frame by
 * camera mode, zoom and camera distance, and on mobile highlights the name when this target is
 * selected. UpdateHealth shows the bar when health drops below 99 percent; once health is back at
 * or above that, it hides the bar after a short delay through a single cancellable coroutine.
 * Disable hides the bar at once and deactivates the whole HUD after _disableDuration.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using System.Collections;

    using Configs;

    using Controllers;

    using Managers;

    using TMPro;

    using UnityEngine;

    using Utility;

    public class HudController : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Health ratios at or above 0.99 count as full, so a bar at 990/1000 is hidden just like a
        /// full one.
        /// </summary>
        private const float FullHealthAllowableAccuracy = 0.99f;
        [SerializeField]
        private TextMeshPro _name;

        [SerializeField]
        private UISlider healthBar;

        [SerializeField]
        private HealthColors colors;

        [SerializeField]
        private HudOffset hudOffset;

        private readonly Color _defaultColor = new Color(0.78f, 0.14f, 0.14f, 0.71f);

        private readonly Color _targetingColor = new Color(1, 0.78f, 0);

        /// <summary>
        /// Hide delay used when health changes to full. When UpdateHealth sees an unchanged full
        /// value, the shorter delay below is used instead.
        /// </summary>
        private readonly float _hideFullHealthDelay = 0.5f;
        private readonly float _fastHideFullHealthDelay = 0.2f;

        [SerializeField]
        private float _disableDuration = 1.0f;

        private GamePlayObject _target;

        private Transform _hudPlace;

        private UISprite _healthForeground;

        private float _prevValue;

        private UIFollowTarget _followController;

        /// <summary>
        /// Handle of the pending hide routine, or null when none runs; it keeps at most one
        /// running.
        /// </summary>
        private Coroutine _hidingCoroutine;

        /// <summary>
        /// Whether the bar's children are currently shown, as last set by SetActiveHealthBar.
        /// </summary>
        private bool _enabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Looked up lazily from the slider's foreground widget and cached; null when that widget
        /// has no UISprite.
        /// </summary>
        private UISprite HealthForeground
        {
            get
            {
                if (_healthForeground == null && healthBar.foregroundWidget)
                {
                    _healthForeground = healthBar.foregroundWidget.GetComponent<UISprite>();
                }

                return _healthForeground;
            }
        }


        #endregion

        #region Methods

        private void Awake()
        {
            _followController = GetComponent<UIFollowTarget>();
            if (!_followController)
            {
                this.LogError("not found UIFollowTarget for hud controller, name: {0}", name);
            }
        }

        private void Start()
        {
            UpdateOffset();
            // A camera mode change re-applies the offset at once; OnDestroy removes this handler.
            ArenaSettings.OnChangeCameraMode += UpdateOffset;
        }

        private void Update()
        {
            // Reads _target's position, so SetParams must have run before the first Start or
            // Update.
            UpdateOffset();

            if (DevelopManager.IsMobile)
            {
                // The name colour follows whether the mobile control's current target is this
                // object.
                OnTargeting(MobileControl.CurrentTarget == _target);
            }
        }

        private void OnEnable()
        {
            if (_target)
            {
                UpdateHealth();
            }
        }

        private void OnDestroy()
        {
            ArenaSettings.OnChangeCameraMode -= UpdateOffset;
        }

        private void UpdateOffset()
        {
            // The camera's wheel coefficient is used as the zoom factor, and the distance between
            // target and camera scales the offset.
            hudOffset.UpdateOffset(_hudPlace, Share.GameScene.SceneService.MainCamera.WheelCoef, Vector3.Distance(_target.transform.position, Share.GameScene.SceneService.MainCamera.transform.position));
        }

        private void SetActiveHealthBar(bool state)
        {
            if (healthBar)
            {
                // Toggles the bar's children and not the bar object itself, and records the state
                // in _enabled.
                for (var i = 0; i < healthBar.transform.childCount; i++)
                {
                    healthBar.transform.GetChild(i).gameObject.SetActive(state);
                }

                _enabled = state;
            }
        }

        private IEnumerator HidingRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Checks health again after the wait and hides the bar only if the target is still at
            // full health.
            if (_target.Health / _target.Model.MaxHp >= FullHealthAllowableAccuracy)
            {
                SetActiveHealthBar(false);
            }

            _hidingCoroutine = null;
        }

        private void CheckHideHealth(float value, float delay)
        {
            if (value >= FullHealthAllowableAccuracy)
            {
                // Starts a hide only while the bar is shown, no hide is pending and the object is
                // active, since a coroutine cannot start on an inactive object.
                if (_enabled && _hidingCoroutine == null && gameObject.activeInHierarchy)
                {
                    _hidingCoroutine = StartCoroutine(HidingRoutine(delay));
                }
            }
            else if (_hidingCoroutine != null)
            {
                // Health below full cancels a pending hide, so a damaged bar stays visible.
                StopCoroutine(_hidingCoroutine);
                _hidingCoroutine = null;
            }
        }

        #endregion

        #region Public Methods and Operators

        public void SetParams(GamePlayObject target, Transform hudPlace, string targetName)
        {
            // The HUD follows hudPlace, which UpdateOffset then repositions.
            _hudPlace = _followController.target = hudPlace;
            _name.text = targetName;
            _target = target;
            UpdateHealth();
        }

        public void UpdateHealth()
        {
            // With no target, or a dead one, the bar is emptied and the hide logic is skipped.
            if (_target == null || !_target.Alive)
            {
                healthBar.value = 0;
                return;
            }

            var value = _target.Health / _target.Model.MaxHp;

            if (value != _prevValue)
            {
                // On a change, the bar is shown only if the follow controller reports the anchor
                // as visible and health is below full.
                if (_followController.mIsVisible && value < FullHealthAllowableAccuracy)
                {
                    SetActiveHealthBar(true);
                }

                healthBar.value = Mathf.Clamp01(value);
                if (HealthForeground)
                {
                    HealthForeground.color = colors.GetColor(value);
                }

                // A changed value schedules the 0.5 second hide. For example, healing from
                // 500/1000 to 1000/1000 shows the full-health colour and hides the bar half a
                // second later.
                CheckHideHealth(value, _hideFullHealthDelay);

                _prevValue = value;
            }
            else
            {
                // Repeat calls with the same value use the 0.2 second delay, so a bar left shown
                // at full health disappears sooner.
                CheckHideHealth(value, _fastHideFullHealthDelay);
            }
        }

        /// <summary>
        /// Uses the given zoom factor instead of the wheel coefficient; the next Update applies the
        /// wheel coefficient again.
        /// </summary>
        public void ChangeZoomStyle(float zoomFactor)
        {
            hudOffset.UpdateOffset(_hudPlace, zoomFactor, Vector3.Distance(_target.transform.position, Share.GameScene.SceneService.MainCamera.transform.position));
        }

        public void Disable()
        {
            SetActiveHealthBar(false);

            // The delayed deactivation starts only when the object is active in the hierarchy.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(DisableCoroutine(_disableDuration));
            }
        }

        public void OnTargeting(bool state)
        {
            _name.color = state ? _targetingColor : _defaultColor;
        }

        #endregion

        #region Methods

        private IEnumerator DisableCoroutine(float duration)
        {
            yield return new WaitForSeconds(duration);
            GUIUtils.SetActive(false, this);
        }

        #endregion

        [System.Serializable]
        private class HealthColors
        {
            [SerializeField]
            private Color _fullHealthColor = new Color(0, 255, 0, 125);

            [SerializeField]
            private Color _damagedColor = new Color(255, 227, 0, 125);

            [SerializeField]
            private Color _criticalHealthColor = new Color(255, 0, 0, 125);

            [SerializeField]
            private float _fullDamagedBorder = 0.75f;

            [SerializeField]
            private float _damagedCriticalBorder = 0.4f;

            /// <summary>
            /// Below 0.4 gives the critical colour, below 0.75 the damaged colour, and anything
            /// else the full colour; 0.5, for example, is damaged.
            /// </summary>
            public Color GetColor(float healthValue)
            {
                if (healthValue < _damagedCriticalBorder)
                {
                    return _criticalHealthColor;
                }

                return healthValue < _fullDamagedBorder ? _damagedColor : _fullHealthColor;
            }
        }

        [System.Serializable]
        private class HudOffset
        {
            [SerializeField]
            private Vector3 tacticFromOffset;

            [SerializeField]
            private Vector3 tacticToOffset;

            [SerializeField]
            private Vector3 thirdPersonFromOffset;

            [SerializeField]
            private Vector3 thirdPersonToOffset;

            [SerializeField]
            private float _minDistanceCoef = 0.7f;

            [SerializeField]
            private float _maxDistanceCoef = 2.2f;

            [SerializeField]
            private float _maxDistance = 150f;

            public void UpdateOffset(Transform hudPlace, float zoomFactor, float distance)
            {
                if (hudPlace == null)
                {
                    return;
                }

                // Mathf.Lerp clamps the ratio, so the coefficient runs from 0.7 at distance 0 to
                // 2.2 at 150 or more; a distance of 75 gives 1.45.
                var distanceCoef = Mathf.Lerp(_minDistanceCoef, _maxDistanceCoef, distance / _maxDistance);

                switch (ArenaSettings.CameraMode)
                {
                    // The offset is interpolated between the mode's from and to offsets by the
                    // zoom factor, then scaled by the distance coefficient.
                    case CameraMode.Tactic:
                        hudPlace.localPosition = Vector3.Lerp(tacticFromOffset, tacticToOffset,
                            zoomFactor) * distanceCoef;
                        break;
                    case CameraMode.ThirdPerson:
                        hudPlace.localPosition = Vector3.Lerp(thirdPersonFromOffset, thirdPersonToOffset,
                            zoomFactor) * distanceCoef;
                        break;
                    default:
                        // Unknown modes fall back to the third-person start offset and log an
                        // error.
                        hudPlace.localPosition = thirdPersonFromOffset * distanceCoef;
                        GameManager.Instance.LogError("wrong camera mode: {0}", ArenaSettings.CameraMode);
                        break;

                }
            }
        }
    }
}

/*
 * Turns touch input on mobile, and a held mouse button in the editor, into target selection, pinch
 * zoom and swipe boosts for the local player. OnUpdate runs once per frame. It clears the
 * per-frame flags, then UpdateSkyTouches tracks up to two fingers not held by the joysticks.
 * Finally a target is kept for a selected ability, re-picked from the attack joystick while
 * attacking, or remembered and cleared. All state is static, so finger slots, the zoom baseline
 * and targets carry over between calls.
 */
using System.Collections.Generic;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Controllers
{
    internal static class MobileControl
    {
        internal const float FindEnemiesRadius = 15f;

        /// <summary>
        /// Enemies more than 70 degrees off the joystick direction are never newly picked. In the
        /// tutorial, a target already held is kept until it drifts past 85 degrees.
        /// </summary>
        internal const float CatchTargetAngle = 70f;
        internal const float LoseTargetAngle = 85f;

        /// <summary>
        /// A sky touch counts as a swipe when released within 0.3 s after moving more than 30
        /// screen pixels. For example, 0.2 s and 50 px triggers a boost, while 0.4 s does not.
        /// </summary>
        private const float SwipeTime = 0.3f;
        private const float SwipeDist = 30f;

        /// <summary>
        /// Releasing a sky touch sooner than this turns on automatic re-targeting for a selected
        /// ability; a longer hold turns it off.
        /// </summary>
        private const float TouchTimeForManualTargeting = 0.5f;

        /// <summary>
        /// The target held when attack input stopped; FindAbilityTarget prefers it when no sky
        /// touch is active.
        /// </summary>
        private static GamePlayObject _lastAttackTarget;

        private static float _skyTouchStartTime;
        private static Vector2 _skyTouchStartPos;

        private static GamePlayObject _currentTarget;
        public static GamePlayObject CurrentTarget
        {
            get { return _currentTarget; }
            // Toggles OnTargeting so only the newly held object shows as targeted. Assigning the
            // same object again does nothing.
            private set
            {
                if (_currentTarget == value) return;

                if (_currentTarget != null)
                    _currentTarget.OnTargeting(false);

                _currentTarget = value;

                if (_currentTarget != null)
                    _currentTarget.OnTargeting(true);
            }
        }

        /// <summary>
        /// When true and an ability is selected, OnUpdate searches for a target each frame until
        /// one is found.
        /// </summary>
        private static bool _abilitySelectTarget;

        private static readonly List<Touch> _skyTouches = new List<Touch>();

        private static CurrentPlayerController CurrentPlayer
        {
            get { return CurrentPlayerController.Instance; }
        }

        private static JoystickController MoveJoystick
        {
            get { return Share.GameScene.Gui.MobileControls.MoveJoystick; }
        }
        private static JoystickController AttackJoystick
        {
            get { return Share.GameScene.Gui.MobileControls.AttackJoystick; }
        }

        private static bool FakeTouchExists
        {
            get { return DevelopManager.IsEditor && Input.GetMouseButton(0); }
        }
        private static bool FakeSkyTouchExists
        {
            get { return FakeTouchExists && !UICamera.isOverUI; }
        }

        internal static bool TouchExists
        {
            get { return FakeTouchExists || Input.touchCount > 0; }
        }
        internal static bool SkyTouchExists
        {
            get { return FakeSkyTouchExists || _skyTouches.Count > 0; }
        }

        internal static Vector2 LastTouchScreenSkyPos
        {
            get { return _lastTouchScreenSkyPos; }

            // Also converts the screen position to a world position through the scene service,
            // keeping the two values in step.
            private set
            {
                _lastTouchScreenSkyPos = value;
                LastTouchSkyPos = Share.GameScene.SceneService.GetWorldPos(value.MakeVector3(), true);
            }
        }
        internal static Vector3 LastTouchSkyPos { get; private set; }

        internal static bool SkyTouchReleased { get; private set; }
        internal static bool SkyTouchDoubleReleased { get { return false; } }
        internal static Vector2? SkySwipeDirection { get; private set; }

        internal static bool Attacking { get; private set; }
        
        /// <summary>
        /// The largest screen distance, scaled by screen width, at which a touch can pick an enemy
        /// for an ability. With a ratio of 1 that is 80 px.
        /// </summary>
        private static float MaxFindEnemiesScreenDist { get { return 80f * ArenaSettings.ScreenWidthRatio; } }

        private static bool AbilitySelected
        {
            get { return CurrentPlayer.ShipAbilitiesController.selectedAbility != AbilityId.None; } 
        }

        internal static bool DirectionChosen
        {
            get { return AttackJoystick.PressingTime > SwipeTime || AttackJoystick.Coords.SumLength() > SwipeTime; }
        }
        /// <summary>
        /// Finger ids occupying the two sky-touch slots; -1 marks a free slot.
        /// </summary>
        private static int _firstSkyTouchFinger = -1;
        private static int _secondSkyTouchFinger = -1;
        private static Vector2 _lastTouchScreenSkyPos;
        /// <summary>
        /// Pinch baseline: the finger distance at the last zoom step.
        /// </summary>
        private static float _lastSkyTouchesDistance;
        private static bool _wasTwoTouchesInPrevFrame;

        private static void Log(string format, params object[] args)
        {
            GameManager.Instance.Log(format, args);
        }

        /// <summary>
        /// Returns float.MaxValue for a null controller. Otherwise returns the angle between the
        /// given direction and the horizontal offset to the controller, minus the main camera's
        /// yaw.
        /// </summary>
        private static float AngleToTarget(Vector2 dir, GamePlayObject controller)
        {
            if (controller == null) return float.MaxValue;

            var cameraAngle = Camera.main.transform.eulerAngles.y;
            var dirToTarget = controller.transform.position - CurrentPlayer.transform.position;
            var vec = new Vector2(dirToTarget.x, dirToTarget.z);

            return VectorUtils.AngleBetweenVectors(dir, vec) - cameraAngle;
        }

        /// <summary>
        /// Scans every scene controller and keeps the visible enemy inside CatchTargetAngle with
        /// the lowest TargetFindingCoef. Also marks this frame as Attacking.
        /// </summary>
        private static GamePlayObject FindAttackTarget(Vector2 dir)
        {
            Attacking = true;

            var currentTargetAngle = ArenaUtils.ClampAndAbsAngle(AngleToTarget(dir, CurrentTarget));

            GamePlayObject best = null;
            var bestCoef = float.MaxValue;

            var firePos = CurrentPlayer.WeaponController == null //если оружие временно кончилось
                ? CurrentPlayer.Model.Ship.Template.GunPosition.FromNet()
                : CurrentPlayer.WeaponController.firePoint.position;
            foreach (var controller in Share.GameScene.Controllers)
            {
                // Objects under the ShadowFly effect are skipped and can't be targeted.
                if (controller == null || controller.Model.Effects.IsActive(EffectId.ShadowFly))
                    continue;

                var dirFromWeaponToTarget = controller.transform.position - firePos;
                var candidateDist = dirFromWeaponToTarget.magnitude;

                // Any hit on the given layer mask between the fire point and the candidate counts
                // as an obstacle and hides the candidate.
                var haveVisibleObstacles = Physics.Raycast(firePos, dirFromWeaponToTarget, candidateDist,
                        65536);

                if (!controller.Team.IsEnemyForPlayer() || haveVisibleObstacles) continue;

                var angle = ArenaUtils.ClampAndAbsAngle(AngleToTarget(dir, controller));
                if (angle > CatchTargetAngle) continue;

                var coef = TargetFindingCoef(controller.transform, angle, candidateDist);

                if (coef >= bestCoef) continue;

                best = controller;
                bestCoef = coef;
            }

            // Only in the tutorial: when nothing new qualifies, the current target is kept while
            // it stays within LoseTargetAngle.
            if (best == null && CurrentTarget != null && Share.GameScene.IsTutorial && currentTargetAngle < LoseTargetAngle)
                return CurrentTarget;

            return best;
        }
        
        /// <summary>
        /// On the first frame of a pair, only the baseline is recorded. Later frames zoom by the
        /// change in distance; fingers moving apart from 200 to 220 px call ChangeZoom(-20).
        /// Distances of 1 px or less are ignored and leave the baseline untouched.
        /// </summary>
        private static void HandleDoubleTouch(Touch firstTouch, Touch secondTouch)
        {
            var touchesDistance = Vector2.Distance(firstTouch.position, secondTouch.position);
            if (!_wasTwoTouchesInPrevFrame)
            {
                _lastSkyTouchesDistance = touchesDistance;
            }
            else if (touchesDistance > 1f)
            {
                Share.GameScene.SceneService.MainCamera.ChangeZoom(_lastSkyTouchesDistance - touchesDistance);
                _lastSkyTouchesDistance = touchesDistance;
            }
        }

        /// <summary>
        /// Walks this frame's touches, skipping those owned by either joystick. A new touch that
        /// misses the GUI layer takes the first free slot, and touches matching neither slot are
        /// ignored. HandleDoubleTouch runs only for whichever finger comes second in the loop, once
        /// its partner has been seen.
        /// </summary>
        private static void UpdateSkyTouches()
        {
            Touch? firstTouch = null, secondTouch = null;
            for (var i = 0; i < Input.touchCount; i++)
            {
                var touch = Input.GetTouch(i);
                var fingerId = touch.fingerId;
                if (fingerId == AttackJoystick.TouchFingerId || fingerId == MoveJoystick.TouchFingerId) continue;
                var pos = touch.position;
                var phase = touch.phase;

                if (phase == TouchPhase.Began && !Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(pos.MakeVector3()), float.MaxValue, LayersMasks.LAYER_GUI))
                {
                    // A touch that claims a slot gets no release or pinch handling in the frame it
                    // began.
                    if (_firstSkyTouchFinger < 0)
                    {
                        _firstSkyTouchFinger = fingerId;
                        LastTouchScreenSkyPos = pos;
                        _skyTouchStartTime = Time.time;
                        _skyTouchStartPos = pos;
                        if (AbilitySelected)
                        {
                            CurrentTarget = null;
                        }
                        continue;
                    }
                    if (_secondSkyTouchFinger < 0)
                    {
                        _secondSkyTouchFinger = fingerId;
                        // If the first finger came earlier in the loop, the pinch baseline is set
                        // now. Otherwise the touch is stored so the first finger's branch can pair
                        // with it later in the loop.
                        if (firstTouch.HasValue)
                        {
                            _lastSkyTouchesDistance = Vector2.Distance(pos, firstTouch.Value.position);
                        }
                        else
                        {
                            secondTouch = touch;
                        }
                        continue;
                    }
                }
                
                if (fingerId == _firstSkyTouchFinger)
                {
                    LastTouchScreenSkyPos = pos;
                    if (secondTouch.HasValue)
                    {
                        HandleDoubleTouch(touch, secondTouch.Value);
                        firstTouch = touch;
                    }
                    else
                    {
                        firstTouch = touch;
                    }
                    // On release: report SkyTouchReleased, pick an ability target if one is
                    // selected, and boost on a quick swipe. If a second finger is held, it is
                    // promoted to the first slot.
                    if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                    {
                        SkyTouchReleased = true;
                        if (AbilitySelected)
                        {
                            // Releasing after 0.3 s sets this true; releasing after 0.7 s sets it
                            // false.
                            _abilitySelectTarget = Time.time - _skyTouchStartTime < TouchTimeForManualTargeting;
                            CurrentTarget = FindAbilityTarget();
                        }
                        var swipe = pos - _skyTouchStartPos;
                        if (Time.time - _skyTouchStartTime < SwipeTime && swipe.magnitude > SwipeDist &&
                            CurrentPlayer != null && CurrentPlayer.Alive)
                        {
                            CurrentPlayer.BoostToDirection(false, swipe.x, swipe.y);
                            SkySwipeDirection = swipe;
                        }
                        if (_secondSkyTouchFinger >= 0)
                        {
                            _firstSkyTouchFinger = _secondSkyTouchFinger;
                            _secondSkyTouchFinger = -1;
                        }
                        else
                        {
                            _firstSkyTouchFinger = -1;
                        }
                    }
                }
                else if (fingerId == _secondSkyTouchFinger)
                {
                    if (firstTouch.HasValue)
                    {
                        HandleDoubleTouch(firstTouch.Value, touch);
                        secondTouch = touch;
                    }
                    else
                    {
                        secondTouch = touch;
                    }
                    if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                    {
                        _secondSkyTouchFinger = -1;
                    }
                }
            }

            // True only when both slots had a touch this frame. Otherwise the next paired frame
            // starts with a fresh baseline instead of zooming.
            _wasTwoTouchesInPrevFrame = firstTouch.HasValue && secondTouch.HasValue;
        }

        /// <summary>
        /// Lower is better, and the squared angle outweighs distance. For example, 10 degrees at 20
        /// units gives 120, while 5 degrees at 80 units gives 105 and wins. Returns float.MaxValue
        /// when the target is null or the player is missing or dead.
        /// </summary>
        private static float TargetFindingCoef(Transform target, float angle, float dist)
        {
            if (target == null || CurrentPlayer == null || !CurrentPlayer.Alive) return float.MaxValue;

            //angle ^= {0:180}
            //dist ^= >0
            //coef -> min
            var coef = angle*angle + dist;

            return coef;
        }

        /// <summary>
        /// опасный код, на случай непроверенных объектов
        /// </summary>
        private static bool CanBeTargetForAbility(Vector3 firePos, GamePlayObject controller, out float dist)
        {
            var dirToTarget = controller.transform.position - firePos;
            dist = dirToTarget.magnitude;

            // Requires a living enemy. Line of sight on the given layer mask is checked only when
            // IsFindFancedTargetAbilitySelected is false, and dist is always set. The controller
            // must not be null, since its transform is read first.
            return controller.Alive && controller.Team.IsEnemyForPlayer() &&
                (CurrentPlayer.ShipAbilitiesController.IsFindFancedTargetAbilitySelected() || 
                !Physics.Raycast(firePos, dirToTarget, dist, 65536));
        }

        /// <summary>
        /// With an active or just-released sky touch, picks the enemy whose screen position is
        /// closest to the last touch. Without a touch, reuses a still-valid _lastAttackTarget, or
        /// else ranks enemies by TargetFindingCoef against the upward direction.
        /// </summary>
        private static GamePlayObject FindAbilityTarget()
        {
            if (CurrentPlayer == null) return null;

            var firePos = CurrentPlayer.WeaponController == null //если оружие временно кончилось
                ? CurrentPlayer.Model.Ship.Template.GunPosition.FromNet()
                : CurrentPlayer.WeaponController.firePoint.position;

            float dist;
            var hasTouch = SkyTouchExists || SkyTouchReleased;

            if (!hasTouch && _lastAttackTarget != null &&
                CanBeTargetForAbility(firePos, _lastAttackTarget, out dist))
                return _lastAttackTarget;

            GamePlayObject best = null;
            // Starting at the pixel limit rejects enemies farther from the touch, such as one 100
            // px away when the limit is 80.
            var bestCoef = hasTouch ? MaxFindEnemiesScreenDist : float.MaxValue;

            foreach (var controller in Share.GameScene.Controllers)
            {
                if (controller == null || controller.Model.Effects.IsActive(EffectId.ShadowFly))
                    continue;

                if (!CanBeTargetForAbility(firePos, controller, out dist)) continue;

                float coef;
                if (hasTouch)
                {
                    var scrPos = Camera.main.WorldToScreenPoint(controller.transform.position);
                    coef = Vector3.Distance(new Vector2(scrPos.x, scrPos.y), LastTouchScreenSkyPos);
                }
                else
                {
                    var angle = ArenaUtils.ClampAndAbsAngle(AngleToTarget(Vector2.up, controller));
                    coef = TargetFindingCoef(controller.transform, angle, dist);
                }
                
                if (coef >= bestCoef) continue;

                best = controller;
                bestCoef = coef;
            }
            
            return best;
        }


        public static void OnStartScene()
        {
            // Binds the right and left boost buttons to BoostToDirection with true and false
            // respectively and a zero direction.
            Share.GameScene.Gui.MobileControls.RightBoostButton.SetOnClickAction(() => CurrentPlayer.BoostToDirection(true, 0, 0), false);
            Share.GameScene.Gui.MobileControls.LeftBoostButton.SetOnClickAction(() => CurrentPlayer.BoostToDirection(false, 0, 0), false);
        }
        public static void OnSelectAbility()
        {
            // Turns on automatic ability targeting and picks a target immediately.
            _abilitySelectTarget = true;
            CurrentTarget = FindAbilityTarget();
        }

        public static void OnUpdate(float dt)
        {
            // Per-frame outputs are cleared first, so they hold only for the frame in which
            // UpdateSkyTouches set them.
            SkyTouchReleased = false;
            SkySwipeDirection = null;
            Attacking = false;
            if (CurrentPlayer == null || !CurrentPlayer.Alive)
            {
                CurrentTarget = null;
                return;
            }

            UpdateSkyTouches();

            // Priority order: a selected ability keeps its target and searches only while
            // _abilitySelectTarget is set. Otherwise attack input re-picks the target every frame
            // from the attack joystick. With neither, the target is saved to _lastAttackTarget and
            // cleared.
            if (AbilitySelected)
            {
                if (CurrentTarget == null && _abilitySelectTarget)
                    CurrentTarget = FindAbilityTarget();
            }
            else if (Share.GameScene.AttackPressed)
            {
                CurrentTarget = FindAttackTarget(Share.GameScene.Gui.MobileControls.AttackJoystick.Coords);
            }
            else if (CurrentTarget != null)
            {
                _lastAttackTarget = CurrentTarget;
                CurrentTarget = null;
            }
        }
    }
}

/*
 * Drives the local player's ship physics. Each Update call reads movement input, applies turning
 * torque and thrust or braking force to the ship's Rigidbody, keeps the hull floating at the sky
 * surface level or pulls it down when above it, and drains energy while forced acceleration is on.
 * Boosts, timed impulses and forward blinks run through coroutines started on the owning
 * CurrentPlayerController. Starting or stopping movement, rotation, acceleration and boosts is
 * reported through Share.BattleActions.Move and mirrored in the engine sound controller. The class
 * is not a MonoBehaviour, so nothing happens unless its owner calls Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TorriRex.Model.Battle;
using TorriRex.Model.Config;

using UnityClient.Configs;
using UnityClient.Utility;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.PlayerScripts
{
    using SoundScripts;
    using SceneScripts;
    using Utility;

    public class PlayerShipMovement {
        public event Action OnMove;
        /// <summary>
        /// Set to zero when movement is blocked or there is no thrust input; otherwise it is the
        /// stick power relative to the template motor force.
        /// </summary>
        public float EnginePower { get; private set; }

        public float CurrentSpeed
        {
            get
            {
                // Speed as a fraction of the drag-limited top speed, 0 to 1, in any direction.
                return Mathf.Clamp01(shipRigidbody.velocity.magnitude / maxSpeed);
            }
        }
        public float maxSpeed
        {
            get
            {
                // Terminal speed of a constant force under Unity's linear drag: MotorForce 100,
                // mass 10 and drag 2 give 5. Forced acceleration doubles MotorForce and so doubles
                // this value.
                return MotorForce / (shipRigidbody.mass * shipRigidbody.drag);
            }
        }

        public bool isFlying()
        {
            // percentUnderSky is recomputed in Buoyancy, so this reflects the last Update; zero
            // means the hull is entirely above the surface level.
            return percentUnderSky <= 0;
        }

        private const float percentUnderSkyTrigger = 0.5f;
        private const float ForceAccelerationValue = 2;
        /// <summary>
        /// Energy needed to switch forced acceleration on; once on, it continues until energy falls
        /// below one fixed step's consumption.
        /// </summary>
        public const float MinEnergyForStartAcceleration = 5;

        public const float BACK_MOVEMENT_COEF = 0.9f;
        private const float BACK_BOOST_COEF = 0.9f;

        /// <summary>
        /// Seconds of continuous turning over which torque ramps from zero to full in Rotate.
        /// </summary>
        private const float ACCELERATION_ROTATE_TIME = 0.5f;

        private readonly CurrentPlayerController _player;
        private readonly TorriRex.Model.Battle.BattleShip _model;

        /// <summary>
        /// Ссылка на компонент RigidBody.
        /// </summary>
        private Rigidbody shipRigidbody;

        private Transform Ship
        {
            get { return _player.transform; }
        }
        /// <summary>
        /// Процент корабля в воде
        /// </summary>
        private float percentUnderSky;
        private float skyDownSurfaceY
        {
            get
            {
                return Share.GameScene.GetSkyDownSurfaceY(Ship.position);   
            }
        }

        /// <summary>
        /// таймер для определения возможности ускорения
        /// </summary>
        private float bustTimer;
        /// <summary>
        /// Проверка, ускорение движения
        /// </summary>
        internal bool IsForceAcceleration { get; private set; }

        /// <summary>
        /// Latched true once forced acceleration is active during any Update; nothing in this class
        /// resets it.
        /// </summary>
        public bool ForceAccelerationUsed;

        /// <summary>
        /// энергия потраченая на ускорение
        /// </summary>
        private float _forceAccelerationConsumption = 10f;
        /// <summary>
        /// Мощность двигателя
        /// </summary>
        private float MotorForce
        {
            get
            {
                return IsForceAcceleration ? _model.MotorForce * ForceAccelerationValue : _model.MotorForce;
            }
        }
        /// <summary>
        /// Мощность скачка на единицу энергии
        /// </summary>
        private float BoostPower
        {
            get { return _model.BoostPower; }
        }

        private bool isBlocked
        {
            get { return _model.Blocked; }
        }

        private bool isMovementBlocked
        {
            get { return _model.MovementBlocked; }
        }

        private bool isBoostBlocked
        {
            get { return _model.BoostBlocked; }
        }

        /// <summary>
        /// энергия потраченая на бросок
        /// </summary>
        private float energyForBoost;

        /// <summary>
        /// коэф оборотов шипинга
        /// </summary>
        private float rotationFactor;

        /// <summary>
        /// Требуемая потеря энергии при скачке при ускорении
        /// </summary>
        private readonly float boostPenaltyOxladKF = 0.5f;
        /// <summary>
        /// Коэффициент торможения
        /// </summary>
        private float brakeKF = 1.0f;

        /// <summary>
        /// Коэффициент вращения корабля
        /// </summary>
        private float rotationKF = 72.0f;
        /// <summary>
        /// Коэффициент силы плавучести, выталкивающей корабль из воды
        /// </summary>
        private float buoyancyKF = 3.0f;
        /// <summary>
        /// Коэффициент силы гравитации, притягивающей корабль к земле при полете
        /// </summary>
        private float gravityKF = 0.5f;
        /// <summary>
        /// Коэффициент силы вращения
        /// </summary>
        private float torqueKF = 0.00006f;

        private bool lastRotate;
        private bool lastMoved;

        /// <summary>
        /// Starts at zero, so boosts are refused until game time reaches bustTimer.
        /// </summary>
        private float lastBoostTime;

        private ImpulseSource _impulseSource;

        private List<GameObject> trailsList;

        /// <summary>
        /// DateTime.MinValue means no turn is in progress; it is set on the first turning frame and
        /// reset when input stops turning.
        /// </summary>
        private DateTime startRotateTime;

        private bool _calcDistance;

        private Vector3 _prevPosition;

        public PlayerShipMovement(CurrentPlayerController player, TorriRex.Model.Battle.BattleShip modelObject)
        {
            _player = player;
            _model = modelObject;

            AnimationCurve curve = _player.BoostCurve;
            int steps = _player.BoostSteps;
            float startTime = curve.keys[0].time;
            float endTime = curve.keys[curve.keys.Length - 1].time;
            float stepTime = (endTime - startTime) / steps;
            var boostMp = new List<float>();
            for (int i = 0; i < steps; ++i)
            {
                boostMp.Add(curve.Evaluate(startTime + i * stepTime));
            }

            shipRigidbody = Ship.GetComponent<Rigidbody>();

            TorriRex.Model.Config.ShipTemplate battleShip = _model.Ship.Template;

            // Cooldown, turn factor and boost energy come from the ship template. The ImprBursts
            // effect, if active at construction, scales boost energy by its Amount.
            bustTimer = (float)battleShip.BoostTimer;
            rotationFactor = battleShip.RotationFactor;
            energyForBoost = battleShip.BoostOxlad;

            if (player.Model.Effects.IsActive(EffectId.ImprBursts))
            {
                energyForBoost *= player.Model.Effects[EffectId.ImprBursts].Amount;
            }
        }

        /// <summary>
        /// Вызывается каждый кадр
        /// </summary>
        public void Update(float dt)
        {
            // Skips everything until the battle has a ship for this client.
            if (Share.MyShip == null)
            {
                return;
            }

            if (isMovementBlocked)
            {
                EnginePower = 0;
            }
            else
            {
                RotateAndMoveShip(dt);
            }

            // The stored source keeps pushing on every Update until fixed time passes its end
            // time, applied as an impulse with the default scaling.
            if (_impulseSource.EndTime > Time.fixedTime)
            {
                AddImpulse(_impulseSource.Direction*_impulseSource.Power);
            }

            ForceAccelerationUsed |= IsForceAcceleration;

            // Buoyancy runs after movement, so the braking check in Move uses the previous frame's
            // submersion.
            Buoyancy();
            
            ConsumeAccelerationEnergy(dt);
        }

        /// <summary>
        /// Текущая скорость в направлении носа корабля (отрицательная скорость в обратную сторону)
        /// </summary>
        private float CurrentForwardSpeed()
        {
            // Vector3.Angle returns 0 to 180 degrees, so this projects velocity onto the nose:
            // speed 10 at 120 degrees gives -5.
            float angle = Vector3.Angle(Ship.forward, shipRigidbody.velocity) * Mathf.PI / 180f;
            float cos = Mathf.Cos(angle);
            return shipRigidbody.velocity.magnitude * cos;
        }

        private float ForecastSpeed(float currentSpeed, float boostPower)
        {
            return currentSpeed + boostPower*maxSpeed;
        }

        private float PowerCorrectionCoef(float currentSpeed, float forecastedSpeed, float maxSpeed)
        {
            // Share of the planned speed change that still fits under the limit, clamped to 0..1.
            // Current 6, limit 10 and forecast 14 give 0.5; a ship already past the limit gets 0.
            return Mathf.Clamp01((maxSpeed - currentSpeed) / (forecastedSpeed - currentSpeed));
        }

        private Vector3 GetBoostImpulse(Vector3 dir)
        {
            // The boost direction is split into a forward part, cos, and a sideways part, sin,
            // relative to the nose; only the forward part is ever limited.
            float angle = VectorUtils.AngleBetweenVectors(Ship.forward, dir) * Mathf.PI / 180f;
            float sin = Mathf.Sin(angle);
            float cos = Mathf.Cos(angle);

            float currentSpeed = CurrentForwardSpeed();
            
            if (cos > 0)
            {
                float forecastedSpeed = ForecastSpeed(currentSpeed, cos);
                if (forecastedSpeed <= maxSpeed)
                {
                    return dir.normalized;
                }
                // With cos 1, current speed 6 and maxSpeed 10, the forecast is 16 and the
                // coefficient 4/10, so the forward part shrinks to 0.4.
                cos *= PowerCorrectionCoef(currentSpeed, forecastedSpeed, maxSpeed);
            }
            else
            {
                // Backward boosts are weakened by BACK_BOOST_COEF and limited to that same
                // fraction of maxSpeed in reverse.
                cos *= BACK_BOOST_COEF;
                float forecastedSpeed = ForecastSpeed(currentSpeed, cos);
                if (forecastedSpeed >= -maxSpeed * BACK_BOOST_COEF)
                {
                    return dir.normalized * BACK_BOOST_COEF;
                }
                cos *= PowerCorrectionCoef(currentSpeed, forecastedSpeed, -maxSpeed * BACK_BOOST_COEF);
            } 

            // Recombined in the ship's frame; with a reduced forward part the result is shorter
            // than one unit.
            return Ship.transform.forward * cos + Ship.transform.right * sin;
        }

        /// <summary>
        /// Сделать бросок
        /// </summary>
        public bool DoBoost(Vector3 dir)
        {
            if (_player == null || Share.BattleActions == null)
            {
                return false;
            }

            if (isFlying() || isBoostBlocked)
            {
                return false;
            }

            // Cooldown of bustTimer seconds since the last successful boost.
            if (Time.time < lastBoostTime + bustTimer)
            {
                return false;
            }
            // Flattened so the boost stays horizontal.
            dir.y = 0;

            var impulse = GetBoostImpulse(dir);
            // With less energy than the boost cost the impulse is halved; no energy is deducted
            // here, and only the Boost move is reported.
            if (_model.Mp < energyForBoost)
            {
                impulse *= boostPenaltyOxladKF;
            }

            // Stamped before the coroutine starts, so Move suppresses braking for the whole
            // cooldown.
            lastBoostTime = Time.time;

            Vector3 power = impulse * BoostPower;
            _player.StartCoroutine(BoostCoroutine(power, _player.BoostCurve, _player.BoostSteps));
            _player.PlayerSoundsController.boostSourceController.Play(_player);

            Share.BattleActions.Move(MoveType.Boost);
            return true;
        }

        /// <summary>
        /// Корутин для запуска ShipBoost
        /// </summary>
        /// <param name="power">сила</param>
        /// <param name="curve">кривая мощности</param>
        /// <param name="steps">разбиения</param>
        private IEnumerator BoostCoroutine(Vector3 power, AnimationCurve curve, int steps)
        {
            // Samples the curve at evenly spaced times from its first key, and the last key's time
            // is never reached. Keys 0 to 1 with 4 steps give samples at 0, 0.25, 0.5 and 0.75,
            // each followed by a 0.25 s wait.
            float startTime = curve.keys[0].time;
            float endTime = curve.keys[curve.keys.Length - 1].time;
            float stepTime = (endTime - startTime) / steps;
            for (int i = 0; i < steps; ++i)
            {
                float eval = curve.Evaluate(startTime + i * stepTime);
                Vector3 torqueDir = power;
                VectorUtils.Rotate90Negate(ref torqueDir);
                // Each step also adds torque around an axis obtained from the boost vector by
                // VectorUtils.Rotate90Negate, scaled by mass and the player's BoostTorqueCoef.
                shipRigidbody.AddTorque(torqueDir * shipRigidbody.mass * _player.BoostTorqueCoef);
                AddImpulse(power*eval);
                yield return new WaitForSeconds(stepTime);
            }
        }


        public void AddImpulseSource(ImpulseSource imp)
        {
            // Replaces any previous source; only one is applied at a time.
            _impulseSource = imp;
        }


        /// <summary>
        /// Применить импульс к кораблю
        /// </summary>
        /// <param name="impulse">сила</param>
        /// <param name="ignoreMass">игнорировать масу</param>
        public void AddImpulse(Vector3 impulse, bool ignoreMass = true)
        {
            if (shipRigidbody)
            {
                // Drag is clamped to 1..5 and squared. With drag 2 the factor is 4 as an impulse,
                // or 40000 as a continuous force when ignoreMass is false.
                var drag = Mathf.Clamp(shipRigidbody.drag, 1, 5);
                shipRigidbody.AddForce(impulse * (drag * drag * (ignoreMass ? 1 : 10000)), ignoreMass ? ForceMode.Impulse : ForceMode.Force);
            }
        }

        private void ConsumeAccelerationEnergy(float dt)
        {
            if (Share.BattleActions != null)
            {
                // Near-zero energy turns acceleration off directly, without the sound change and
                // StopAccelerate report that SetForceAcceleration sends.
                if (Share.CurrentBattle.Me.Mp < 0.00001f)
                {
                    IsForceAcceleration = false;
                }

                if (IsForceAcceleration)
                {
                    // Continuous drain: 10 per second times this frame's dt.
                    Share.BattleActions.ConsumeMp(_forceAccelerationConsumption * dt, BarsChangeReason.Acceleration);
                }
            }
        }

        /// <summary>
        /// Проверка и установка флага ускорения
        /// </summary>
        public void SetForceAcceleration(bool value)
        {
            // Two cases refuse. One is a request to accelerate with less energy than one fixed
            // step costs (10 × fixedDeltaTime, 0.2 at 0.02 s). The other is having less than
            // MinEnergyForStartAcceleration while not yet accelerating; that case also fires for
            // value false, which leaves the flag false anyway.
            if ((value && _model.Mp < _forceAccelerationConsumption * Time.fixedDeltaTime) || (!IsForceAcceleration && _model.Mp < MinEnergyForStartAcceleration))
            {
                if (IsForceAcceleration)
                {
                    _player.PlayerSoundsController.engineSoundController.OnStopAcceleration();
                    Share.BattleActions.Move(MoveType.StopAccelerate);
                }

                IsForceAcceleration = false;
                return;
            }

            // Sound and move reports are sent only when the state actually changes.
            if (IsForceAcceleration == value)
            {
                return;
            }

            IsForceAcceleration = value;
            if (value)
            {
                _player.PlayerSoundsController.engineSoundController.OnStartAcceleration();
                Share.BattleActions.Move(MoveType.StartAccelerate);
            }
            else
            {
                _player.PlayerSoundsController.engineSoundController.OnStopAcceleration();
                Share.BattleActions.Move(MoveType.StopAccelerate);
            }
        }

        /// <summary>
        /// Все о движении корабля
        /// </summary>
        private void RotateAndMoveShip(float dt)
        {
            float power;
            float angle;
            // angle is in degrees and power is signed, negative for reverse.
            GetInputParams(out power, out angle);

            EnginePower = 0f;

            // Less than one degree counts as no turn; ending a turn resets startRotateTime, so the
            // next turn ramps up from zero torque again.
            bool haveRotate = Mathf.Abs(angle) > 1f;
            if (haveRotate)
            {
                Rotate(angle, dt);
            }
            else if (startRotateTime > DateTime.MinValue)
            {
                startRotateTime = DateTime.MinValue;
            }

            const float MINIMUM_POWER_FOR_MOVE = 0.01f; //minimum think value for better precision
            bool havePower = Mathf.Abs(power) > MINIMUM_POWER_FOR_MOVE;

            // Move runs before SetForceAcceleration, so this frame's thrust uses the acceleration
            // state left by the previous frame.
            Move(power, haveRotate, havePower);

            SetForceAcceleration(havePower && Share.GameScene.AccelerationPressed);
            SetMovementSound(havePower, haveRotate);

            // Sums straight-line steps between frames only while CalcDistance is on.
            if (CalcDistance)
            {
                DistancePassed += Vector3.Distance(shipRigidbody.transform.position, _prevPosition);
                _prevPosition = shipRigidbody.transform.position;
            }
        }

        private void GetInputParams(out float power, out float angle)
        {
            if (DevelopManager.IsMobile)
            {
                if (Share.GameScene.Gui.MobileControls.MoveJoystick.Pressed)
                {
                    if (Share.GameScene.SceneService.MainCamera.RotateForPlayer)
                    {
                        // With the camera following the ship's rotation, the angle is measured
                        // from straight up on the stick, and forward stick gives the power.
                        angle = VectorUtils.AngleBetweenVectors(Vector2.up, Share.GameScene.MoveCoords);
                        power = Share.GameScene.MoveCoords.y;
                    }
                    else
                    {
                        // Otherwise the nose direction is expressed in screen terms by rotating up
                        // by camera yaw minus ship yaw. Power is the stick's |x| + |y| times the
                        // cosine of the angle to the nose, so it turns negative when the stick
                        // points behind the ship.
                        float playerRotation = -_player.transform.rotation.eulerAngles.y;
                        float cameraRotation = Camera.main.transform.rotation.eulerAngles.y; 
                        Vector2 direction = VectorUtils.Rotate(Vector2.up, playerRotation + cameraRotation);
                        angle = VectorUtils.AngleBetweenVectors(direction, Share.GameScene.MoveCoords);
                        power = (Mathf.Abs(Share.GameScene.MoveCoords.x) + Mathf.Abs(Share.GameScene.MoveCoords.y)) * Mathf.Cos(angle * Mathf.Deg2Rad);
                    }
                }
                else
                {
                    angle = 0;
                    power = 0;
                }
            }
            else
            {
                // Desktop input only turns at full rate: any positive x gives 90 degrees and any
                // negative x gives -90, which makes sin ±1 in Rotate.
                if (Share.GameScene.MoveCoords.x > 0)
                {
                    angle = 90;
                }
                else if (Share.GameScene.MoveCoords.x < 0)
                {
                    angle = -90;
                }
                else
                {
                    angle = 0;
                }

                power = Share.GameScene.MoveCoords.y;
            }
        }

        private void Rotate(float angle, float dt)
        {
            float turnState = rotationFactor * rotationKF * dt;

            float acceleration;
            if (startRotateTime <= DateTime.MinValue)
            {
                startRotateTime = DateTime.UtcNow;
                acceleration = 0;
            }
            else
            {
                // Measured with DateTime.UtcNow, so the ramp follows real time, not game time; the
                // first turning frame applies no torque.
                float rotatedTime = (float)(DateTime.UtcNow - startRotateTime).TotalSeconds;
                float accelerationProgress = rotatedTime / ACCELERATION_ROTATE_TIME;
                acceleration = shipRigidbody.mass * rotationFactor * torqueKF * Mathf.Clamp01(accelerationProgress);
            }

            // At 90 degrees with the ramp complete, rotationFactor 1, mass 1000 and dt 0.02 give
            // 72 × 0.02 × 1000 × 0.00006 ≈ 0.086 of torque.
            Vector3 torqueValue = Vector3.up * Mathf.Sin(angle * Mathf.Deg2Rad) * turnState * acceleration;
            shipRigidbody.AddTorque(torqueValue);
        }

        private void Move(float power, bool haveRotate, bool havePower)
        {
            // Braking is suppressed while steering, thrusting or inside the boost cooldown window,
            // so it does not act on boost momentum.
            bool justMove = havePower || haveRotate || Time.time < lastBoostTime + bustTimer;

            Vector3 force;
            if (havePower)
            {
                power *= MotorForce;
                // Full stick gives 1, or 2 while forced acceleration doubles MotorForce.
                EnginePower = power/_model.Ship.Template.MotorForce;
                force = Ship.TransformDirection(new Vector3(0, 0, power));
                // The vertical part is dropped so thrust stays horizontal when the hull is
                // pitched.
                force.y = 0;

                if (OnMove != null)
                {
                    OnMove();
                }
            }
            else if (!justMove && percentUnderSky > 0 && shipRigidbody.velocity.sqrMagnitude > 10)
            {
                // Braking needs the hull touching the surface level (percentUnderSky above zero)
                // and a speed above √10 ≈ 3.16. It then opposes velocity with full motor force
                // times brakeKF, also kept horizontal.
                force = -shipRigidbody.velocity.normalized*MotorForce*brakeKF;
                force.y = 0;
            }
            else
            {
                force = Vector3.zero;
            }

            if (force.sqrMagnitude > 0.01f) //Для производительности
            {
                shipRigidbody.AddForce(force);
            }
        }
        private void SetMovementSound(bool havePower, bool haveRotate)
        {
            // Sounds and moves trigger only on changes of havePower and haveRotate since the
            // previous call.
            if (lastMoved != havePower)
            {
                if (havePower)
                {
                    _player.PlayerSoundsController.engineSoundController.OnStartEngine();
                    if (Share.CurrentBattle != null)
                    {
                        Share.BattleActions.Move(MoveType.StartMove);
                    }
                }
                else
                {
                    _player.PlayerSoundsController.engineSoundController.OnStopEngine();
                    if (Share.CurrentBattle != null)
                    {
                        Share.BattleActions.Move(MoveType.StopMove);
                    }

                    // Dropping thrust while still turning switches the engine sound over to the
                    // rotate sound.
                    if (haveRotate)
                    {
                        _player.PlayerSoundsController.engineSoundController.OnStartRotate();
                        if (Share.CurrentBattle != null)
                        {
                            Share.BattleActions.Move(MoveType.StartRot);
                        }
                    }
                }
                lastMoved = havePower;
            }

            if (lastRotate != haveRotate)
            {
                // The smooth rotate variants are used while thrust is still on.
                if (!haveRotate && _player.PlayerSoundsController.engineSoundController.playingRotateSound)
                {
                    if (havePower)
                    {
                        _player.PlayerSoundsController.engineSoundController.OnSmoothStopRotate();
                    }
                    else
                    {
                        _player.PlayerSoundsController.engineSoundController.OnStopRotate();
                    }
                    if (Share.CurrentBattle != null)
                    {
                        Share.BattleActions.Move(MoveType.StopRot);
                    }
                }
                else if (haveRotate)
                {
                    if (havePower)
                    {
                        _player.PlayerSoundsController.engineSoundController.OnSmoothStartRotate();
                    }
                    else
                    {
                        _player.PlayerSoundsController.engineSoundController.OnStartRotate();
                    }
                    if (Share.CurrentBattle != null)
                    {
                        Share.BattleActions.Move(MoveType.StartRot);
                    }
                }
                lastRotate = haveRotate;
            }
        }

        private void Buoyancy()
        {
            var bounds = Ship.GetComponent<Collider>().bounds;
            // Fraction of collider height below the surface level. With height 2, surface 0 and
            // ship y 0.5, it is (0 + 1 − 0.5) / 2 = 0.25; it reaches 0 once the centre is half a
            // height above the surface.
            percentUnderSky = Mathf.Clamp01((skyDownSurfaceY + bounds.size.y * 0.5f - Ship.transform.position.y) / bounds.size.y);
            if (percentUnderSky > 0)
            {
                // Fires on every Update while more than half the hull is under the level, not just
                // once.
                if (percentUnderSky > percentUnderSkyTrigger && _player.OnBuyonce != null)
                {
                    _player.OnBuyonce.Invoke(_player);
                }

                // The point is offset against the hull's tilt along its right and forward axes, so
                // the lift lands on the lower end and levels the ship.
                Vector3 pos = Ship.transform.TransformPoint(-new Vector3(Ship.transform.right.y * bounds.size.x * 0.5f, 0, Ship.transform.forward.y * bounds.size.z * 0.5f));

                // Upward acceleration scales with submersion, up to 3 × gravity when fully under.
                shipRigidbody.AddForceAtPosition(Physics.gravity * -percentUnderSky*buoyancyKF, pos, ForceMode.Acceleration);
            }
            else
            {
                // Above the level the ship only gets an extra downward acceleration of half
                // gravity.
                shipRigidbody.AddForce(Physics.gravity*gravityKF, ForceMode.Acceleration);
            }
        }

        public bool CalcDistance
        {
            get { return _calcDistance; }
            set
            {
                _calcDistance = value;
                // Either value restarts measurement from the current position; DistancePassed
                // itself is never reset here.
                _prevPosition = shipRigidbody.transform.position;
            }
        }

        public float DistancePassed { get; private set; }

        private IEnumerator BlinkRoutine(Transform transform, float distance, TimeSpan duration)
        {
            float startTime = Time.time;
            float prevTime = Time.time;
            float dur = (float)duration.TotalSeconds;
            while (Time.time < startTime + dur)
            {
                yield return null;
                // Each frame moves the share of the distance matching elapsed time, so the total
                // approaches the distance over the duration; the first move happens one frame
                // after start.
                float dist = distance*(Time.time - prevTime)/dur;

                // The ray uses layer mask 65536 and reaches only as far as this frame's step; on a
                // hit the step is still taken and the blink ends early.
                if (Physics.Raycast(Ship.position, Ship.forward, dist, 65536))
                {
                    transform.Translate(Vector3.forward*dist, Space.Self);
                    break;
                }

                transform.Translate(Vector3.forward*dist, Space.Self);
                prevTime = Time.time;
            }
        }

        public void BlinkForward(float distance, TimeSpan duration)
        {
            // Runs on the player's transform, the same one BlinkRoutine's raycast starts from.
            _player.StartCoroutine(BlinkRoutine(_player.transform, distance, duration));


        }
    }
}

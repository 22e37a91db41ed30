/*
 * Drives physics-based AI monsters. Each FixedUpdate holds the body near a preferred height,
 * attacks when a subclass allows it, re-picks move and attack targets from their strategies from
 * time to time, and steers along the Seeker's A* path. Steering yaws the rigidbody toward the next
 * waypoint or the attack target and pushes forward once it roughly faces it; near the goal it
 * brakes instead. MovementUtils adds helpers for circling a point in angle steps.
 */
using UnityEngine;
using TorriRex.Model.Config;
using TorriRex.Model.Battle;
using UnityClient;
using UnityClient.Controllers;
using UnityClient.Utility;
using UnityClient.Configs;

namespace UnityClient.Bots
{
    public abstract class Monsters : BotBase
    {
        protected bool aStarMovement = true;
        public float speed = 250;
        public float preferYPos = 7;
        public float yVelocity = 1;
        public float sight = 75;
        public float angularSpeed = 2.5f;
        /// <summary>
        /// A waypoint counts as reached once the horizontal distance to it drops below this value.
        /// </summary>
        private const float DISTANCE_TO_NEXT_WAYPOINT = 2f;
        private const float SQR_DISTANCE_FOR_STOP_TURNING = 1f;

        /// <summary>
        /// Paths are re-requested whenever counter is a multiple of this, so with 50 the path is
        /// rebuilt every 50 physics steps.
        /// </summary>
        protected static int framesToUpdatePath = 50;
        protected static float preferDistanceToTarget = 15f;
        public static float stopForceCoef = 0.4f;
        public static float brakeForceCoef = 1.2f;

        public Transform[] FirePoints;
        public Transform RotationElement;
        public Transform Shadow;
        public Transform CurrentMoveTarget;
        public Transform CurrentAttackTarget;
        protected Pathfinding.Path path;
        protected Seeker seeker;
        protected float LastAttackTime;
        protected MonsterStrategy MoveStrategy;
        protected MonsterStrategy AttackStrategy;
        public AttackType attackType;

        public Rigidbody currentRigidbody { get; private set; }

        public float damage { get; private set; }
        public float attackDistance { get; protected set; }

        protected int currentWaypoint;
        protected int counter;

        public GameObject Bullet;

        /// <summary>
        /// The team is set before base.Start runs. Gravity is off because RayToSky holds the
        /// height, and targets are chosen before the first path request, which is only sent when a
        /// move target exists.
        /// </summary>
        protected override void Start()
        {
            SetTeam(GetTeam());
            LastAttackTime = 0;
            base.Start();
            currentRigidbody = GetComponent<Rigidbody>();
            currentRigidbody.useGravity = false;
            seeker = GetComponent<Seeker>();
            DetermineMoveTarget();
            DetermineAttackTarget();
            if (CurrentMoveTarget != null)
                seeker.StartPath(CurrentTransform.position, CurrentMoveTarget.position, OnPathComplete);
        }

        protected virtual Team GetTeam()
        {
            return Team.Red;
        }

        protected override void SetConfigParameters(BotParams parameters)
        {
            base.SetConfigParameters(parameters);
            speed = parameters.Speed;
            preferYPos = parameters.PreferYPos;
            angularSpeed = parameters.AngularSpeed;
            sight = parameters.Sight;
            yVelocity = parameters.YVelocity;
        }
        /// <summary>
        /// The weapon entry's first float is read as damage and its second as attack distance.
        /// </summary>
        protected virtual void SetConfigParameters(WeaponParameters parameters)
        {
            damage = parameters.getFloat(0);
            attackDistance = parameters.getFloat(1);
        }

        /// <summary>
        /// The redetermination check runs before counter is incremented, so targets are re-picked
        /// on the very first step (counter 0) and then every 200 steps.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            if (aStarMovement)
            {
                RayToSky();
                if (CanAttack())
                {
                    AttackTarget();
                }

                if (IsNeedToRedetermineTarget())
                {
                    DetermineMoveTarget();
                    DetermineAttackTarget();
                }

                counter++;
                MoveToTarget();
            }
        }

        protected virtual bool IsNeedToRedetermineTarget()
        {
            return (counter % 200 == 0);
        }

        public abstract void AttackTarget();
        /// <summary>
        /// A failed path is ignored and any previous path stays in use; a successful one restarts
        /// following from waypoint 0.
        /// </summary>
        private void OnPathComplete(Pathfinding.Path p)
        {
            if (p.error)
            {
                return;
            }

            path = p;
            currentWaypoint = 0;
        }

        protected bool IsReachTargetByPath()
        {
            return path == null || currentWaypoint >= path.vectorPath.Count;
        }

        protected virtual bool IsReachAttackTarget()
        {
            return EnemyInView() && DistanceToTarget(CurrentAttackTarget) < attackDistance;
        }

        /// <summary>
        /// The goal also counts as reached early when the move target is the attack target and it
        /// is already in attack range with line of sight.
        /// </summary>
        protected virtual bool IsReachTarget()
        {
            if (IsReachTargetByPath())
            {
                return true;
            }
            if (CurrentMoveTarget == CurrentAttackTarget && IsReachAttackTarget())
            {
                return true;
            }

            return false;
        }

        protected void SearchPath()
        {
            seeker.StartPath(CurrentTransform.position, CurrentMoveTarget.position, OnPathComplete);
        }

        /// <summary>
        /// Moves a fraction of the height error each step: at y 5 with preferYPos 7, yVelocity 1
        /// and a 0.02 s step, the body rises 0.04.
        /// </summary>
        protected void RayToSky()
        {
            var delta = preferYPos - CurrentTransform.position.y;
            CurrentTransform.position += Vector3.up * delta * Time.deltaTime * yVelocity;
        }

        /// <summary>
        /// Horizontal only: with speed 250 and stopForceCoef 0.4, a velocity of 2 along x gives
        /// 200, which MoveToWaypoint applies negated.
        /// </summary>
        private Vector3 GetStopingForce()
        {
            var result = currentRigidbody.velocity * speed * stopForceCoef;
            result.y = 0;
            return result;
        }

        private Vector3 GetBrakeForce()
        {
            var result = currentRigidbody.velocity * brakeForceCoef;
            result.y = 0;
            return result;
        }

        /// <summary>
        /// The flattened, normalized direction makes the push equal to speed at any distance, minus
        /// horizontal velocity times brakeForceCoef; at speed 250 and velocity 10 toward the
        /// waypoint the net is 250 - 12 = 238.
        /// </summary>
        private Vector3 GetMovementForce(Vector3 destination)
        {
            destination.y = 0;
            var force = destination.normalized * speed;
            force -= GetBrakeForce();
            return force;
        }

        private float DistanceToWaypoint(int waypointNum)
        {
            float xDist = CurrentTransform.position.x - path.vectorPath[waypointNum].x;
            float zDist = CurrentTransform.position.z - path.vectorPath[waypointNum].z;
            return Mathf.Sqrt(xDist * xDist + zDist * zDist);
        }

        /// <summary>
        /// Advances when the current point is within reach or, if another point follows, when that
        /// point is no farther than the current one, which skips points already passed. The force
        /// is built first, so this step still aims at the old point.
        /// </summary>
        private Vector3 GetMoveForce(Vector3 v)
        {
            var dest = v - CurrentTransform.position;
            var force = GetMovementForce(dest);

            float dist = DistanceToWaypoint(currentWaypoint);
            if (((currentWaypoint < path.vectorPath.Count - 1) && ((dist < DISTANCE_TO_NEXT_WAYPOINT) || (DistanceToWaypoint(currentWaypoint + 1) <= dist))) ||
                dist < DISTANCE_TO_NEXT_WAYPOINT)
            {
                ++currentWaypoint;
            }

            return force;
        }

        /// <summary>
        /// Vertical parts are dropped so only yaw is steered; a target closer than 0.1 horizontally
        /// counts as faced.
        /// </summary>
        private void TurnToTarget(Vector3 targetPosition, out bool lookToTarget)
        {
            var targetDir = targetPosition - transform.position;
            targetDir.y = 0;
            var ds = targetDir.sqrMagnitude;
            if (ds < 0.01f)
            {
                lookToTarget = true;
                return;
            }

            var lookRot = Quaternion.LookRotation(targetDir);
            lookRot = new Quaternion(0, lookRot.y, 0, lookRot.w);

            var vel = currentRigidbody.angularVelocity;

            var selfRot = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
            var angle = Quaternion.Angle(selfRot, lookRot);
            // Desired spin scales with the angle over half the sight cone: with sight 75, an 18.75
            // degree angle gives 0.5, so angularSpeed 2.5 becomes 1.25, and 37.5 degrees or more
            // uses full speed.
            var targetAngularSpeedCoeff = Mathf.Clamp01(angle / (sight * 0.5f));
            var targetAngularSpeed = angularSpeed * targetAngularSpeedCoeff;

            if (CurrentTransform.forward.x * targetDir.z - CurrentTransform.forward.z * targetDir.x > 0)
            {
                targetAngularSpeed = -targetAngularSpeed;
            }

            // Keeps 80% of the current yaw rate and blends in 20% of the target, so from rest a
            // target of 1.25 gives 0.25.
            var angSpeed = vel.y * 0.8f + targetAngularSpeed * 0.2f;
            Debug.DrawLine(transform.position, targetPosition);
            currentRigidbody.angularVelocity = new Vector3(vel.x, angSpeed, vel.z);
            lookToTarget = angle < sight * 0.5f || ds < 1;
        }


        private void MoveToWaypoint()
        {
            bool lookToTarget;
            // This flag is true when linear speed is below 1; while nearly still and not facing
            // the target, no force is added, so the monster turns in place first.
            var angularVelocity = currentRigidbody.velocity.magnitude < 1;
            Vector3 force;
            var isReachTarget = IsReachTarget();
            if (isReachTarget)
            {
                force = -GetStopingForce();
                if (CurrentAttackTarget != null)
                {
                    TurnToTarget(CurrentAttackTarget.position, out lookToTarget);
                    if (!lookToTarget && angularVelocity)
                    {
                        return;
                    }
                }
            }
            else
            {
                var targetPosition = path.vectorPath[currentWaypoint];
                TurnToTarget(targetPosition, out lookToTarget);

                if (!lookToTarget && angularVelocity)
                {
                    return;
                }

                force = GetMoveForce(targetPosition);
            }
            currentRigidbody.AddForce(force, ForceMode.Acceleration);
        }

        /// <summary>
        /// Does nothing while a path request is pending. A missing move target is re-picked and a
        /// path requested at once; otherwise the path is refreshed every framesToUpdatePath steps.
        /// </summary>
        public void MoveToTarget()
        {
            if (!seeker.IsDone())
            {
                return;
            }

            if (CurrentMoveTarget == null)
            {
                DetermineMoveTarget();
                if (CurrentMoveTarget == null)
                {
                    return;
                }
                SearchPath();
            }
            else if ((counter % framesToUpdatePath == 0))
            {
                SearchPath();
            }

            MoveToWaypoint();

            // Adding down times the vertical velocity cancels it, leaving height to RayToSky.
            currentRigidbody.velocity += Vector3.down * currentRigidbody.velocity.y;
        }

        /// <summary>
        /// Null gives no target; AttackPlayerMonster gives the local player's transform, or the
        /// monster's own when there is no player controller; other strategies give the monster's
        /// own transform.
        /// </summary>
        protected Transform StrategyDestination(MonsterStrategy strategy)
        {
            if (strategy == MonsterStrategy.Null)
            {
                return null;
            }

            if ((strategy == MonsterStrategy.AttackPlayerMonster))
            {
                if (Share.Room.CurrentPlayerController)
                {
                    return Share.Room.CurrentPlayerController.transform;
                }
                else
                {
                    return transform;
                }
            }
            return transform;
        }

        public void DetermineAttackTarget()
        {
            CurrentAttackTarget = StrategyDestination(AttackStrategy);
        }

        public void DetermineMoveTarget()
        {
            CurrentMoveTarget = StrategyDestination(MoveStrategy);
        }

        public virtual Damage GetCurrentDamage()
        {
            return new Damage(damage, DamageType.Cannon, false);
        }

        public virtual bool CanAttack()
        {
            return false;
        }

        /// <summary>
        /// Re-picks a missing attack target first. The ray is limited to attackDistance and a fixed
        /// layer mask, and succeeds only if the first hit belongs to a hostile team; an attack
        /// distance near zero gives false.
        /// </summary>
        protected bool EnemyInView()
        {
            if (CurrentAttackTarget == null)
            {
                DetermineAttackTarget();
            }
            if (attackDistance < 0.00001f || CurrentAttackTarget == null)
            {
                return false;
            }
            RaycastHit hit;
            bool hitSomth = Physics.Raycast(transform.position, CurrentAttackTarget.position - transform.position, out hit, attackDistance, 507904);
            return hitSomth && TeamUtils.IsEnemies(Team, ArenaUtils.Team(hit.transform));
        }

        /// <summary>
        /// Horizontal distance only; a missing target gives 0.
        /// </summary>
        protected float DistanceToTarget(Transform target)
        {
            if (target)
            {
                Vector3 targetPosition = CurrentTransform.position;
                targetPosition.y = 0;
                Vector3 targetPosition2 = target.position;
                targetPosition2.y = 0;
                return (targetPosition - targetPosition2).magnitude;
            }
            else
            {
                return 0f;
            }
        }

        /// <summary>
        /// The trigger collider stops blocking bodies, and Null strategies make later target picks
        /// return null, which halts MoveToTarget.
        /// </summary>
        public override void Death()
        {
            if (GetComponent<Collider>() != null)
            {
                GetComponent<Collider>().isTrigger = true;
            }
            MoveStrategy = MonsterStrategy.Null;
            AttackStrategy = MonsterStrategy.Null;
        }
        /// <summary>
        /// GetBotParams throws here, so a subclass must override it before this is called.
        /// </summary>
        public void UpdateConfigParameters()
        {
            SetConfigParameters(GetBotParams());
            SetConfigParameters(GetWeaponParameters());
        }

        protected virtual BotParams GetBotParams()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Machinegun maps to the QuadPlasmer entry and Rocket to the Boss entry; other attack
        /// types throw.
        /// </summary>
        protected virtual WeaponParameters GetWeaponParameters()
        {
            switch (attackType)
            {
                case AttackType.Machinegun:
                    return BotsWeaponConfig.data[BotWeaponType.QuadPlasmer];
                case AttackType.Rocket:
                    return BotsWeaponConfig.data[BotWeaponType.Boss];
                default:
                    throw new System.NotImplementedException("unknown attack Type for bot " + attackType);

            }
        }

        public override void DamageApplied(HitInfo hit)
        {
            base.DamageApplied(hit);
            DetermineAttackTarget();
            DetermineMoveTarget();
        }
    }

    public static class MovementUtils
    {
        private static bool IsInBounds(float value, float minStepAngleBound, float maxStepAngleBound)
        {
            return value > minStepAngleBound && value <= maxStepAngleBound;
        }

        /// <summary>
        /// Tries step counts from 1 upward and returns the first angle within (min, max]: for 90
        /// with bounds 20 and 40, 90 and 45 fail and 3 steps of 30 fit. Throws when no count up to
        /// angleWhirling / min fits.
        /// </summary>
        public static float DetermineAngle(float angleWhirling, float minStepAngleBound, float maxStepAngleBound, out int stepsCount)
        {
            for (int i = 1; i <= (angleWhirling / minStepAngleBound); ++i)
            {
                var angleStep = angleWhirling / i;
                if (IsInBounds(angleStep, minStepAngleBound, maxStepAngleBound))
                {
                    stepsCount = i;
                    return angleStep;
                }
            }
            Debug.LogError("can't determine angle");
            throw new System.Exception();
        }

        public static UnityEngine.Vector3 DetermineRadius(UnityEngine.Vector3 from, UnityEngine.Vector3 to, float preferDistance)
        {
            var vector = from - to;
            var radius = vector.normalized * preferDistance;
            return radius;
        }

        private static Vector3 GetRotatedVector(Vector3 v, float angle)
        {
            var rotation = Quaternion.AngleAxis(angle, Vector3.up);
            return rotation * v;
        }

        /// <summary>
        /// The index moves one step and reverses once its absolute value reaches stepsCount,
        /// sweeping between -stepsCount and stepsCount; the result is targetPos plus radius rotated
        /// about the vertical axis by angleStep * stepNum.
        /// </summary>
        public static Vector3 GetNewTargetPosition(Vector3 targetPos, bool whirlToRight, int stepNum, int stepsCount, float angleStep,
            Vector3 radius, out bool newWhirlToRight, out int newStepNum)
        {
            if (whirlToRight)
            {
                ++stepNum;
            }
            else
            {
                --stepNum;
            }

            newStepNum = stepNum;

            if (System.Math.Abs(stepNum) == stepsCount)
            {
                newWhirlToRight = !whirlToRight;
            }
            else
            {
                newWhirlToRight = whirlToRight;
            }

            return targetPos + GetRotatedVector(radius, angleStep *  stepNum);
        }
    }
}

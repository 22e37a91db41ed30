/*
 * Simulates a rocket or fireball that flies in a straight line from its master's gun position. It
 * keeps a short window of its latest positions so collisions are tested along the swept segment.
 * The constructor fixes the direction from the target object, else the target point, else the gun
 * rotation. It then picks speed, acceleration and blast radius by ability and scene. In model mode
 * each tick moves the shot and explodes it on a hit or when its range is used up; otherwise it
 * only reports the explosion at range end. PositionForTime interpolates or extrapolates the
 * position, and OnPause freezes and restores motion.
 */
namespace TorriRex.Model.Battle {
	using System;
	using global::Common.Geometry;
	using global::Common.Nexus;
	using Config;

	public class BattleRocket : BattleShot {
		private const int PredictionSteps = 4;
		private const float CollisionRadius = 2;

		public const float ShotStartVelocity = 20;
		public const float DefaultBoomRadius = 3;
		public const float FireballVelocity = 70;
		public const float MegaFireballVelocity = 100;

		/// <summary>
		/// Index 0 holds the oldest position and the last index the newest. Filling them all with
		/// the start position makes the first swept segment zero-length.
		/// </summary>
		private readonly Vector3Net[] _positions = new Vector3Net[PredictionSteps];

		private readonly float _collisionRadius;
		private float _distance;
		private float _velocity;
		private float _acceleration;
		private float _accelerationChange;

		private float _cachedVelocity;
		private float _cachedAcceleration;
		private float _cachedAccelerationChange;

		public BattleRocket(BattleObject master, ShotInfo info) : base(master, info) {
			Vector3Net masterPosition = master.GunPosition;
			ArrayUtils.Fill(_positions, masterPosition);
			Vector3Net direction;
			BattleObject targetObject = Battle.FindObject(info.Target);
			if (targetObject != null) direction = (targetObject.Pos.Position - _positions[0]).Normal;
			else if (info.TargetPos.HasValue) direction = (info.TargetPos.Value - _positions[0]).Normal;
			else direction = info.GunRotation * Vector3Net.Forward;
			// Guards against a NaN direction, for example when the target lies at the gun
			// position.
			if (float.IsNaN(direction.X)) direction = Vector3Net.Forward;
            Direction = direction;
			// Remaining flight distance; each tick subtracts the distance moved.
			_distance = info.Param;
			if (info.AbilityId == AbilityId.None) {
				if (Battle.Scene == GameScene.Tutorial) {
					BoomRadius = 1;
					_velocity = ShotStartVelocity / 2;
					_acceleration = ShotStartVelocity;
					_accelerationChange = 0;
				} else {
					BoomRadius = DefaultBoomRadius;
					_velocity = ShotStartVelocity;
					// Acceleration starts at 60 and falls by 5 per second, reaching zero after 12
					// seconds because DoTick clamps it at 0.
					_acceleration = 3 * ShotStartVelocity;
					_accelerationChange = -5;
				}
				_collisionRadius = CollisionRadius;
			} else {
				// Any ability other than Fireball gets the mega velocity.
				_velocity = info.AbilityId == AbilityId.Fireball ? FireballVelocity : MegaFireballVelocity;
				_acceleration = 0;
				_accelerationChange = 0;
				BoomRadius = AbilityConfig.Get(info.AbilityId).Radius(info.Level);
				// For abilities, collision uses the full blast radius.
				_collisionRadius = BoomRadius;
			}
		}

		public Vector3Net Direction { get; private set; }

		protected override TimeSpan PredictionTime {
			get { return TimeSpan.FromTicks(Battle.TickLen.Ticks * 2); }
		}

		protected override void DoTick(bool model) {
			float tickSec = Battle.TickSeconds;
			// Acceleration is updated before velocity. With default values and a 0.1 s tick,
			// acceleration becomes 59.5 and velocity 25.95, so the shot moves 2.595.
			_acceleration = Math.Max(0, _acceleration + _accelerationChange * tickSec);
			_velocity += _acceleration * tickSec;
			// Clamping to the remaining distance keeps the shot from overshooting its range.
			float dist = Math.Min(_velocity * tickSec, _distance);
			for (int i = 0; i != PredictionSteps - 1; ++i) _positions[i] = _positions[i + 1];
			_positions[PredictionSteps - 1] += Direction * dist;
			Vector3Net lastPos = _positions[PredictionSteps - 1];
			_distance -= dist;
			if (model) {
				// A small epsilon treats float leftovers as zero distance.
				if (_distance < 0.00001f) {
					Battle.Log.Info("Boom: distance");
					Boom(null, true);
					return;
				}
				BattleObject targetObject = Battle.FindObject(Target);
				float radius;
				if (targetObject != null && targetObject.Alive) {
					radius = _collisionRadius;
					Vector3Net targetVector = (targetObject.Pos.Position - lastPos);
					// A negative dot product means the target is behind the newest position, so
					// the rocket has passed it. The whole swept segment is then checked with the
					// blast radius.
					float dot = targetVector.Dot(Direction);
					if (dot < 0 && Hits(targetObject, BoomRadius)) {
						Boom(targetObject, true);
						return;
					}
				} else {
					// Without a live target, other objects are hit only within half the blast
					// radius.
					radius = BoomRadius * 0.5f;
				}
				foreach (BattleObject obj in Battle.Objects) {
					if (!Hittable(obj)) continue;
					if (Hits(obj, radius)) {
						Boom(obj, true);
						return;
					}
				}
			} else {
				if (_distance < 0.00001f) {
					Master.Explosion(Id, ObjectId.None, LastTime, null);
				}
			}
		}

		/// <summary>
		/// Compares the squared distance from the object to the segment between the oldest and
		/// newest positions against the squared sum of radius and object size. The closest point is
		/// an endpoint when the projection falls outside the segment.
		/// </summary>
		protected override bool Hits(BattleObject obj, float radius) {
			Vector3Net begin = _positions[0];
			Vector3Net end = _positions[PredictionSteps - 1];
			Vector3Net p = obj.Pos.Position;

			var ab = end - begin;
			var ap = p - begin;
			var projs = ap.Dot(ab);

			float dist;
			if (projs < 0)
				dist = ap.SLength;
			else if (projs > ab.SLength)
				dist = (p - end).SLength;
			else {
				float koef = ap.Dot(ab) / ab.SLength;
				var rapAb = ap - ab * koef;
				dist = rapAb.SLength;
			}

			return dist < (radius + obj.Size).Sqr() + 0.00001f;
        }

		public Vector3Net PositionForTime(DateTime time) {
			// For future times, motion is extrapolated from the newest position and capped by the
			// remaining distance.
			if (time > LastTime) {
				float dt = (float)(time - LastTime).TotalSeconds;
				return _positions[PredictionSteps - 1] + Direction * Math.Min(
					(_velocity + Math.Max(0, _acceleration + _accelerationChange * dt) * dt) * dt, _distance);
			}
			// t0 counts whole ticks back from LastTime. With 4 steps and a time half a tick before
			// LastTime, t0 = 0 and i = 2. The result is the midpoint of positions 2 and 3, since
			// t0t is one tick earlier and t = 0.5.
			long t0 = (LastTime - time).Ticks / Battle.TickLen.Ticks;
			long i = PredictionSteps - t0 - 2;
			// Times older than the window clamp to the oldest position.
			if (i < 0) return _positions[0];
			Vector3Net p0 = _positions[i];
			Vector3Net p1 = _positions[i + 1];
			DateTime t0t = LastTime - Battle.TickLen.Mul(t0 + 1);
			float t = (time - t0t).Ticks / (float)Battle.TickLen.Ticks;
			return p0 * (1 - t) + p1 * t;
		}

		public void OnPause(bool state, DateTime now) {
			// Pausing saves and zeroes motion, then collapses the window onto the current position
			// so interpolation stays still. Unpausing restores the saved motion. LastTime is reset
			// in both cases.
			if (state) {
				_cachedVelocity = _velocity;
				_velocity = 0;
				_cachedAcceleration = _acceleration;
				_acceleration = 0;
				_cachedAccelerationChange = _accelerationChange;
				_accelerationChange = 0;
				Vector3Net pos = PositionForTime(now);
				ArrayUtils.Fill(_positions, pos);
			} else {
				_velocity = _cachedVelocity;
				_acceleration = _cachedAcceleration;
				_accelerationChange = _cachedAccelerationChange;
			}
			LastTime = now;
		}
		
		public static bool IsInstantlyExploded(float distance, float velocity) {
			// True when the distance is shorter than PredictionSteps ticks of travel at constant
			// velocity.
			return distance < velocity * PredictionSteps * Battle.TickSeconds;
		}
	}
}

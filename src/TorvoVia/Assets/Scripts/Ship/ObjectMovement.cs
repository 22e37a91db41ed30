/*
 * Replays a remote object's movement from timestamped network samples. Add stores each sample and
 * refreshes an estimate of network delay. Each Update shows the object at a point in the past,
 * equal to the smoothed delay plus 100 ms: it interpolates between the samples around that point
 * or extrapolates past the newest one, then aims the gun. The delay estimate averages the middle
 * of the last 20 delays, capped at 400 ms. The delay in use moves toward it by at most 10 ms per
 * update.
 */
using System;
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Battle;
using UnityClient.Network;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace UnityClient.PlayerScripts
{
	public class ObjectMovement
	{
		/// <summary>
		/// DelaysLimit is the size of the delay window; UsedDelays is how many middle values are
		/// averaged.
		/// </summary>
		private const int DelaysLimit = 20;
		private const int UsedDelays = 10;

		private static readonly TimeSpan MaxDelayChange = TimeSpan.FromMilliseconds(10);
		private static readonly TimeSpan MaxDelay = TimeSpan.FromMilliseconds(400);

		private readonly Transform _transform;
		private readonly Transform _gunTransform;
		private readonly Deque<TimeSpan> _delays = new Deque<TimeSpan>();
		private readonly Deque<ObjectPosition> _positions = new Deque<ObjectPosition>();
		private readonly System.Collections.Generic.List<TimeSpan> _sortedDelays = new System.Collections.Generic.List<TimeSpan>();
		private GameObject _lockedTarget;

		private TimeSpan _averageDelay = TimeSpan.Zero;
		private TimeSpan _currentDelay = TimeSpan.Zero;
		private DateTime _prevShowTime;

		public ObjectMovement(Transform transform, Transform gunTransform)
		{
			_transform = transform;
			_gunTransform = gunTransform;
		}

		/// <summary>
		/// Always zero.
		/// </summary>
		public Vector3 Speed { get { return Vector3.zero; } }

		public void Update()
		{
			// With average 200 ms and current 100 ms, the current delay becomes 110 ms this
			// update, so the shown time never jumps.
			var diff = _averageDelay - _currentDelay;
			if (diff > MaxDelayChange)
				_currentDelay += MaxDelayChange;
			else if (diff < -MaxDelayChange)
				_currentDelay -= MaxDelayChange;
			else
				_currentDelay = _averageDelay;

			// For a 110 ms current delay, the object is drawn as it was 210 ms ago.
			var showTime = DateTime.UtcNow - _currentDelay - TimeSpan.FromMilliseconds(100);

			// Drops the oldest sample while more than three remain and the third is older than
			// showTime, so at least three are kept.
			while (_positions.Count > 3 && showTime > _positions[2].Time)
				_positions.RemoveFromFront();

			var count = _positions.Count;
			if (count == 0)
			{
					return;
			}
			if (count == 1)
			{
					_transform.position = _positions[0].Position.FromNet();
					_transform.rotation = _positions[0].Rotation.FromNet();
			}
			else
			{
				// ind ends at the newest sample not newer than showTime, or at 0.
				int ind = count - 1;
				while (ind > 0 && _positions[ind].Time >= showTime)
					--ind;

				if (ind < count - 1)
				{
					var dt = _positions[ind+1].Time - _positions[ind].Time;
					// With samples at 1000 ms and 1050 ms and showTime at 1020 ms, t is 0.4.
					// Unity's Lerp clamps t, so a showTime before the oldest sample holds that
					// sample.
					var t = dt.Ticks > 0 ? (float)(showTime - _positions[ind].Time).Ticks / dt.Ticks : 0f;
					_transform.position = Vector3.Lerp(_positions[ind].Position.FromNet(), _positions[ind+1].Position.FromNet(), t);
					_transform.rotation = Quaternion.Lerp(_positions[ind].Rotation.FromNet(), _positions[ind+1].Rotation.FromNet(), t);
				}
				else if (count <= 2)
				{
					// With at most two samples and showTime past the newest, the object holds the
					// newest sample.
					_transform.position = _positions[ind].Position.FromNet();
					_transform.rotation = _positions[ind].Rotation.FromNet();
				}
				else
				{
					// Extrapolates from the last three samples. The latest velocity is kept unless
					// it is lower than the previous one; in that case it is reduced linearly with
					// time in units of the last interval, and it becomes zero once time squared
					// reaches s2 / s3.
					var p1 = _positions[ind - 2];
					var p2 = _positions[ind - 1];
					var p3 = _positions[ind];
					var dt1 = (float)(p2.Time - p1.Time).TotalSeconds;
					var dt2 = (float)(p3.Time - p2.Time).TotalSeconds;
					var speed1 = (p2.Position - p1.Position) / dt1;
					var speed2 = (p3.Position - p2.Position) / dt2;
					var time = (float)((showTime - p3.Time).TotalSeconds / dt2);
					var s2 = speed2.SLength;
					var s1 = speed1.SLength;
					Vector3Net speed;
					if (s2 > s1 - 0.00001f)
						speed = speed2;
					else
					{
						var s3 = (speed1 - speed2).SLength;
						if (time * time >= s2 / s3)
							speed = Vector3Net.Zero;
						else
							speed = speed2 - (speed1 - speed2) * time;
					}
					var position = p3.Position + speed * (float)(showTime - p3.Time).TotalSeconds;
					_transform.position = position.FromNet();
					_transform.rotation = p3.Rotation.FromNet();
				}
			}

			_prevShowTime = showTime;
			RotateGun();
		}

		public void Reset()
		{
			_lockedTarget = null;
			_positions.Clear();
			// Restarts at a 100 ms delay; the delay history itself is kept.
			_currentDelay = TimeSpan.FromMilliseconds(100);
			_averageDelay = _currentDelay;
		}

		public void Add(ObjectPosition position)
		{
			// The delay is measured against the local clock when the sample arrives.
			UpdateDelay(position.Time);
			_positions.AddToBack(position);
		}

		public ObjectPosition? LastPos()
		{
			// Returns null when no sample is stored.
			return _positions.Count == 0 ? new ObjectPosition?() : _positions[_positions.Count - 1];
		}

		public void LockTarget(GameObject target)
		{
			_lockedTarget = target;
		}

		private void UpdateDelay(DateTime time)
		{
			// With 20 sorted delays, indices 5 to 14 are averaged; with 4 delays, all are
			// averaged. A full window first removes its oldest delay from both lists.
			var delay = DateTime.UtcNow - time;
			if (_delays.Count >= DelaysLimit)
			{
				var removed = _delays.RemoveFromFront();
				var ind = _sortedDelays.BinarySearch(removed);
				_sortedDelays.RemoveAt(ind);
			}
			_delays.AddToBack(delay);
			var insertion = _sortedDelays.BinarySearch(delay);
			if (insertion < 0)
				insertion = ~insertion;
			_sortedDelays.Insert(insertion, delay);
			var firstInd = Math.Max((_sortedDelays.Count - UsedDelays)/2, 0);
			var lastInd = Math.Min(firstInd + UsedDelays, _sortedDelays.Count);
			long sum = 0;
			for (int i = firstInd; i != lastInd; ++i)
				sum += _sortedDelays[i].Ticks;
			_averageDelay = TimeSpan.FromTicks(Math.Min(sum/(lastInd - firstInd), MaxDelay.Ticks));
		}

		private void RotateGun()
		{
			// A locked target overrides the gun rotation from the network, and the gun looks at it
			// instead.
			if (_lockedTarget == null)
			{
				var count = _positions.Count;
				if (count > 0)
					_gunTransform.rotation = _positions[count - 1].GunRotation.FromNet();
			}
			else
			{
				_gunTransform.LookAt(_lockedTarget.transform);
			}
		}
	}
}

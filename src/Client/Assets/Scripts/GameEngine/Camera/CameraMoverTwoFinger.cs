/*
 * Two-finger gesture that commits to either pinch zoom or twist rotation. It stays undecided until
 * the distance between the fingers departs from its start by more than 10 percent (Scale), or the
 * vector between them turns more than 3 degrees (Rotate, unless LockDirection is set). Once
 * chosen, the mode holds until the state is replaced. Scale zooms by the distance ratio to the
 * last applied distance, and Rotate turns by the change in angle.
 */
using Common.Nexus;
using TorriRex.Model;
using Unity.Utils;
using UnityEngine;

namespace Unity.GameEngine
{
	class CameraMoverTwoFinger : CameraMoverState
	{
		private readonly CameraMoverInfo _info;
		private TwoFingerState _state = TwoFingerState.None;
		private float _prevAngle;
		private float _prevMagnitude = 1;

		public CameraMoverTwoFinger(CameraMoverInfo info)
		{
			_info = info;
		}

		public override void Update()
		{
			var initPosDiff = _info[0].InitialScreenPos - _info[1].InitialScreenPos;
			var posDiff = _info[0].CurrentScreenPos - _info[1].CurrentScreenPos;
			// -1 marks the current distance as not yet measured in this update.
			var magn = -1f;

			if (_state == TwoFingerState.None)
			{
				var initMagn = initPosDiff.magnitude;
				magn = posDiff.magnitude;

				var rel = Relation(initMagn, magn);
				if (Mathf.Abs(rel - 1f) > 0.1f)
				{
					_state = TwoFingerState.Scale;
					// Starting from the initial distance makes the first zoom cover all the change
					// since the fingers landed: 100 to 115 pixels zooms by 1.15.
					_prevMagnitude = initMagn;
				}
				else if (!_info.LockDirection)
				{
					var signedAngle = VectorUtils.SignedAngle(initPosDiff, posDiff);
					if (Mathf.Abs(signedAngle) > 3)
						_state = TwoFingerState.Rotate;
				}
			}
			
			if (_state == TwoFingerState.Scale)
			{
				if (_prevMagnitude < 0)
				{
					_prevMagnitude = initPosDiff.magnitude;
				}
				if (magn < 0)
				{
					magn = posDiff.magnitude;
				}
				var magnRel = Relation(_prevMagnitude, magn);
				// Changes under 1 percent are skipped and _prevMagnitude is kept, so slow pinches
				// still add up until they pass the threshold.
				if (!MathUtils.IsZero(magnRel) && Mathf.Abs(magnRel - 1) > 0.01f)
				{
					_info.Zoom(magnRel);
					_prevMagnitude = magn;
				}
			}
			else if (_state == TwoFingerState.Rotate)
			{
				var ang = VectorUtils.SignedAngle(initPosDiff, posDiff);
				// The rotation is applied only in steps over 1 degree, and only by the difference
				// from the angle already applied.
				if (Mathf.Abs(_prevAngle - ang) > 1)
				{
					_info.Rotate(_prevAngle - ang);
					_prevAngle = ang;
				}
			}
		}

		/// <summary>
		/// Returns current divided by initial. When initial is zero it returns that zero, which the
		/// Scale branch then ignores.
		/// </summary>
		private static float Relation(float initial, float current)
		{
			var result = initial;
			
			if (!MathUtils.IsZero(result))
				result = current / result;

			return result;
		}
	}
}

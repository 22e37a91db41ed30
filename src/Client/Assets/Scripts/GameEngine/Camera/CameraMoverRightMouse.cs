/*
 * Right-mouse gesture driven by the first finger's offset from its start. Horizontal offset times
 * 0.3 is a rotation angle, and vertical offset times 0.2 is a tilt. Each is applied only in steps
 * larger than 1.
 */
using UnityEngine;

namespace Unity.GameEngine
{
	class CameraMoverRightMouse : CameraMoverState
	{
		private readonly CameraMoverInfo _info;
		private float _prevAngle;
		private float _prevTilt;

		public CameraMoverRightMouse(CameraMoverInfo info)
		{
			_info = info;
		}

		public override void Update()
		{
			var dr = _info[0].CurrentScreenPos - _info[0].InitialScreenPos;
			const float angleMul = 0.3f;
			const float tiltMul = 0.2f;
			var angle = dr.x * angleMul;

			var rotated = false;
			if (Mathf.Abs(_prevAngle - angle) > 1f)
			{
				_info.Rotate(_prevAngle - angle);
				_prevAngle = angle;
				rotated = true;
			}

			var tilt = dr.y * tiltMul;
			if (Mathf.Abs(_prevTilt - tilt) > 1f)
			{
				// A rotation is committed before the tilt, because Tilt overwrites the pending
				// move that Rotate recorded.
				if (rotated)
				{
					_info.Commit();
					_info.Prepare();
				}
				_info.Tilt(tilt - _prevTilt);
				_prevTilt = tilt;
			}
		}
	}
}

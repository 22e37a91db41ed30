/*
 * Three-finger gesture that tilts the camera with the vertical motion of the three fingers'
 * centroid. The first update only records the start. If the fingers never moved far enough,
 * releasing the gesture resets the tilt.
 */
using UnityEngine;

namespace Unity.GameEngine
{
	class CameraMoverThreeFinger : CameraMoverState
	{
		private readonly CameraMoverInfo _info;
		private bool _inited;
		private Vector2 _prevPosition;
		private bool _moved;

		public CameraMoverThreeFinger(CameraMoverInfo info)
		{
			_info = info;
		}

		public override void Update()
		{
			if (_info.LockDirection)
				return;

			var position = (_info[0].CurrentScreenPos + _info[1].CurrentScreenPos + _info[2].CurrentScreenPos) / 3;

			if (!_inited)
			{
				_inited = true;
				_prevPosition = position;
			}
			else
			{
				// Movement is measured as a percentage of screen height: 10 pixels on a 1080-pixel
				// screen gives about 0.93. After it first exceeds 0.2, _moved lets every later
				// movement through.
				var dy = (position - _prevPosition).y/Screen.height*100;
				if (_moved || Mathf.Abs(dy) > 0.2)
				{
					_info.Tilt(dy);
					_prevPosition = position;
					_moved = true;
				}
			}
		}

		public override void Release()
		{
			if (!_moved)
			{
				_info.ResetTilt();
			}
		}
	}
}

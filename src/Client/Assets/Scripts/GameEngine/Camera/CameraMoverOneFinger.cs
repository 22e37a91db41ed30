/*
 * Single-finger gesture: every update pans by the average finger delta.
 */
using UnityEngine;

namespace Unity.GameEngine
{
	class CameraMoverOneFinger : CameraMoverState
	{
		private readonly CameraMoverInfo _info;

		public CameraMoverOneFinger(CameraMoverInfo info)
		{
			_info = info;
		}

		public override void Update()
		{
			_info.MoveByDelta();
		}
	}
}

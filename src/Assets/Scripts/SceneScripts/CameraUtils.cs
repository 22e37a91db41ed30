/*
 * Moves a transform as a free-flying camera from keyboard input scaled by frame time, with
 * optional left-drag mouse rotation; without rotation, pitch is flattened to zero.
 */
using UnityEngine;

namespace UnityClient.SceneScripts
{
	internal static class CameraUtils
	{
		private const KeyCode FreeCameraUpKey         = KeyCode.Space;
		private const KeyCode FreeCameraDownKey       = KeyCode.C;
		private const KeyCode FreeCameraAccelerateKey = KeyCode.LeftShift;

		private static readonly Vector3 FreeCameraMoveSensetive     = new Vector3(30f, 30f, 30f);
		private static readonly Vector2 FreeCameraRotationSensetive = new Vector2(3f, -1.5f);

		internal static void HandleFreeCamera(Transform tr, float dt, bool canRotate, float zMoveSensetive = 30f)
		{
			float sideMove    = Input.GetAxis("Horizontal") * FreeCameraMoveSensetive.x * dt;
			float forwardMove = Input.GetAxis("Vertical") * FreeCameraMoveSensetive.y * dt;
			// Space wins when both keys are held.
			float upMove      = Input.GetKey(FreeCameraUpKey)
				? zMoveSensetive * dt
				: Input.GetKey(FreeCameraDownKey) ? -zMoveSensetive * dt : 0f;

			Vector3 move = tr.right * sideMove + tr.up * upMove + tr.forward * forwardMove;

			if (Input.GetKey(FreeCameraAccelerateKey))
			{
				move *= 2f;
			}

			tr.position += move;

			if (canRotate)
			{
				if (Input.GetMouseButton(0))
				{
					float yaw   = Input.GetAxis("Mouse X") * FreeCameraRotationSensetive.x;
					float pitch = Input.GetAxis("Mouse Y") * FreeCameraRotationSensetive.y;
					// Yaw turns around world up and pitch around the camera's right axis, so
					// dragging adds no roll.
					tr.Rotate(tr.right * pitch + Vector3.up * yaw, Space.World);
				}
				return;
			}

			// Without rotation, pitch is forced to zero while yaw and roll are kept.
			tr.rotation = Quaternion.Euler(new Vector3(0f, tr.rotation.eulerAngles.y, tr.rotation.eulerAngles.z));
		}
	}
}

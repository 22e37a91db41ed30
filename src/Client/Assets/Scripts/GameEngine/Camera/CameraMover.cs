/*
 * Turns touch input into camera pan, rotate, zoom and tilt. A subclass maps the current finger set
 * to a hash and builds a gesture state for it. On each touch the shared CameraMoverInfo updates
 * its finger list, the state is replaced if the hash changed, and then Prepare, the state's Update
 * and Commit run in that order. State methods only record a pending ground-plane shift in
 * CameraMoverInfo, and Commit sends it to the camera controller. Each finger is tracked both in
 * screen space and as a point projected on a horizontal plane.
 */
using System.Collections.Generic;
using Unity.Utils;
using UnityEngine;

namespace Unity.GameEngine
{
	public abstract class CameraMover : IInputState
	{
		private ICameraMoverState _state;
		/// <summary>
		/// Starts at 0, so a StateHash of 0 never creates a state, and OnTouch then returns false.
		/// </summary>
		private int _lastHash;

		public const float CameraRotateXStart = 55;
		public const float CameraRotateXMin = 20;
		public const float CameraRotateXMax = 85;

		public const float CameraRotateYStart = 45;
		public const float CameraHeightStart = 22;

		protected readonly CameraMoverInfo Info;

		protected CameraMover(ICameraController cameraController)
		{
			Info = new CameraMoverInfo(cameraController);
		}

		public bool LockDirection
		{
			get { return Info.LockDirection;}
			set { Info.LockDirection = value;}
		}

		public virtual bool OnTouch(Touch touch)
		{
			Info.UpdateFingers(touch);
			RefreshState();

			if (_state == null)
				return false;

			// Prepare must come before the state runs, because it clears the pending move and the
			// rebase flag that Commit acts on.
			Info.Prepare();
			_state.Update();
			Info.Commit();

			return true;
		}
		
		public virtual void Update()
		{
		}

		private void RefreshState()
		{
			var newHash = StateHash();
			if (newHash != _lastHash)
			{
				// Releasing the old state and moving the initial positions to the current ones
				// makes a new gesture measure from now. For example, when a second finger lands,
				// the first finger's earlier travel is not counted as a pinch.
				if (_state != null)
					_state.Release();

				Info.UpdateInitialPos(true);
				_state = CreateState(newHash);
				_lastHash = newHash;
			}
		}

		protected abstract int StateHash();
		protected abstract ICameraMoverState CreateState(int hash);
	}

	public class CameraMoverInfo
	{
		private readonly ICameraController _cameraController;
		private readonly IList<FingerInfo> _fingers = new List<FingerInfo>();


		/// <summary>
		/// Horizontal plane with normal up through (0,1,0), so it lies at y = 1. DistanceToPlane
		/// uses a separate plane at y = 0.
		/// </summary>
		private static readonly Plane Plane = new Plane(Vector3.up, Vector3.up);
		/// <summary>
		/// Pending horizontal shift written by the gesture methods. Only x and z reach the
		/// controller in Commit.
		/// </summary>
		private Vector3 _move;
		/// <summary>
		/// Set when the controller refuses a move, so that Commit re-projects the fingers' initial
		/// plane points against the camera that did not move.
		/// </summary>
		private bool _updateInitialPos;
		internal bool LockDirection;

		public CameraMoverInfo(ICameraController cameraController)
		{
			_cameraController = cameraController;
		}

		public int Count
		{
			get { return _fingers.Count; }
		}

		public FingerInfo this[int index]
		{
			get { return _fingers[index]; }
		}

		private Vector3 ScreenCenterOnPlane
		{
			get { return ScreenToPlane(new Vector2(Screen.width, Screen.height) * 0.5f); }
		}

		/// <summary>
		/// Average of every finger's projection on the plane.
		/// </summary>
		private Vector3 FingerCenterOnPlane
		{
			get
			{
				var count = _fingers.Count;

				var total = Vector3.zero;
				for (var i = 0; i != count; ++i)
					total += ScreenToPlane(_fingers[i].CurrentScreenPos);

				return total / count;
			}
		}

		/// <summary>
		/// Fingers are matched by id. Ended removes the finger, Moved updates its screen position,
		/// and other phases leave a known finger unchanged. A Began touch for an unknown id adds it
		/// with its initial and current positions equal.
		/// </summary>
		public void UpdateFingers(Touch touch)
		{
			var found = false;
			var count = _fingers.Count;
			for (var i = 0; i < count; ++i)
			{
				if (touch.Finger == _fingers[i].Id)
				{
					found = true;

					if (touch.Phase == TouchPhase.Ended)
						_fingers.RemoveAt(i);
					else if (touch.Phase == TouchPhase.Moved)
					{
						var newFinger = _fingers[i];
						newFinger.CurrentScreenPos = touch.Position;
						_fingers[i] = newFinger;
					}

					break;
				}
			}

			if (!found && touch.Phase == TouchPhase.Began)
				_fingers.Add(new FingerInfo
				             {
					             Id = touch.Finger,
					             CurrentScreenPos = touch.Position,
					             InitialScreenPos = touch.Position,
					             InitialPlanePos = ScreenToPlane(touch.Position),
				             });

			// Plane positions are recomputed for every finger, not just the touched one, because
			// the camera may have moved since the last projection.
			count = _fingers.Count;
			for (var i = 0; i != count; ++i)
			{
				var newFinger = _fingers[i];
				newFinger.CurrentPlanePos = ScreenToPlane(newFinger.CurrentScreenPos);

				_fingers[i] = newFinger;
			}

		}

		public void Commit()
		{
			// A squared length of 0.00001 means shifts shorter than about 0.0032 units are
			// dropped.
			if (_move.sqrMagnitude > 0.00001f)
			{
				UserMoveCamera(_move.x, _move.z, 0, 0, 0);
			}

			if (_updateInitialPos)
				UpdateInitialPos(false);
		}

		public void Prepare()
		{
			_updateInitialPos = false;
			_move = Vector3.zero;
		}

		public void MoveByDelta()
		{
			var count = _fingers.Count;
			if (count > 0)
			{
				var delta = Vector3.zero;

				foreach (var finger in _fingers)
					delta += finger.Delta;

				delta /= count;
				_move = delta.sqrMagnitude > 0.00001f ? delta : Vector3.zero;
			}
			else
				_move = Vector3.zero;
		}

		/// <summary>
		/// Keeps the ground point under the screen centre in view. It stores that point, rotates
		/// about Y, and sets _move to the distance the point drifted, so Commit pans it back under
		/// the centre.
		/// </summary>
		public void Rotate(float angle)
		{
			var position = ScreenCenterOnPlane;
			UserMoveCamera(0, 0, 0, angle, 0);

			_move = position - ScreenCenterOnPlane;
		}

		/// <summary>
		/// Moves the camera along its view by dist minus dist times relation. With dist 20 and
		/// relation 1.25 the delta is -5. _move then keeps the ground point under the fingers'
		/// centre in place.
		/// </summary>
		public void Zoom(float relation)
		{
			var position = FingerCenterOnPlane;
			var dist = DistanceToPlane();
			UserMoveCamera(0, 0, dist - dist * relation, 0, 0);

			_move = position - FingerCenterOnPlane;
		}

		/// <summary>
		/// Tilts about X, then zooms by the ratio of the new to the old ground distance. The pan
		/// that Zoom sets is overwritten by the screen-centre correction at the end.
		/// </summary>
		public void Tilt(float delta)
		{
			var position = ScreenCenterOnPlane;
			var dist = DistanceToPlane();
			UserMoveCamera(0, 0, 0, 0, delta);
			var newDist = DistanceToPlane();

			Zoom(newDist / dist);

			_move = position - ScreenCenterOnPlane;
		}

		/// <summary>
		/// Tilts back to CameraRotateXStart: a camera at 70 degrees gets Tilt(-15). It runs from a
		/// state's Release inside RefreshState, before OnTouch calls Prepare. For that reason it
		/// clears the flag itself and commits at once, since otherwise Prepare would discard the
		/// move.
		/// </summary>
		public void ResetTilt()
		{
			_updateInitialPos = false;

			var angles = _cameraController.CameraTransform.eulerAngles;
			var dist = DistanceToPlane();
			Tilt(CameraMover.CameraRotateXStart - angles.x);
			var newDist = DistanceToPlane();

			Zoom(newDist / dist);

			Commit();
		}
		
		

		/// <summary>
		/// With updateScreen true, both the screen and plane start points are rebased, as on a
		/// state change. With false, only the plane points are rebased, so screen-based gestures
		/// keep their original start.
		/// </summary>
		public void UpdateInitialPos(bool updateScreen)
		{
			var count = _fingers.Count;
			for (var i = 0; i != count; ++i)
			{
				var finger = _fingers[i];
				if (updateScreen)
					finger.InitialScreenPos = finger.CurrentScreenPos;
				finger.InitialPlanePos = ScreenToPlane(finger.CurrentScreenPos);
				_fingers[i] = finger;
			}
		}

		private void UserMoveCamera(float worldDx, float worldDz, float zoomDelta, float rotateAroundY, float rotateAroundX)
		{
			if (!_cameraController.UserMoveCamera(worldDx, worldDz, zoomDelta, rotateAroundY, rotateAroundX))
				_updateInitialPos = true;
		}

		private Vector3 ScreenToPlane(Vector2 screenPos)
		{
			Vector3 result;
			CameraUtils.ScreenToPlane(_cameraController.CameraRaw, screenPos, Plane, out result);
			return result;
		}

		/// <summary>
		/// Distance along the camera's forward ray to the ground plane at y = 0.
		/// </summary>
		private float DistanceToPlane()
		{
			var ray = new Ray(_cameraController.CameraTransform.position, _cameraController.CameraTransform.forward);
			var plane = new Plane(Vector3.up, Vector3.zero);

			float result;
			plane.Raycast(ray, out result);
			return result;
		}
	}
}

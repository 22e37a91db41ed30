/*
 * Drives the scene's main camera each frame. The scroll wheel sets WheelCoef, from 0 (near) to 1
 * (far), which both picks a HUD state and scales the camera's distance and height. Update passes
 * control to the free-fly handler in test runs or spectator mode. Otherwise Reposition follows the
 * target given to SetTarget: at a fixed offset on mobile, as an eased chase in Tactic mode, or as
 * a mouse orbit in ThirdPerson mode. Reposition keeps _lookTargetOffset current so that
 * EyePosition returns the aim point. WheelCoef is loaded from PlayerPrefs in Start and saved in
 * OnDestroy.
 */
using System;
using Common.Nexus;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Share = UnityClient.Share;

namespace UnityClient.SceneScripts
{
	public class CameraController : MonoBehaviour
	{
		private const float StartWheelCoef            = 0.5f;
		/// <summary>
		/// WheelCoef is rounded to tenths for the HUD: 0.43 gives round(4.3) = 4, so HUD state 0.4.
		/// </summary>
		private const int   HudStateSteps             = 10;
		private const float LerpCoefXZ                = 5f;
		private const float LerpCoefY                 = 5f;
		private const float MinTacticCameraYOffset    = 3f;
		private const float MaxTacticCameraYOffset    = 6f;
		private const float MinThirdPersonCameraDistanceOffset = 10f;
		private const float MaxThirdPersonCameraDistanceOffset = 40f;		
		private const float MinThirdPersonCameraYOffset= 2f;
		private const float MaxThirdPersonCameraYOffset= 4f;
		private const float MobileFarClipDistance     = 200f;

	    /// <summary>
	    /// These are pitch limits for the third-person orbit, in Unity's euler x, where positive
	    /// values look down. Angles between 45 and 90 snap to 45, and angles between 270 and 355
	    /// snap to 355. For example, 50 becomes 45 and 300 becomes 355, so the camera tilts down at
	    /// most 45 degrees and up at most 5.
	    /// </summary>
	    private const float LowerBorderXEulerRot        = 90f;
        private const float UpperBorderXEulerRot       = 270f;
        private const float MinXEulerRotation          = 45f;
        private const float MaxXEulerRotation          = 355f;

	    private static readonly Vector2 _mouseSensetive    = new Vector2(50, 50);

		
		/// <summary>
		/// Tactic chase: x is the distance behind the target and y the height above it, blended by
		/// WheelCoef up to (35, 10.5); a WheelCoef of 0.5 gives 21.25 back and 7.5 up.
		/// </summary>
		private readonly Vector2 _minDistanceParams = new Vector2(7.5f,4.5f);
		private readonly Vector2 _maxDistanceParams = new Vector2(35,10.5f);

	    /// <summary>
	    /// Starts outside the 0..1 range so the first scroll always sends a HUD change.
	    /// </summary>
	    private float _lastHudState = -1f;
		private Transform _target;
		
		private Vector3 _thirdPersonCameraOffset = new Vector3(0f, 5f, -20f);
		private Vector3 _tacticCameraOffset = new Vector3(-45, 25, 0);
		private Vector3 _lookDir;
		/// <summary>
		/// Aim height above the target: eased in Tactic mode, set directly in ThirdPerson mode, and
		/// taken from YLookOffset on mobile.
		/// </summary>
		private float _lookTargetOffset;

	    public float YLookOffset = 0;

	    public float WheelCoef { get; private set; }

		private float _zoom = 1;

		/// <summary>
		/// Mouse orbit and the third-person free-camera fallback run only while this is false, that
		/// is, while the cursor is locked.
		/// </summary>
		private static bool CursorEnable
		{
			get { return Cursor.lockState == CursorLockMode.None; }
		}

		public bool RotateForPlayer
		{
			get { return ArenaSettings.CameraMode == CameraMode.ThirdPerson; }
		}

	    public Vector3 Offset
	    {
	        get { return RotateForPlayer ? _thirdPersonCameraOffset : _tacticCameraOffset; }
	    }

	    public bool SpectatorMode { get; set; }

	    private void Start()
		{
			Share.GameScene.SceneService.MainCamera = this;
		    WheelCoef = PlayerPrefs.GetFloat("CameraWheel", StartWheelCoef);

			Camera camera = GetComponent<Camera>();
			if (camera != null)
			{
				Camera.SetupCurrent(camera);

				if (DevelopManager.IsMobile)
				{
					camera.farClipPlane = MobileFarClipDistance;
				}
			}
			else
			{
				this.LogError("camera component was not found for camera controller, Obj name {0}, scene name {1}", name, SceneManager.GetActiveScene().name);
			}
		}

		private void Update()
		{
			if (!UICamera.isOverUI)
			{
				float delta = Input.GetAxis("Mouse ScrollWheel");

				if (!MathUtils.IsZero(delta))
				{
					// A positive scroll delta lowers WheelCoef and brings the camera closer: 0.5
					// with a delta of 0.1 becomes 0.4.
					WheelCoef = Mathf.Clamp01(WheelCoef - delta);

                    if (Share.GameScene != null)
                    {
                        float newState = Mathf.RoundToInt(WheelCoef * HudStateSteps) / (float)HudStateSteps;
                        // Scrolls that stay within the same tenth send nothing to the GUI, though
                        // the last state is still recorded.
                        if (Math.Abs(newState - _lastHudState) > 1e-05f)
                        {
                            Share.GameScene.Gui.ChangeHUDState(newState);
                        }

                        _lastHudState = newState;
                    }
				}
			}
            



            // Following uses unscaled time so the camera keeps tracking while the time scale is
            // zero.
            if (GameManager.IsTestRun || SpectatorMode)
			{
				HandleFreeCamera(Time.deltaTime);
			}
			else
			{
				Reposition(Time.unscaledDeltaTime);
			}
		}

	    private void OnDestroy()
	    {
	        PlayerPrefs.SetFloat("CameraWheel", WheelCoef);
	    }

	    /// <summary>
	    /// The early return applies only outside test runs and spectator mode, when Reposition
	    /// falls back here for lack of a target. It freezes the camera while the settings panel is
	    /// open or the chat input is selected. Rotation is allowed only in test builds.
	    /// </summary>
	    private void HandleFreeCamera(float dt)
		{
			if (!GameManager.IsTestRun && !SpectatorMode && (Share.GameScene.Gui.SettingsPanel.isActiveAndEnabled || (Share.GameScene.Gui.ChatPanel && Share.GameScene.Gui.ChatPanel.InputText.isSelected)))
			{
				return;
			}
		    CameraUtils.HandleFreeCamera(transform, dt, DevelopManager.TestBuild);
		}

		private void Reposition(float dt)
		{
			if(DevelopManager.IsMobile)
			{
				if (_target != null)
				{
					if (RotateForPlayer)
					{
						Vector3 euler = _target.rotation.eulerAngles;
						// Only the target's yaw turns the offset: at yaw 90, the default (0, 5,
						// -20) becomes (-20, 5, 0).
						transform.position = _target.position + Quaternion.Euler(0, euler.y, 0) * Offset * _zoom;
					}
					else
					{
						transform.position = _target.position + Offset* _zoom;
					}
				}

				_lookTargetOffset = YLookOffset;
				transform.LookAt(EyePosition());

				return;
			}
			switch (ArenaSettings.CameraMode)
			{
			case CameraMode.Tactic:
				
				_lookTargetOffset = Mathf.Lerp(_lookTargetOffset, TargetYOffset(), LerpCoefY * dt);

				if (_target)
				{
					// The goal point lies behind the target along its facing; both the position
					// and its height ease toward it at 5 × dt per frame.
					Vector3 v = -_target.forward * Mathf.Lerp(_minDistanceParams.x, _maxDistanceParams.x , WheelCoef);
					Vector3 newPosition = Vector3.Lerp (transform.position ,_target.position + v, dt * LerpCoefY);
					
					float newYPos = Mathf.Lerp(_minDistanceParams.y, _maxDistanceParams.y, WheelCoef);

					newPosition.y = Mathf.Lerp(transform.position.y, _target.position.y + newYPos, dt * LerpCoefY);
					
					transform.position = newPosition;
					transform.LookAt(_target.position + Vector3.up * _lookTargetOffset);
				}
				else
				{
					HandleFreeCamera(dt);
				}
				break;
			case CameraMode.ThirdPerson:
				if (_target)
				{
					float mouseX = Input.GetAxis("Mouse X");
					float mouseY = Input.GetAxis("Mouse Y");
					
					if (!CursorEnable)
					{
						Vector3 mouseOffset = new Vector3(-mouseY * _mouseSensetive.y * dt,
						                                  mouseX * _mouseSensetive.x * dt,
						                                  0);
						
						Vector3 globalRot =  transform.rotation.eulerAngles + mouseOffset;
						
						if (globalRot.x < LowerBorderXEulerRot && globalRot.x > MinXEulerRotation)
						{
							globalRot.x = MinXEulerRotation;
						}
						
						if (globalRot.x > UpperBorderXEulerRot && globalRot.x < MaxXEulerRotation)
						{
							globalRot.x = MaxXEulerRotation;
						}

						transform.rotation = Quaternion.Euler(globalRot);
					}

					// At a WheelCoef of 0.5 this gives 10 × 0.5 + 40 × 0.5 = 25.
					float distanceOffset = MinThirdPersonCameraDistanceOffset * (1f - WheelCoef)
						+ MaxThirdPersonCameraDistanceOffset * WheelCoef;
						
					Vector3 tP = _target.position + Vector3.up * TargetYOffset();
					
					// The camera sits behind the raised target point along its own forward, so
					// mouse rotation orbits that point. LookAt on the same point keeps the
					// direction but resets roll to world up.
					transform.position = tP - transform.forward * distanceOffset;
					_lookTargetOffset = TargetYOffset();
					transform.LookAt(EyePosition());
				}
				else
				{
					if (!CursorEnable)
					{
						HandleFreeCamera(dt);
					}
				}
				break;
			default:
				throw new ArgumentException();
			}
		}
		
		private float TargetYOffset(float minOffset, float maxOffset)
		{
			return minOffset * (1f - WheelCoef) + maxOffset * WheelCoef;
		}

		private float TargetYOffset()
		{
			switch (ArenaSettings.CameraMode)
			{
			case CameraMode.Tactic:
                return TargetYOffset(MinTacticCameraYOffset, MaxTacticCameraYOffset);
			case CameraMode.ThirdPerson:
				return TargetYOffset(MinThirdPersonCameraYOffset, MaxThirdPersonCameraYOffset);
			default:
				throw new ArgumentException();
			}
		}
		
		public Vector3 EyePosition()
		{
			if (_target)
			{
				return _target.position + Vector3.up * _lookTargetOffset;
			}
			return transform.position;
		}

		/// <summary>
		/// With a target, the camera first turns along the target's forward, tilted up by
		/// TargetYOffset: a level forward plus 3 up points about 72 degrees above the horizon.
		/// Reposition then runs with dt 0, so a desktop Tactic camera stays put while ThirdPerson
		/// and mobile placements snap at once.
		/// </summary>
		public void SetTarget(Transform target)
		{
			_target = target;
			if(target != null)
			{
				_lookDir = target.forward;

				transform.rotation = Quaternion.LookRotation(_lookDir + Vector3.up * TargetYOffset());
			}
			Reposition(0f);
		}

		/// <summary>
		/// Only in test builds: vertOffset sets the height of both offsets, horizOffset sets the
		/// tactic x and the third-person z, and these offsets are used only on mobile.
		/// </summary>
		public void SetOffsets(float vertOffset, float horizOffset)
		{
			if (!DevelopManager.TestBuild)
			{
				return;
			}

			_tacticCameraOffset.y = vertOffset;
			_tacticCameraOffset.x = horizOffset;
			
			_thirdPersonCameraOffset.y = vertOffset;
			_thirdPersonCameraOffset.z = horizOffset;
		}

		/// <summary>
		/// A 540-pixel change on a 1080-pixel-wide screen adds 0.5.
		/// </summary>
		public void ChangeZoom(float changing)
		{
			_zoom += changing/Screen.width;
		}
	}
}

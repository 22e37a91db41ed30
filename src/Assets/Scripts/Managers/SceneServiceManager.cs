/*
 * Serves scene-level gameplay queries. It exposes scene objects assigned in the inspector, and it
 * turns the current mouse or touch input into a world position on the sky surface.
 * GetPositionUnderCursor takes a screen position from GetScreenInputPos, which caches it in a
 * static field. GetWorldPos then raycasts that position into the scene and either refines it
 * through GetFanciedPosition or, on mobile, snaps it to a nearby enemy. EnableSelecter puts a
 * pooled selecter at that point on its first successful call and afterwards only re-shows and
 * rescales it. MainCamera must be assigned before any call reaches GetFanciedPosition.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Enviroment;
using UnityClient.GUI_Scripts.InGameGUI;
using UnityClient.Network;
using UnityClient.PlayerScripts;
using UnityClient.SceneScripts;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using JetBrains.Annotations;

namespace UnityClient.Managers
{
	public class SceneServiceManager : MonoBehaviour
	{
		#region private fields
		[SerializeField]
		private SceneScripts.BorderHandler2 _borderHandler;
		[SerializeField] private GameObject _skySurface;
		[SerializeField] private Transform[] _spawnPoints;
		[SerializeField] private BonusGeometry[] _bonuses;
		[SerializeField] private GameObject[] _tramplins;
		[SerializeField] private float _skyYOffset = -1;
		[SerializeField] private float _shadowYPosition;
		[SerializeField, InspectorButton("EditorTool")] private bool _tool;
		
		public SceneScripts.BorderHandler2 BorderHandler => _borderHandler;
		
        #endregion

		#region public
		public Transform SkySurfaceTransform =>_skySurface.transform;

		public Transform[] SpawnPoints => _spawnPoints;

		public BonusGeometry[] Bonuses => _bonuses;

		public float SkyYOffset => _skyYOffset;

		public float ShadowYPosition => _shadowYPosition;

		public Selecter Selecter { get; private set; }

		public CameraController MainCamera { get; set; }
        #endregion

		#region private properies
		
	    private static CurrentPlayerController CurrentPlayer => CurrentPlayerController.Instance;

		
        #endregion private properies

		#region MonoBehaviours
		/// <summary>
		/// Tutorial scenes skip the check. Otherwise a missing border handler is only logged, while
		/// one that exists but is inactive or disabled has both its GameObject and its component
		/// switched back on.
		/// </summary>
		private void Start()
        {
	        if (Share.GameScene.IsTutorial) return;
	        
        	if (BorderHandler == null)
            {
                this.LogError("not found border handler for scene {0}", SceneManager.GetActiveScene().name);
            }
            else if(!BorderHandler.isActiveAndEnabled)
            {
                this.LogWarn("border handler is disabled in scene {0}", SceneManager.GetActiveScene().name);
                BorderHandler.gameObject.SetActive(true);
                BorderHandler.enabled = true;
            }
        }

		/// <summary>
		/// Logs how many Light objects the scene holds and lists their names.
		/// </summary>
		private void EditorTool()
		{
			var arr = FindObjectsOfType<Light>();
			
			this.Log("found {0} lights: {1}", arr.Length, String.Join(", ", arr.Select(l => l.name).ToArray()));
		}
        #endregion
        
        #region public methods
        /// <summary>
        /// Calls Reset(true) on each bonus in turn; an empty array does nothing.
        /// </summary>
        public void Reset()
        {
	        foreach (var b in _bonuses)
	        {
		        b.Reset(true);
	        }
        }

        /// <summary>
        /// The selecter is created from the pool only while Selecter is null. If there is no
        /// current player, the method returns without showing anything. If the pooled object has no
        /// Selecter component, the property stays null, so the next call repeats the creation.
        /// </summary>
        public void EnableSelecter(float scale)
        {
			if(Selecter == null)
	        {
				var playerController = CurrentPlayerController.Instance;
				
				if(playerController == null)
					return;

				// The ignoreFancies flag is true while the fanced-target ability is selected, so
				// the spawn point then skips the GetFanciedPosition step.
				var playerPosUnderCursor = GetPositionUnderCursor(playerController.ShipAbilitiesController.IsFindFancedTargetAbilitySelected());
				var selecterTransf = ArenaUtils.InitFromPool(UnityConfigs.UnityInstances.SelecterObj.transform, playerPosUnderCursor, Quaternion.identity);
				Selecter = selecterTransf.GetComponent<Selecter>();
				
				if (!Selecter)
		        {
			        this.LogError("selecter Obj doesn't contain selecter controller component, scene: {0}", Share.CurrentScene);
			        return;
		        }
	        }

	        Selecter.gameObject.SetActive(true);
	        Selecter.SetScale(scale);
        }

        public void DisableSelecter()
        {
			if(Selecter)
				Selecter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Once a selecter exists its position is returned; before that, the cursor world position
        /// is computed directly.
        /// </summary>
        public Vector3 GetSelecterPosition()
        {
			return Selecter == null ? GetPositionUnderCursor(Share.Room.CurrentPlayerController.ShipAbilitiesController.IsFindFancedTargetAbilitySelected()) : Selecter.transform.position;
        }

        /// <summary>
        /// Bonuses and tramplins are shown or hidden together with the same state.
        /// </summary>
        public void SetActiveObjs(bool state)
        {
            foreach (var b in _bonuses)
            {
                b.gameObject.SetActive(state);
            }

            foreach (var t in _tramplins)
            {
                t.SetActive(state);
            }
        }
        #endregion

		#region position helpers
		/// <summary>
		/// Static, so every instance shares it; it holds the last screen position handed out and is
		/// reused when there is no fresh input.
		/// </summary>
		private static Vector3 _prevInputPos;

		/// <summary>
		/// With no current player, the cached position is returned. On mobile, a sky touch with no
		/// current target gives the last touch point. A pressed attack, a released sky touch or a
		/// missing target reuses the cache. Otherwise the target's position is dropped to the sky
		/// surface height and projected to the screen. On desktop the mouse position is used. Every
		/// result is written back to the cache.
		/// </summary>
		private static Vector3 GetScreenInputPos()
		{
			Vector3 res;
			if (CurrentPlayer == null)
			{
				res = _prevInputPos;
			}
			else if (DevelopManager.IsMobile)
			{
				if (MobileControl.SkyTouchExists && MobileControl.CurrentTarget == null)
				{
					res = MobileControl.LastTouchScreenSkyPos.MakeVector3();
				}
				else if (Share.GameScene.AttackPressed || MobileControl.SkyTouchReleased || MobileControl.CurrentTarget == null)
				{
					res = _prevInputPos;
				}
				else
				{
					var pos = MobileControl.CurrentTarget.transform.position;
					pos.y = Share.GameScene.GetSkyDownSurfaceY(pos);
					res = Camera.main.WorldToScreenPoint(pos);
				}
			}
			else
			{
				res = Input.mousePosition;
			}

			_prevInputPos = res;
			return res;
		}
		
		/// <summary>
		/// Snaps to the nearest alive enemy closer than 15 units. For enemies at 12 and 8 units it
		/// picks the one at 8. An enemy at exactly 15 is ignored, and if none qualify the position
		/// is unchanged.
		/// </summary>
		private static void MobileFixWorldPos(ref Vector3 realPos)
		{
			float prevDist = 15;
			
			GamePlayObject closestObj = null;
			foreach (var c in Share.GameScene.Controllers)
			{
				if(!c.Alive || !c.Enemy) continue;
				var dist = Vector3.Distance(c.transform.position, realPos);
				
				if(dist >= prevDist) continue;
				
				prevDist = dist;
				closestObj = c;
			}

			if (closestObj != null)
			{
				realPos = closestObj.transform.position;
			}
		}

		/// <summary>
		/// A hit on layer mask 2 yields the hit point, either dropped straight to the sky surface
		/// height or passed to GetFanciedPosition.
		/// </summary>
		public Vector3 GetWorldPos(Vector3 inputPos, bool ignoreFancies)
		{
			Ray ray = Camera.main.ScreenPointToRay(inputPos);
			if(Physics.Raycast(ray, out var hit, float.MaxValue, 2))
			{
				if (ignoreFancies)
				{
					var skyDist = Share.GameScene.GetSkyDownSurfaceY(hit.point);
					return new Vector3(hit.point.x, skyDist, hit.point.z);
				}
				return GetFanciedPosition(hit.point);
			}

			// On a miss, a ray cast back from 10000 units out along the ray against mask 256 gives
			// the distance. With no hit it falls back to 100. A hit 40 units from the origin puts
			// realPos 40 units along the ray, and its y is then replaced by the sky surface
			// height.
			var dist = Physics.Raycast(ray.origin + ray.direction * 10000, -ray.direction, out hit, float.MaxValue, 256)
					   ? Vector3.Distance(ray.origin, hit.point) : 100f;

			var realPos = ray.origin + ray.direction * dist;
			realPos.y = Share.GameScene.GetSkyDownSurfaceY(realPos);

			// Enemy snapping on mobile applies only to this miss path.
			if (DevelopManager.IsMobile)
				MobileFixWorldPos(ref realPos);

			return realPos;
		}
		
		[PublicAPI]
		public Vector3 GetPositionUnderCursor(bool ignoreFancies)
		{
			return GetWorldPos(GetScreenInputPos(), ignoreFancies);
		}
		
		[PublicAPI]
		public Vector3 GetFanciedPosition(Vector3 worldPos)
		{
			// The ray runs from the camera eye through worldPos against mask 65538, and the first
			// hit replaces the point. Its x and z are kept and its y becomes the sky surface
			// height.
			var eyePos = MainCamera.EyePosition();
			
			var ray = new Ray(eyePos, worldPos - eyePos);
			RaycastHit hit;
			const int mask = 65538;
			var realPos = worldPos;
			
			if (Physics.Raycast(ray, out hit, float.MaxValue, mask))
				realPos = hit.point;

			var skyPos = Share.GameScene.GetSkyDownSurfaceY(realPos);
			return new Vector3(realPos.x, skyPos, realPos.z);
		}
		#endregion position helpers
	}
}

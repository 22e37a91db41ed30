/*
 * Chooses the hardware cursor and the hovered enemy targets each frame. OnUpdate first scans enemy
 * controllers for the one nearest the mouse on screen, storing it as AimingTarget, and as
 * CurrentTarget when a line-of-sight check also passes. It then routes to the tactic or
 * third-person cursor logic by platform, camera mode and whether a scene exists. The tactic path
 * prefers a button cursor over clickable NGUI widgets. Otherwise it picks an entry by target state
 * and, while the weapon reports a cooldown and is not a laser, picks an animation frame from
 * cooldown progress. Third-person mode hides and locks the OS cursor in favour of an aim mesh;
 * OnChangeCameraMode and CheckCursorState switch that state.
 */
using System;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Common.Nexus;
using MathUtils = Common.Nexus.MathUtils;

namespace UnityClient.Managers
{
    public class CursorManager : MonoBehaviour
    {
        public Texture2D simpleCursor;
        public Vector2 simpleCursorOffset;

        public Texture2D onButtonCursor;
        public Vector2 onButtonCursorOffset;
        
        [SerializeField]
        private AnimatedCursorEntry aimCursorEntry;
        [SerializeField]
        private AnimatedCursorEntry targetCursorEntry;
        [SerializeField]
        private AnimatedCursorEntry targetHidedCursorEntry;

        /// <summary>
        /// Inspector bundle of one still texture, its animation frames and a hotspot offset for one
        /// cursor type; length is the number of animation frames.
        /// </summary>
        [Serializable]
        class AnimatedCursorEntry
        {
            [SerializeField]
            private CursorType _type;
            [SerializeField]
            private Texture2D _cursor;
            [SerializeField]
            private Texture2D[] _cursorAnimated;
            [SerializeField]
            private Vector2 _cursorOffset;

            public CursorType type{get{return _type;}}
            public Texture2D cursor{get{return _cursor;}}
            public Texture2D[] cursorAnimated{get{return _cursorAnimated;}}
            public Vector2 offset{get{return _cursorOffset;}}
            public int length{get{return _cursorAnimated.Length;}}
        }        
        
        private const float FIND_TARGET_DISTANCE_K_COEF = -0.5f;
        private const float FIND_TARGET_DISTANCE_B_COEF = 100f;

        private const float MANUAL_MACHINEGUN_FIND_TARGET_DISTANCE = 50f;
        private const float MANUAL_FLAME_FIND_TARGET_DISTANCE = 50f;

        
        /// <summary>
        /// Minimum seconds between target scans while a target is held; with no current target the
        /// scan runs on every call.
        /// </summary>
        private const float FindTargetPeriod = 0.2f;
        private float _lastFindTargetTime;

        public static CursorManager Instance
        {
            get { return UnityConfigs.CursorManager; }
        }
        
        private enum CursorType
        {
            Unknown,
            Simple,
            OnButton,
            OnEnemy,
            Aiming,
            OnHidingEnemy
        }

        public GamePlayObject CurrentTarget { get; private set; }
        public GameObject AimingTarget { get; private set; }

        /// <summary>
        /// Unknown and -1 differ from every real request, so the first SetCursor call always
        /// applies its texture.
        /// </summary>
        private CursorType currentCursor = CursorType.Unknown;
        private int currentIdx = -1;

        public BattleShip Model
        {
            get { return Share.CurrentBattle != null ? Share.CurrentBattle.Me : null; }
        }

        private static CurrentPlayerController CurrentPlayer
        {
            get { return CurrentPlayerController.Instance; }
        }

        public const KeyCode cursorModeKey = KeyCode.LeftControl;

        /// <summary>
        /// Checked in order: a clickable widget under the mouse wins, then a missing scene or a
        /// missing or dead player gives the plain cursor, and only then is the target-dependent
        /// entry used.
        /// </summary>
        private void UpdateTacticCursor()
        {
            if (IsCursorOnButton())
            {
                SetCursor(CursorType.OnButton, onButtonCursor, onButtonCursorOffset);
                return;
            }

            if (Share.GameScene == null)
            {
                SetCursor(CursorType.Simple, simpleCursor, simpleCursorOffset);
                return;
            }

            if (CurrentPlayer == null || !CurrentPlayer.Alive)
            {
                SetCursor(CursorType.Simple, simpleCursor, simpleCursorOffset);
                return;
            }
            
            CursorType type = GetCursorType();
            var entry = GetEntry(type);
            
            var now = DateTime.UtcNow;
            // The same timestamp is passed to the cooldown query and to frame selection, so both
            // see one moment.
            CooldownState? cd = Model != null ? Model.WeaponCooldownState(Model.Ship.WeaponType, now) : null;
            // Laser weapons, and any frame with no cooldown state, use the entry's still texture.
            if (cd != null && Model.Ship.WeaponType != WeaponType.Laser)
            {
                SetAnimCursor(cd.Value, entry, now);
            }
            else
            {
                SetCursor(type, entry.cursor, entry.offset);
            }
        }

        /// <summary>
        /// With an aim mesh, the mesh object is activated and the mesh is enabled only while the OS
        /// cursor is hidden. Without one, the cursor is forced visible so the player keeps a
        /// pointer. A hidden cursor is also locked.
        /// </summary>
        private void ChangeThirdPersonCursorState(bool enableCursor)
        {
            if (Share.GameScene && Share.GameScene.Gui.AimMesh)
            {
                Share.GameScene.Gui.AimMesh.gameObject.SetActive(true);
                Share.GameScene.Gui.AimMesh.enabled = !enableCursor;
            }
            else
            {
                enableCursor = true;
            }

            UnityEngine.Cursor.visible = enableCursor;
            UnityEngine.Cursor.lockState = enableCursor ? CursorLockMode.None : CursorLockMode.Locked;
        }

        /// <summary>
        /// Holding the cursor-mode key shows a plain or button cursor. Otherwise the image is only
        /// replaced when the player is missing or dead; while the player is alive it is left as
        /// last set.
        /// </summary>
        private void UpdateThirdPersonCursor()
        {
            if (Input.GetKey(cursorModeKey))
            {
                if (IsCursorOnButton())
                {
                    SetCursor(CursorType.OnButton, onButtonCursor, onButtonCursorOffset);
                }
                else
                {
                    SetCursor(CursorType.Simple, simpleCursor, simpleCursorOffset);
                }
            }
            else
            {
                if (CurrentPlayer == null || !CurrentPlayer.Alive)
                {
                    SetCursor(CursorType.Simple, simpleCursor, simpleCursorOffset);
                }
            }
        }

        /// <summary>
        /// A target that passed the line-of-sight check beats one that is only hovered; with
        /// neither, the plain aim cursor is used.
        /// </summary>
        private CursorType GetCursorType()
        {
            if (CurrentTarget != null){
                return CursorType.OnEnemy;
            }
            if (AimingTarget)
            {
                return CursorType.OnHidingEnemy;
            }
            return CursorType.Aiming;
        }

        /// <summary>
        /// Screen radius in pixels within which an enemy can be picked; it shrinks with camera
        /// distance. Example: 60 units away gives 4500 / 90 = 50 px, and 120 units gives 30 px.
        /// </summary>
        private float GetTargetScreenDist(float distToEnemy)
        {
            const float yCoef = 4500;
            const float zCoef = 30;

            return yCoef / (distToEnemy + zCoef);
        }

        /// <param name="cursorPos">положение курсора в координатах экрана</param>
        /// <param name="objPos">положение объекта в координатах экрана</param>
        private float GetScreenDist(Vector3 cursorPos, Vector3 objPos)
        {
            float x = cursorPos.x - objPos.x;
            float y = cursorPos.y - objPos.y;
            return Mathf.Sqrt( x * x + y * y);
        }

        private void WSADFindTarget()
        {
            if (Share.GameScene == null ||
                CurrentPlayer == null ||
                Camera.main == null)
            {
                return;
            }

            // Throttle: while a target is held, rescans happen at most once per FindTargetPeriod.
            if (CurrentTarget != null && _lastFindTargetTime + FindTargetPeriod > Time.time)
            {
                return;
            }
            _lastFindTargetTime = Time.time;
                
            Vector3 cursorPos = Input.mousePosition;

            GamePlayObject nearObjCached = null;
            GameObject nearObjCached2 = null;
            float minScreenPosDistance = -1;
            float minScreenPosDistance2 = -1;
            
            foreach (GamePlayObject cell in Share.GameScene.Controllers)
            {
                // Skips null entries, non-enemies, dead objects, objects with the ShadowFly effect
                // active, and inactive objects.
                if (cell == null ||
                    !cell.Enemy || 
                    !cell.Alive ||
                    cell.Model.Effects.IsActive(EffectId.ShadowFly))
                {
                    continue;
                }
                
                GameObject target = cell.gameObject;
                if (!target.activeInHierarchy)
                {
                    continue;
                }

                //не учитывает размер объекта. Цель будет захвачена даже при небольшой видимой части объекта
                Vector3 objPos = target.transform.position;
                float dist = Vector3.Distance(objPos, CurrentPlayer.transform.position);
                float screenDist = GetScreenDist(cursorPos, Camera.main.WorldToScreenPoint(objPos));
                float cameraDist = Vector3.Distance(objPos, Camera.main.transform.position);

                {//prepare objects
                    // The first candidate must fall inside its own distance-based radius. After
                    // that, a later object only has to be closer to the cursor than the current
                    // best, so the result is the closest to the cursor of the objects accepted.
                    float targetScreenDist = minScreenPosDistance2 < 0 ? 
                        GetTargetScreenDist(cameraDist) :
                        minScreenPosDistance2;
                    if (screenDist < targetScreenDist)
                    {
                        nearObjCached2 = target;
                        minScreenPosDistance2 = screenDist;
                    }
                }

                {//target objects
                    // Same selection, but IsInView must also pass. CurrentTarget can therefore
                    // differ from AimingTarget when the closest hovered enemy is blocked.
                    float targetScreenDist = minScreenPosDistance < 0 ?
                        GetTargetScreenDist(cameraDist) :
                        minScreenPosDistance;
                    if (screenDist < targetScreenDist &&
                        IsInView(cursorPos, objPos, dist))
                    {
                        nearObjCached = cell;
                        minScreenPosDistance = screenDist;
                    }
                }
            }

            // Both are overwritten with null when nothing qualifies.
            this.CurrentTarget = nearObjCached;
            this.AimingTarget = nearObjCached2;
        }

        /// <summary>
        /// When IsFindFancedTargetAbilitySelected is true, every target counts as visible.
        /// Otherwise, a layer-16 hit on the ray from the fire point, or from the camera eye if
        /// there is no weapon controller, toward the target within absDist hides it. In the
        /// tutorial, that hit only hides the target if a ray through the cursor also hits layer 16
        /// within absDist. absDist is measured from the player's position, not from the fire point.
        /// </summary>
        private bool IsInView(Vector3 cursorPos, Vector3 pos, float absDist)
        {
            if (!CurrentPlayer.ShipAbilitiesController.IsFindFancedTargetAbilitySelected())
            {
                Vector3 firePos = CurrentPlayer.WeaponController != null ?
                    CurrentPlayer.WeaponController.firePoint.position :
                    Share.GameScene.SceneService.MainCamera.EyePosition();
                
                if (Physics.Raycast(firePos, pos - firePos, absDist, 1 << 16))
                {
                    if (!Share.IsTutorial() ||
                        Physics.Raycast(Camera.main.ScreenPointToRay(cursorPos), absDist, 1 << 16))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Among all layer-9 colliders under the mouse, keeps the one with the highest panel depth
        /// and, at equal panel depth, the highest widget depth. A collider that itself carries a
        /// UIPanel enters with the lowest widget depth. Returns true only if that topmost collider
        /// is tagged Clickable, so a non-clickable widget drawn over a button masks it.
        /// </summary>
        private bool IsCursorOnButton()
        {
            if (!UICamera.currentCamera)
            {
                return false;
            }

            int UIMask = 1 << 9;
            Collider finedCollider = null;
            int finedPanelDepth = int.MinValue;
            int finedDepth = int.MinValue;
            RaycastHit[] hits = Physics.RaycastAll(UICamera.currentCamera.ScreenPointToRay(Input.mousePosition), float.MaxValue, UIMask);
            for (int idx = 0; idx < hits.Length; ++idx)
            {
                UIPanel panel = hits[idx].collider.transform.GetComponent<UIPanel>();
                if (panel && panel.depth > finedPanelDepth)
                {
                    finedCollider = hits[idx].collider;
                    finedPanelDepth = panel.depth;
                    finedDepth = int.MinValue;
                }
                else
                {
                    UIWidget widget = hits[idx].collider.transform.GetComponent<UIWidget>();
                    if (widget && widget.panel)
                    {
                        if (widget.panel.depth > finedPanelDepth)
                        {
                            finedCollider = hits[idx].collider;
                            finedPanelDepth = widget.panel.depth;
                            finedDepth = widget.depth;
                        }
                        else if (widget.panel.depth == finedPanelDepth &&
                            widget.depth > finedDepth)
                        {
                            finedCollider = hits[idx].collider;
                            finedDepth = widget.depth;
                        }
                    }
                }
            }
            return finedCollider != null && finedCollider.CompareTag("Clickable");
        }

        /// <summary>
        /// Comparing idx as well as type lets an animated cursor advance frames while its type
        /// stays the same.
        /// </summary>
        private void SetCursor(CursorType type, Texture2D texture, Vector2 offset, int idx = -1)
        {
            if (currentCursor != type || currentIdx != idx)
            {
                currentCursor = type;
                currentIdx = idx;
                Cursor.SetCursor(texture, offset, CursorMode.Auto);
            }
        }

        private void SetAnimCursor(CooldownState cooldown, AnimatedCursorEntry cursorEntry, DateTime now)
        {
            // Example with 8 frames: progress 0.25 gives (int)(0.75 * 8) = 6, progress 0 gives 8
            // clamped to 7, and progress 1 gives 0.
            var prog = cooldown.Progress(now);
            var idx = Common.Nexus.MathUtils.Clamp((int)((1 - prog) * cursorEntry.length), 0, cursorEntry.length - 1);
            if (idx < cursorEntry.cursorAnimated.Length)
            {
                SetCursor(cursorEntry.type, cursorEntry.cursorAnimated[idx], cursorEntry.offset, idx);
            }
            else
            {
                Debug.LogWarningFormat("try to set cursor anim of step with no image. Step {0}, images {1}", idx, cursorEntry.cursorAnimated.Length);
            }
        }

        /// <summary>
        /// Only the three target-dependent types have entries; any other type throws, so callers
        /// pass a GetCursorType result.
        /// </summary>
        private AnimatedCursorEntry GetEntry(CursorType type)
        {
            switch (type)
            {
                case CursorType.Aiming:
                    return aimCursorEntry;
                case CursorType.OnEnemy:
                    return targetCursorEntry;
                case CursorType.OnHidingEnemy:
                    return targetHidedCursorEntry;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Driven from outside once per frame. The target scan runs before the cursor is chosen, so
        /// the cursor reflects the latest targets. Mobile ignores camera mode and takes the
        /// third-person path whenever a scene exists. An Unknown camera mode behaves as tactic, and
        /// any unlisted mode throws.
        /// </summary>
        public void OnUpdate()
        {
            if (DevelopManager.IsMobile)
            {
                WSADFindTarget();
                if(Share.GameScene != null)
                {
                    UpdateThirdPersonCursor();
                }else{
                    UpdateTacticCursor();
                }
            }
            else
            {
                WSADFindTarget();
                switch (ArenaSettings.CameraMode)
                {
                    case CameraMode.Unknown:
                    case CameraMode.Tactic:
                        UpdateTacticCursor();
                        break;
                    case CameraMode.ThirdPerson:
                        if (Share.GameScene != null)
                        {
                            UpdateThirdPersonCursor();
                        }
                        else
                        {
                            UpdateTacticCursor();
                        }
                        break;
                    default:
                        throw new ArgumentException();
                }                
            }
        }

        /// <summary>
        /// On mobile inside a scene, the cursor is always released and shown, with a warning logged
        /// outside the editor. Leaving third person only deactivates the aim mesh object and leaves
        /// cursor visibility as it was.
        /// </summary>
        public void OnChangeCameraMode()
        {
            if (Share.GameScene != null && DevelopManager.IsMobile)
            {
                if (!DevelopManager.IsEditor)
                {
                    MonoBehaviourUtils.LogWarn(this, "on change cursor state not impl for mobile platform");
                }
                ChangeThirdPersonCursorState(true);
                return;
            }


            if (ArenaSettings.CameraMode == CameraMode.ThirdPerson)
            {
                ChangeThirdPersonCursorState(Share.GameScene == null || Share.GameScene.IsCursorRequired());
            }
            else if (Share.GameScene != null && Share.GameScene.Gui.AimMesh)
            {
                Share.GameScene.Gui.AimMesh.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns early on mobile. Outside a third-person scene, the cursor is always shown and
        /// unlocked.
        /// </summary>
        public void CheckCursorState()
        {
            if (DevelopManager.IsMobile)
            {
                return;
            }

            if (Share.GameScene != null && ArenaSettings.CameraMode == CameraMode.ThirdPerson)
            {
                ChangeThirdPersonCursorState(Share.GameScene.IsCursorRequired());
            }
            else
            {
                ChangeThirdPersonCursorState(true);
            }
        }
    }
}

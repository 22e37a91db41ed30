/*
 * Drives one garage ability slot: it shows an ability's icon, energy cost and hotkey, or an empty
 * background, and lets the player rebind the hotkey or drag the slot. A right-button release
 * toggles rebinding mode. While that mode is on, Update reads the next allowed key and Reassign
 * saves it for the current ship through the client garage. A left press on a filled slot starts
 * the StartReplacing coroutine, Update calls HandleReplacing every frame while isReplacing is set,
 * and a release runs StopReplacing. MoveToPlace records the new placeNum and slides the slot to
 * its position, cancelling any slide already running.
 */
using System.Collections;
using TorriRex.Model.Config;
using TMPro;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public partial class GarageAbilityForGame : MonoBehaviour
    {
        [SerializeField] private UISprite _bg;
        [SerializeField] private UISprite icon;
        [SerializeField] private UISprite border;
        [SerializeField] private GameObject _hotKeyRoot;
        [SerializeField] private TextMeshPro _hotKeyLabel;

        [SerializeField] private GameObject _energyRoot;
        [SerializeField] private TextMeshPro _energyLabel;

        [SerializeField] private GameObject reassignDesc;

        private float startMovingDelay = 0.1f;
        //replacing speed
        private readonly float lerpCoef = 20;
        /// <summary>
        /// Initial slot index from the Inspector. Awake copies it into placeNum, which SetAbility
        /// and MoveToPlace later overwrite.
        /// </summary>
        [SerializeField]
        private int startPlaceNum;

        public AbilityId currentAbility { get; private set; }
        public int placeNum { get; private set; }

        private bool isReassigning;
        private bool isReplacing;

        /// <summary>
        /// Handle of the running slide, kept so MoveToPlace can stop it before starting another;
        /// otherwise two coroutines would both write localPosition.
        /// </summary>
        private Coroutine moveToPlaceCoroutine;
        /// <summary>
        /// Handle of the pending StartReplacing coroutine, stopped in OnPress when the button is
        /// released before replacing has begun.
        /// </summary>
        private Coroutine startMoveCoroutine;

        protected void Awake()
        {
            Debug.LogErrorFormat("obsolete script GarageAbilityForGame is using");

            placeNum = startPlaceNum;
        }

        protected void Update()
        {
            if (isReplacing) HandleReplacing(Time.deltaTime);
            // Input.inputString holds only the characters typed this frame, so rebinding reacts
            // only to keys that produce text, and the key must also pass
            // GameSceneGUI.IsHotKeyAllowed.
            if (isReassigning && Input.inputString.Length > 0)
            {
                KeyCode kc = GUIUtils.InputKey();

                if (kc != KeyCode.None && GameSceneGUI.IsHotKeyAllowed(kc))
                {
                    Reassign(kc);
                }
            }
        }

        private void OnClick()
        {
            // Т.к. если кликнуть ЛКМ, начиная нажатие на абилке, а закончить нажатие ПКМ, то никакие callback'и не прызовутся
            if (DevelopManager.IsMobile || !Input.GetMouseButtonUp(1))
                return;

            OnClickRMB();
        }

        private void OnPress(bool state)
        {
            // A left press on a filled slot schedules StartReplacing, a release while replacing
            // runs StopReplacing, and a release before that cancels the scheduled start.
            if (state && Input.GetMouseButtonDown(0) && !IsEmpty())
                startMoveCoroutine = StartCoroutine(StartReplacing());
            else if (isReplacing)
                StartCoroutine(StopReplacing());
            else if (startMoveCoroutine != null)
                StopCoroutine(startMoveCoroutine);
        }

        private void OnClickRMB()
        {
            // Empty slots have nothing to rebind, so right clicks on them are ignored.
            if (currentAbility == AbilityId.None)
                return;

            if (isReassigning)
                StopReassigning();
            else StartReassigning();
        }

        void StopReassigning()
        {
            isReassigning = false;
            GUIUtils.SetActive(false, reassignDesc);
        }

        void Reassign(KeyCode newKey)
        {
            // все остальные hotkeys, которые так же присутствуют в игре, но еще не все перенесены на новую систему (т.е. не через абилки)
            Share.Client.Garage.SetHotKey(Share.Client.User.CurrentShipId, (int)currentAbility, (short)newKey);
            // The label is updated and rebinding mode is closed right after the save request,
            // without checking any result.
            SetHotKeyLabel(newKey);
            StopReassigning();
        }

        //--------------Main methods--------------------
        private Vector3 MousePosition()
        {
            // Converts the screen mouse position through the UI camera into the parent's local
            // space and keeps the slot's own z, so the slot moves only in the panel's plane.
            Vector3 mousePos = transform.parent.InverseTransformPoint(UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition));
            mousePos.z = transform.localPosition.z;

            return mousePos;
        }

        private IEnumerator MoveToPlaceRoutine(Vector3 placePosition, float duration)
        {
            // A zero or negative duration is logged and replaced with 0.001 s, which avoids
            // dividing by zero in the Lerp and ends the move after one step.
            if (duration <= 0)
            {
                Debug.LogError("wrong duration for move to place routine, value should be greater than zero");
                duration = 0.001f;
            }

            // Steps use the fixed timestep, not frame time: with fixedDeltaTime 0.02 and duration
            // 0.2 the slot moves in roughly ten waits of 0.02 s, with t going 0, 0.1, 0.2 and so
            // on.
            float dt = Time.fixedDeltaTime;
            float timePassed = 0;

            Vector3 startPos = transform.localPosition;

            while (timePassed < duration)
            {
                transform.localPosition = Vector3.Lerp(startPos, placePosition, timePassed / duration);
                timePassed += dt;

                yield return new WaitForSeconds(dt);
            }

            // Snaps to the exact target, because the last Lerp step stops short of t = 1.
            transform.localPosition = placePosition;
        }

        private void SetHotKeyLabel(KeyCode hotKey)
        {
            // A key value of -1 means no binding, so the hotkey badge is hidden instead of showing
            // a name.
            if (hotKey == (KeyCode)(-1))
                GUIUtils.SetActive(false, _hotKeyRoot, _hotKeyLabel.gameObject);
            else
            {
                GUIUtils.SetActive(true, _hotKeyRoot, _hotKeyLabel.gameObject);

                _hotKeyLabel.text = ArenaUtils.GetKeyCodeName(hotKey);
            }
        }

        private void SetManaLabel(int manaCost)
        {
            GUIUtils.SetActive(true, _energyRoot, _energyLabel.gameObject);

            _energyLabel.text = manaCost.ToString();
        }

        public void SetAbility(AbilityId abilityId, KeyCode hotKey, int newPlaceNum)
        {
            // Filling a slot tags it Clickable, activates it and enables its collider; SetEmpty
            // puts the tag back to Untagged.
            tag = "Clickable";
            gameObject.SetActive(true);
            GetComponent<Collider>().enabled = true;
            icon.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(abilityId);

            GUIUtils.SetActive(true, border, icon);
            GUIUtils.SetActive(false, _bg);

            currentAbility = abilityId;

            SetHotKeyLabel(hotKey);
            var abilityInfo = AbilityConfig.Get(abilityId);
            // If the ability is missing from AbilityConfig, the error is logged and the energy
            // label keeps its previous text.
            if (abilityInfo == null)
            {
                Debug.LogErrorFormat("No such ability in config: {0}", abilityId);
            }
            else
            {
                // The energy cost depends on the ability's level on the currently selected ship.
                SetManaLabel(abilityInfo.Mana(Share.Client.User.CurrentShip.Abilities.Level(abilityId)));
            }

            placeNum = newPlaceNum;
        }

        public void SetEmpty()
        {
            tag = "Untagged";

            GUIUtils.SetActive(false, icon, border, _hotKeyLabel, _energyLabel);
            GUIUtils.SetActive(true, _bg);

            GUIUtils.SetActive(false, _energyRoot, _hotKeyRoot);

            // IsEmpty, OnClickRMB and OnPress rely on AbilityId.None to recognise an empty slot.
            currentAbility = AbilityId.None;
        }

        public bool IsEmpty()
        {
            return currentAbility == AbilityId.None;
        }

        public void OnAnotherAbilityReassign()
        {
            // Closes this slot's rebinding mode without saving anything, for use when a different
            // slot takes over rebinding.
            StopReassigning();
        }

        public void MoveToPlace(int newPlaceNum, Vector3 placePosition, float duration)
        {
            placeNum = newPlaceNum;

            if (moveToPlaceCoroutine != null)
                StopCoroutine(moveToPlaceCoroutine);

            moveToPlaceCoroutine = StartCoroutine(MoveToPlaceRoutine(placePosition, duration));
        }
    }
}

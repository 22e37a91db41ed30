/*
 * Drives one ability slot in the garage: the icon, its energy cost and its hotkey, or an empty
 * background when no ability is set. Set fills the slot from the ability config and the current
 * ship. Pressing with any button but the right one starts a drag loop that follows the mouse above
 * other panels, and the release hands the icon to ShipSummary.OnReplaceAbility; Relocate then
 * glides it to a given position and restores its sorting order and labels. Releasing the right
 * button starts Reassign, which waits for the next key and saves it as the hotkey. Drag and glide
 * share one coroutine handle, so starting either stops the other.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using System.Collections;
using System.Collections.Generic;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// Controller of ability icons at garage.
    /// </summary>
    class GarageAbilityIcon : MonoBehaviour
    {
        #region Fields

        [SerializeField] private UISprite _background;          //background shown if there is no ability icon (player can assign one here)
        [SerializeField] private UISprite _icon;                //ability icon
        [SerializeField] private UISprite _contour;             //ability icon contour (sprite with transparent center will be right here input assigning highlight)
        [SerializeField] private UISprite _hotKeySubstrate;     //hotkey substrate
        [SerializeField] private TMPro.TextMeshPro _hotKeyLabel;//hotkey label
        [SerializeField] private UISprite _energySubstrate;     //energy cost substrate
        [SerializeField] private TMPro.TextMeshPro _energyLabel;//energy cost label
        [SerializeField] private TMPro.TextMeshPro _reassignLabel; //hotkey assignment label.

        private AbilityInfo _abilityInfo;          //ability info from general configs
        private Coroutine _relocateCoroutine;          //last pressButtons check coroutine to stop it when state changes
        /// <summary>
        /// Captured in Awake and restored when a glide finishes, undoing the raised order used
        /// while dragging.
        /// </summary>
        private int _panelSortingOrder;        //default sorting order of panel that contains this element
        private bool _reassigning;             //checks if player is trying to change ability hotkey.

        #endregion

        #region Properties

        /// <summary>
        /// Read from the user on every access, so it reflects the currently selected ship.
        /// </summary>
        private static Ship Ship
        {
            get { return Share.Client.User.CurrentShip; }
        }

        internal AbilityId AbilityId { get; private set; } //abilityId (equip info in fact)

        internal UIPanel Panel { get; private set; }

        #endregion


        #region Methods

        void Awake()
        {
            // A UIPanel is expected on this GameObject; its sorting order is the one raised while
            // dragging.
            Panel = GetComponent<UIPanel>();
            _panelSortingOrder = Panel.sortingOrder;
        }

        void OnClick()
        {
            // A left-button release ends a drag through OnPress instead, so it does nothing here;
            // empty slots ignore clicks.
            if (Input.GetMouseButtonUp(0) || AbilityId == AbilityId.None)
            {
                return;
            }
            else if (Input.GetMouseButtonUp(1))
            {
                StartCoroutine(Reassign());
            }
        }

        void OnPress(bool state)
        {
            // Right-button presses and releases are left to OnClick, so they never start or end a
            // drag.
            if (Input.GetMouseButton(1) || Input.GetMouseButtonUp(1) || AbilityId == AbilityId.None)
            {
                return;
            }
            else
            {
                if (state)
                {
                    if (_relocateCoroutine != null)
                    {
                        StopCoroutine(_relocateCoroutine);
                    }
                    _relocateCoroutine = StartCoroutine(StartRelocateRoutine());
                }
                else
                {
                    // The release passes this icon to the ship summary; the drag loop keeps
                    // running until Relocate or a new press stops it.
                    Share.GarageScene.Gui.ShipSummary.OnReplaceAbility(this);
                }
            }
        }

        void OnHover(bool state)
        {
            if (AbilityId == AbilityId.None || DevelopManager.IsMobile)
                return;
            // The tooltip stays hidden while a hotkey is being reassigned, even with the pointer
            // over the icon.
            Share.GarageScene.Gui.ShipSummary.SetActiveTooltip(
                state: !_reassigning && state,
                icon: this
            );
        }

        private IEnumerator Reassign()
        {
            GUIUtils.SetActive(true, _reassignLabel);
            _reassigning = true;
            // Hides any tooltip already showing before waiting for a key.
            OnHover(false);
            while (true)
            {
                if (Input.anyKeyDown)
                {
                    KeyCode code = GUIUtils.InputKey();
                    // Only the first key press counts; a key that is not allowed ends the wait
                    // without changing the hotkey.
                    if (GameSceneGUI.IsHotKeyAllowed(code))
                    {
                        Share.Client.Garage.SetHotKey(Ship.Id, (int)this.AbilityId, (short)code);
                        Share.GarageScene.UpdateGUI();
                    }
                    break;
                }
                yield return null;
            }
            GUIUtils.SetActive(false, _reassignLabel);
            _reassigning = false;
        }

        IEnumerator StartRelocateRoutine()
        {
            // Sorting order 200 lifts the dragged icon above neighbouring panels, and the blocker
            // stays on until RelocateRoutine switches it off.
            Panel.sortingOrder = 200;
            Share.GarageScene.Gui.ShipSummary.Blocker.enabled = true;

            GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate, _energyLabel, _energySubstrate);

            while (true)
            {
                Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
                // The mouse position goes through the UI camera into the parent's local space with
                // Z set to 0, keeping the icon in the panel plane; this loop never ends by itself.
                transform.localPosition = VectorUtils.SetAxis(transform.parent.InverseTransformPoint(worldPos), VectorUtils.VectorAxis.Z, 0);
                yield return null;
            }
        }

        IEnumerator RelocateRoutine(Vector3 targetPos, float duration = 0.5f)
        {
            Share.GarageScene.Gui.ShipSummary.Blocker.enabled = false;
            GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate, _energyLabel, _energySubstrate);
            Vector3 startPos = transform.localPosition;
            float startTime = Time.time;

            while (startTime + duration > Time.time)
            {
                float t = (Time.time - startTime) / duration;
                transform.localPosition = Vector3.Lerp(startPos, targetPos, t);
                yield return null;
            }

            // Energy labels come back unconditionally, while the hotkey labels depend on platform
            // and binding.
            Panel.sortingOrder = _panelSortingOrder;
            GUIUtils.SetActive(true, _energyLabel, _energySubstrate);
            EnableHotKeyIfNeeded();
            // Snapping to targetPos is needed because the last frame inside the loop has t below
            // 1.
            transform.localPosition = targetPos;
        }

        private void EnableHotKeyIfNeeded()
        {
            if (DevelopManager.IsMobile)
            {
                GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate);
            }
            else
            {
                int key = Ship.Abilities.HotKey(AbilityId);
                // A negative hotkey means no key is bound, so the hotkey label stays hidden.
                if (key < 0)
                {
                    GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate);
                }
                else
                {
                    GUIUtils.SetActive(true, _hotKeyLabel, _hotKeySubstrate);
                    _hotKeyLabel.text = ArenaUtils.GetKeyCodeName((KeyCode)key);
                }
            }
        }

        internal void Relocate(Vector3 targetPos)
        {
            if (_relocateCoroutine != null)
            {
                StopCoroutine(_relocateCoroutine);
            }
            _relocateCoroutine = StartCoroutine(RelocateRoutine(targetPos, 0.5f));
        }

        internal void Set(AbilityId abilityId)
        {
            this.AbilityId = abilityId;
            GUIUtils.SetActive(false, _reassignLabel);

            if (abilityId == AbilityId.None)
            {
                GUIUtils.SetActive(false, _icon, _contour, _hotKeyLabel, _hotKeySubstrate, _energyLabel, _energySubstrate);
                GUIUtils.SetActive(true, _background);
                // With the collider off, an empty slot receives no clicks, presses or hover
                // events.
                GetComponent<BoxCollider>().enabled = false;
                return;
            }

            GUIUtils.SetActive(false, _background);
            GUIUtils.SetActive(true, _icon, _contour, _energySubstrate, _energyLabel);
            GetComponent<BoxCollider>().enabled = true;

            _icon.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(abilityId);

            _abilityInfo = TorriRex.Model.Config.AbilityConfig.Get(abilityId);
            int abilityLevel = Ship.Abilities.Level(abilityId);
            // The shown energy cost is the mana for the level this ability has on the current
            // ship.
            _energyLabel.text = _abilityInfo.Mana(abilityLevel).ToString();

            EnableHotKeyIfNeeded();
        }
        #endregion
    }
}

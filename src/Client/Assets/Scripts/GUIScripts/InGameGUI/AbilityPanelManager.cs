/*
 * Builds and runs the in-game ability bar. A WeaponAbilityPanelManager calls Init, which places
 * one icon for each of the battle ship's abilities into the slots listed in places and links each
 * icon back to this panel. Selection state lives on the current player controller. SelectAbility,
 * DeselectAbility and ConfirmAbilitySelection keep that state, the icons' pulse and the parent
 * panel in step. Init must run before anything reads Model, because Model is taken through Parent.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    public class AbilityPanelManager : MonoBehaviour
    {
        public GameObject iconTemplate;

        /// <summary>
        /// Slot anchors in bar order. Their count sets the size of AbilityIcons and the largest
        /// number of abilities shown.
        /// </summary>
        public GameObject[] places;

        /// <summary>
        /// Place where ability is moved while reassigning
        /// </summary>
        [HideInInspector]
        public int reassigningAbility = -1;

        [CanBeNull]
        internal WeaponAbilityPanelManager Parent { get; private set; }
        [CanBeNull]
        public BattleShip Model
        {
            get { return Parent.Model; }
        }

        /// <summary>
        /// Indexed by slot; an entry stays null where no icon was created.
        /// </summary>
        public AbilityIcon[] AbilityIcons { get; private set; }

        private UIPanel panel;

        private bool CheckTemplates()
        {
            return iconTemplate != null;
        }

        private bool CanUseAbility(AbilityId type)
        {
            return true;
        }

        private AbilityId[] GetAvailableAbilities()
        {
            var weapons = Model.Ship.Abilities.MakeOrdered();
            return weapons;
        }

        private Dictionary<KeyCode, int> LoadKeyCodes()
        {
            Debug.LogError("AbilityPanelManager.LoadKeyCodes not implemented1");
            Dictionary<KeyCode, int> keyCodes = new Dictionary<KeyCode, int>();
            return keyCodes;
        }

        private void CreateAbilityTemplate(AbilityId at, int lvl, GameObject template, int placeId)
        {
            // An ability of level zero or less gets no icon. Init still uses up its slot index, so
            // later abilities keep their positions and this entry stays null.
            if (lvl <= 0)
            {
                MonoBehaviourUtils.LogError(
                    this,
                    "try to create ability of wrong lvl, lvl {0}, abil {1}, current ship {2}, model ship {3}, {4}",
                    lvl,
                    at,
                    Share.Client.User.CurrentShipId,
                    Model.Ship.Id,
                    Model.Ship.ToString());
                return;
            }

            // Abilities past the last place are logged and skipped.
            if (placeId >= places.Length)
            {
                Debug.LogError("not found place for " + placeId + " abil");
                return;
            }

            GameObject waponIconObj = CreateTemplate(template, places[placeId]);
            AbilityIcon abilityIcon = waponIconObj.GetComponent<AbilityIcon>();

            if (abilityIcon == null)
            {
                Debug.LogError("not found ability icon in template " + template.name);
                // A template without an AbilityIcon is destroyed, so no unusable object stays in
                // the slot.
                Destroy(waponIconObj);
            }
            else
            {
                abilityIcon.SetParams(this);
                abilityIcon.SetAbility(at, lvl, placeId);
                AbilityIcons[placeId] = abilityIcon;
            }
        }

        private GameObject CreateTemplate(GameObject template, GameObject parentObj)
        {
            var createdObj = Instantiate(template, Vector3.zero, Quaternion.identity) as GameObject;
            // Parenting first and then resetting local position, rotation and scale places the
            // icon at the slot's origin at unit size.
            createdObj.transform.parent = parentObj.transform;
            createdObj.transform.localPosition = Vector3.zero;
            createdObj.transform.localRotation = Quaternion.identity;
            createdObj.transform.localScale = Vector3.one;

            return createdObj;
        }

        private int GetAbilityIconId(AbilityId abilityType)
        {
            // Linear search that skips empty slots and returns the first matching index, or -1 if
            // none matches.
            for (int i = 0; i < AbilityIcons.Length; ++i)
            {
                if (AbilityIcons[i] != null && AbilityIcons[i].AbilityId == abilityType)
                    return i;
            }

            return -1;
        }

        // do not call Awake
        internal void Init(WeaponAbilityPanelManager parent)
        {
            // Parent must be set before Model is read below.
            Parent = parent;
            if (!CheckTemplates())
                Debug.LogError("not all templates was set in ability panel manager, name: " + name);

            panel = GetComponent<UIPanel>();

            if (panel == null)
            {
                Debug.LogError("not found uipanel in ability panel manager " + name);
            }

            AbilityIcons = new AbilityIcon[places.Length];
            int id = 0;
            // Ordered abilities get slots 0, 1, 2 and so on in sequence, and id advances even when
            // an icon is not created.
            AbilityId[] weapons = Model.Ship.Abilities.MakeOrdered();
            foreach (var at in weapons)
            {
                CreateAbilityTemplate(at, Model.Ship.Abilities.Level(at), iconTemplate, id++);
            }
        }

        public AbilityIcon GetAbilityIcon(AbilityId abilityType)
        {
            int abilityIconId = GetAbilityIconId(abilityType);
            if (abilityIconId == -1)
            {
                return null;
            }

            return AbilityIcons[abilityIconId];
        }

        public void DeselectAbility()
        {
            // Does nothing when there is no current player controller.
            if (Share.Room.CurrentPlayerController)
            {
                int currentAbilityIconId = GetAbilityIconId(Share.Room.CurrentPlayerController.SelectedAbility);

                // The icon of the currently selected ability, if there is one, stops pulsing.
                if (currentAbilityIconId != -1) AbilityIcons[currentAbilityIconId].ChangeSelectState(false);

                Share.Room.CurrentPlayerController.DeselectAbility();
                Parent.CancelSelection();
            }
        }

        public void SelectAbility(AbilityId abilityType)
        {
            // если в данный момент идет процесс переназначения какой-то абилки, то нужно его остановить 
            Parent.StopReassigning();

            int abilityIconId = GetAbilityIconId(abilityType);
            if (abilityIconId == -1)
            {
                return;
            }
            DeselectAbility();

            if (Share.Room.CurrentPlayerController.SelectedAbility == abilityType)
            {
                Share.Room.CurrentPlayerController.SelectAbility(AbilityId.None);
            }
            else if (AbilityIcons[abilityIconId].IsTargetAbility())
            {
                // A target ability is only marked selected and set pulsing; firing it is left to
                // ConfirmAbilitySelection.
                Share.Room.CurrentPlayerController.SelectAbility(abilityType);
                AbilityIcons[abilityIconId].ChangeSelectState(true);
            }
            else AbilityIcons[abilityIconId].Activate();

            panel.Refresh();
        }

        public bool ConfirmAbilitySelection(AbilityId abilityType)
        {
            var abilityIcon = GetAbilityIcon(abilityType);
            // Returns false when no icon shows this ability, leaving the selection untouched.
            if (abilityIcon == null)
                return false;

            // Fires the ability, then clears the selection on the player and the icon and resets
            // the parent's current key.
            abilityIcon.Activate();
            DeselectAbility();
            Parent.ResetCurrentKey();
            panel.Refresh();

            return true;
        }
    }
}

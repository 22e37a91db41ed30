/*
 * Shows the current ship's name, type, parameter rows and up to five ability slots in the garage,
 * and lets the player drag abilities to reorder them. Awake builds the parameter and ability
 * widgets from templates at their places and hides the tooltip. Start records the ability places'
 * local positions, then fills the panel. UpdatePanel rebuilds labels and rows only when the
 * current ship differs from the cached shipId, then refreshes the rows and the ability slots.
 * During a drag, ApproximAbilitiesPlaceNum maps a position to a slot, and OnMoveAbility moves the
 * displaced widget and reports the swap through OnReplaceAbility.
 */
using System;
using System.Linq;
using LevelUp = UnityClient.GUI_Scripts.UpgradeShip.LevelLabelController;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;
using Unity.Localization;

namespace UnityClient.GUI_Scripts
{
    public class ShipDescriptionPanel : MonoBehaviour
    {
        /// <summary>
        /// Cap on filled ability slots; both UpdateAbilities and ApproximAbilitiesPlaceNum take the
        /// minimum of this and the ship's ability count.
        /// </summary>
        public const int abilitiesForGame = 5;

        [SerializeField]
        private TMPro.TextMeshPro _shipNameLabel;
        [SerializeField]
        private TMPro.TextMeshPro _shipTypeLabel;
        [SerializeField]
        private LevelUp levelController;

        [SerializeField]
        private ShipDescriptionParameter _shipParameterTemplate;
        [SerializeField]
        private Transform _parametersRoot;
        [SerializeField]
        private Transform[] _parameterPlaces;

        [SerializeField]
        private GarageAbilityForGame _abilityTemplate;
        [SerializeField]
        private Transform[] _abilityPlaces;
        [SerializeField]
        private Transform _abilitiesRoot;
        [SerializeField]
        private TooltipController abilitiesTooltip;

        /// <summary>
        /// Indexed by a widget's placeNum in EnableAbilityTooltip, so it needs an entry for every
        /// slot index that can hold an ability.
        /// </summary>
        [SerializeField]
        private Vector2[] tooltipOffsetByPlace;

        [SerializeField]
        private ActionButton upgradeButton;
        [SerializeField]
        private BoxCollider blockGarageCollider;

        /// <summary>
        /// Ship whose data the panel shows; UpdatePanel compares it with the current ship to decide
        /// whether a full ResetPanel is needed.
        /// </summary>
        private ShipId shipId;

        private ShipDescriptionParameter[] _shipParams;
        /// <summary>
        /// Kept in slot order, so _abilities[n] is the widget at place n; OnReplaceAbility re-sorts
        /// it after each move to restore that.
        /// </summary>
        private GarageAbilityForGame[] _abilities;
        /// <summary>
        /// Filled in Start; until then the placement methods log an error and return 0 or
        /// Vector3.zero.
        /// </summary>
        private Vector3[] abilitiesPositions;

        private readonly float _staticAbilityReplaceDuration = 0.1f;
        public readonly float activeAbilityReplaceDuration = 0.2f;

        private void Awake()
        {
            // Logged on every load; setup still continues below.
            Debug.LogErrorFormat("obsolete script ShipDescriptionPanel is using");

            // The button is optional; the click reads the current ship id at click time, not at
            // Awake.
            if (upgradeButton)
            {
                upgradeButton.SetButton(() =>
                {
                    Share.GarageScene.OpenUpgradeShipPanel(Share.Client.User.CurrentShipId, GarageSceneManager.OpeningSource.UpgradeButton);
                });
                upgradeButton.SetLabelText(LangUtils.Lang("Entries.UpgradeButtonText"));
            }

            // Widgets are created here so that Start can read place positions and fill them.
            _shipParams = GUIUtils.InitObjs(_shipParameterTemplate, _parametersRoot, _parameterPlaces);
            _abilities = GUIUtils.InitObjs(_abilityTemplate, _abilitiesRoot, _abilityPlaces);
            DisableAbilityTooltip();
        }

        private void Start()
        {
            // Read before ResetPanel and UpdatePanel so drag placement works as soon as the panel
            // is shown.
            abilitiesPositions = GetAbilitiesPositions();
            ResetPanel();
            UpdatePanel();
        }

        private Vector3[] GetAbilitiesPositions()
        {
            return _abilityPlaces.Select(place => place.localPosition).ToArray();
        }

        /// <summary>
        /// Linear search by ability; if none matches it logs and returns 0, so a caller then treats
        /// slot 0 as the ability's place.
        /// </summary>
        private int GetAbilityPlaceNum(AbilityId abilityId)
        {
            for (int abilityNum = 0; abilityNum < _abilities.Length; abilityNum++)
            {
                if (_abilities[abilityNum].currentAbility == abilityId)
                {
                    return abilityNum;
                }
            }

            Debug.LogError("not found ability while finding ability place num " + abilityId);
            return 0;
        }

        private void ResetPanel()
        {
            // Rows are filled in a fixed order: one per settable weapon type, then Armor, Energy
            // and Speed, then the rest cleared with null. With two weapon types, rows 0–1 are
            // weapons, 2–4 are Armor, Energy and Speed, and row 5 onward is empty. This needs at
            // least weapon count plus three rows.
            _shipNameLabel.text = ArenaUtils.DefaultName(Share.Client.User.CurrentShip.Template);
            _shipTypeLabel.text = ArenaUtils.GetShipTypeText(Share.Client.User.CurrentShipId);
            var weapons = Share.Client.User.CurrentShip.Template.SettableWeapons;

            int i = 0;
            foreach (var weapon in weapons.GetSettableWeaponTypes())
            {
                _shipParams[i++].SetEntry(weapon.AsShipParameter());
            }
            _shipParams[i++].SetEntry(ShipParameterType.Armor);
            _shipParams[i++].SetEntry(ShipParameterType.Energy);
            _shipParams[i++].SetEntry(ShipParameterType.Speed);

            for (; i < _shipParams.Length; i++)
            {
                _shipParams[i].SetEntry(null);
            }

            // Recorded after the rows are filled, so UpdatePanel skips the reset until the ship
            // changes.
            shipId = Share.Client.User.CurrentShipId;
            // Child panels are refreshed so the new label texts are redrawn.
            var panels = GetComponentsInChildren<UIPanel>();
            for (int i1 = 0; i1 < panels.Length; i1++)
            {
                panels[i1].Refresh();
            }
        }

        private void UpdateAbilities()
        {
            Ship ship = Share.Client.User.CurrentShip;
            // The first min(5, n) abilities in MakeOrdered order fill slots 0 onward, each with
            // its hot key and slot index; every later widget is set empty.
            var playerAbilities = ship.Abilities.MakeOrdered();

            var count = Mathf.Min(abilitiesForGame, playerAbilities.Length);
            int abilNum = 0;
            for (; abilNum < count; abilNum++)
            {
                var abilId = playerAbilities[abilNum];
                _abilities[abilNum].SetAbility(abilId, (KeyCode)ship.Abilities.HotKey(abilId), abilNum);
            }

            //turn off another abilities
            for (; abilNum < _abilities.Length; abilNum++)
            {
                _abilities[abilNum].SetEmpty();
            }
        }

        private void OnReplaceAbility(AbilityId abil1, AbilityId abil2)
        {
            // Empty widgets get the key _abilities.Length so they sort after every filled place,
            // and filled ones sort by placeNum. The garage order change is requested only when two
            // different abilities were swapped.
            _abilities = _abilities.OrderBy(abil => abil.IsEmpty() ? _abilities.Length : abil.placeNum).ToArray();
            if (abil1 != abil2)
            {
                Share.Client.Garage.ChangeAbilitiesOrder(Share.Client.User.CurrentShipId, abil1, abil2);
            }
        }

        public void UpdatePanel()
        {
            if (Share.Client.User.CurrentShipId != shipId)
            {
                ResetPanel();
            }

            for (int i = 0; i < _shipParams.Length; i++)
            {
                _shipParams[i].UpdateEntry();
            }

            // The level widget is optional and gets zeros for both progress values.
            if (levelController) { levelController.SetLevelProgress(shipId, 0, 0); }

            // Abilities are reloaded on every update, not only after a ship change.
            UpdateAbilities();

            GetComponentInParent<UIPanel>().Refresh();
        }

        /// <summary>
        /// Each widget except the one whose hot key was reassigned is notified.
        /// </summary>
        public void OnReassingAbilityHotKey(AbilityId abilityId)
        {
            for (int abilityNum = 0; abilityNum < _abilities.Length; abilityNum++)
            {
                if (_abilities[abilityNum].currentAbility != abilityId)
                {
                    _abilities[abilityNum].OnAnotherAbilityReassign();
                }
            }
        }

        /// <summary>
        /// Clamps to the first or last active slot, otherwise returns the slot whose midpoint with
        /// the next slot is at or beyond x. With positions at x 0, 100 and 200, three active
        /// abilities and x = 140, the midpoint 50 is passed and the midpoint 150 is not, so the
        /// result is 1.
        /// </summary>
        public int ApproximAbilitiesPlaceNum(Vector3 localPos)
        {
            if (abilitiesPositions == null || abilitiesPositions.Length == 0)
            {
                Debug.LogError("abilities positions not inited");
                return 0;
            }

            Ship ship = Share.Client.User.CurrentShip;

            int activeAbilitiesCount = Mathf.Min(abilitiesForGame, ship.Abilities.Active.Count(), abilitiesPositions.Length);
            var x = localPos.x;

            if (abilitiesPositions[0].x >= x)
            {
                return 0;
            }

            if (abilitiesPositions[activeAbilitiesCount - 1].x <= x)
            {
                return activeAbilitiesCount - 1;
            }

            for (int placeNum = 0; placeNum < activeAbilitiesCount - 1; placeNum++)
            {
                var average = 0.5f * (abilitiesPositions[placeNum].x + abilitiesPositions[placeNum + 1].x);
                if (x <= average)
                {
                    return placeNum;
                }
            }

            return activeAbilitiesCount - 1;
        }

        public Vector3 GetPlacePosition(int placeNum)
        {
            if (abilitiesPositions == null || abilitiesPositions.Length == 0)
            {
                Debug.LogError("abilities positions not inited");
                return Vector3.zero;
            }
            return abilitiesPositions[placeNum];
        }

        public void OnMoveAbility(AbilityId abilityId, int newPlaceNum)
        {
            // Dropping on the ability's own slot or on an empty slot changes nothing.
            if (_abilities[newPlaceNum].currentAbility == abilityId || _abilities[newPlaceNum].IsEmpty())
            {
                return;
            }

            var currentAbility = _abilities[newPlaceNum].currentAbility;

            // Only the displaced widget is animated here: it goes to the slot the dragged ability
            // currently occupies.
            int newHotKeyAbilityNum = GetAbilityPlaceNum(abilityId);
            var newPos = GetPlacePosition(newHotKeyAbilityNum);

            _abilities[newPlaceNum].MoveToPlace(newHotKeyAbilityNum, newPos, _staticAbilityReplaceDuration);

            // OnReplaceAbility then re-sorts the widgets by placeNum and sends the swap to the
            // garage.
            OnReplaceAbility(abilityId, currentAbility);
        }

        public void BlockGarage(bool value)
        {
            blockGarageCollider.enabled = value;
        }

        /// <summary>
        /// Abilities with id None get no tooltip. The tooltip is anchored on the widget's UIPanel,
        /// shifted by the offset for its slot. The bottom pointer is shifted by the negated x,
        /// counter to the tooltip's own shift.
        /// </summary>
        public void EnableAbilityTooltip(GarageAbilityForGame abilityController)
        {
            if (abilityController.currentAbility == AbilityId.None)
            {
                return;
            }

            var tooltipAnchor = abilityController.GetComponent<UIPanel>();

            if (tooltipAnchor)
            {
                GUIUtils.SetActive(true, abilitiesTooltip);

                var abilityInfo = AbilityConfig.Get(abilityController.currentAbility);
                var currentLevel = Share.Client.User.CurrentShip.Abilities.Level(abilityInfo.Id);
                var desc = ArenaUtils.TechDesc(abilityInfo, currentLevel, Share.Client.User.CurrentShipId, true);

                var placeOffsetX = tooltipOffsetByPlace[abilityController.placeNum];
                abilitiesTooltip.SetTooltip(tooltipAnchor, placeOffsetX, ArenaUtils.Name(abilityInfo), desc);
                abilitiesTooltip.SetBottomPointerXOffset(-placeOffsetX.x);
            }
            else
            {
                Debug.LogError("something is not initialized for enabling ability tooltip in garage, tooltipAnchor: " + (tooltipAnchor == null));
            }
        }

        public void DisableAbilityTooltip()
        {
            GUIUtils.SetActive(false, abilitiesTooltip);
        }
    }
}

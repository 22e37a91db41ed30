/*
 * Lays out a ship's ability upgrades as a horizontal tree of icons, one sector per ship level, and
 * marks each icon with the player's ownership state. UpdateAbilities drives it: BuildTree groups
 * the template's ability levels by the ship level that unlocks them and places icons, BuildLevels
 * lays out the level strip, and SetAbilitiesStates colours the placed icons. Icons and level
 * components are pooled and reused between ships. The ship, its id and its template are read from
 * the garage ship panel on every access.
 */
using System.Linq;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityClient.Utility;
using TorriRex.Model.Boat;
using TorriRex.Model.Types;
using static Common.Nexus.Utils;
using System.Collections.Generic;
using System;
using Unity.Localization;
using UnityEngine;

namespace UnityClient.GUI_Scripts.UpgradeShip
{
	public class AbilitiesTreePanel : MonoBehaviour {
		#region variables

		[SerializeField] private GameObject abilityIconPrefab;
		[SerializeField] private GameObject roundPrefab;
		[SerializeField] private GameObject connectLinePrefab;
		[SerializeField] private ShipLevelComponent _shipLevelPrefab;
		[SerializeField] private GameObject treeParentObj;
		[SerializeField] private UIDragScrollView _draggablePanel;
		[SerializeField] private Transform _levelsRoot;

		[Header("_____________")]
		[SerializeField] private ShipId _tempShipId;
		[SerializeField, InspectorButton("GenerateTree")] private bool _generateTree;

		private UIPanel _panel;

		private readonly List<ShipLevelComponent> _lvlComponents = new List<ShipLevelComponent>();
		/// <summary>
		/// Icon pool; only the first _iconsUsed entries belong to the tree now shown, and the rest
		/// are hidden.
		/// </summary>
		private readonly List<AbilityTreeElement> _existingElements = new List<AbilityTreeElement>();

		/// <summary>
		/// Id of the tree now laid out; None means nothing is built.
		/// </summary>
		private ShipId _shipIdOfBuildedTree = ShipId.None;

		private int _columnsNum;
		private int _iconsUsed;

		#endregion

		#region parameters

		private const float DistanceForColumn = 200;
		private const float DistanceForSemiColumn = 45;
		private const float LevelOffset = -15;
		private const float DefaultAbilitiesXPos = -423;
		private const float DistanceForRow = 90;

		private static ShipId ShipId { get { return Share.GarageScene.Gui.ShipPanel.ShipId; } }

		internal static Ship Ship { get { return Share.GarageScene.Gui.ShipPanel.Ship; } }

		private static ShipTemplate ShipTemplate { get { return Share.GarageScene.Gui.ShipPanel.ShipTemplate; } }

		#endregion

		#region MonoBehaviour

		private void Awake() {
			_panel = GetComponent<UIPanel>();
		}

		private void Update() {
			_panel.Refresh();
		}

		#endregion

		#region pathfinding

		/// <summary>
		/// Every three columns form one round 200 units apart, and the remainder picks a
		/// semi-column at -45, 0 or +45, shifted by half of _columnsNum rounds; e.g. column 4 is
		/// round 1 with remainder 1, giving 200 when _columnsNum is 0.
		/// </summary>
		private float ColumnXPosition(int columnNum) {
			int _roundNum = columnNum / 3;
			int _roundOffsetNum = columnNum % 3 - 1;
			return (_roundNum - _columnsNum / 2) * DistanceForColumn + _roundOffsetNum * DistanceForSemiColumn;
		}

		#endregion

		#region create and set

		private GameObject CreateIconObj(Vector3 pos, Quaternion rot) {
			var prefab = abilityIconPrefab;
			var iconObj = (GameObject) Instantiate(prefab);
			iconObj.transform.parent = treeParentObj.transform;
			iconObj.SetActive(true);
			iconObj.transform.localPosition = pos;
			iconObj.transform.localRotation = rot;
			iconObj.transform.localScale = prefab.transform.localScale;
			return iconObj;
		}

		/// <summary>
		/// Reuses the next free pooled icon or instantiates one into the pool; _iconsUsed grows
		/// either way, so icons fill the pool in placement order.
		/// </summary>
		private AbilityTreeElement CreateAbilityIcon(Vector3 position) {
			AbilityTreeElement iconController;
			if (_iconsUsed < _existingElements.Count) {
				iconController = _existingElements[_iconsUsed];
				iconController.transform.localPosition = position;
				GUIUtils.SetActive(true, iconController);
			}
			else {
				iconController = CreateIconObj(position, Quaternion.identity).GetComponent<AbilityTreeElement>();
				_existingElements.Add(iconController);
			}
			_iconsUsed++;
			return iconController;
		}

		#endregion

		#region build tree

		/// <summary>
		/// Shows one component per ship level 1..maxLvl and hides any surplus left from a ship with
		/// more levels.
		/// </summary>
		private void BuildLevels(int maxLvl) {
			for (int i = 1; i <= maxLvl; ++i) {
				if (_lvlComponents.Count >= i) {
					var c = _lvlComponents[i - 1];
					GUIUtils.SetActive(true, c);
					c.SetComponent(i);
				}
				else {
					var c = ArenaUtils.InitAsChild(_shipLevelPrefab, _levelsRoot);
					// Only new components are positioned and sized; reused ones keep their
					// creation place. Level 3 uses column 7, x 400 with _columnsNum 0, then 385
					// after LevelOffset.
					c.transform.localPosition = new Vector3(ColumnXPosition((i - 1) * 3 + 1) + LevelOffset, 0, 0);
					c.SetComponent(i, 200);
					_lvlComponents.Add(c);
				}
			}
			for (int i = maxLvl; i < _lvlComponents.Count; ++i) {
				GUIUtils.SetActive(false, _lvlComponents[i]);
			}
		}

		/// <summary>
		/// Keys run 0..MaxLvl; each ability level lands in the bucket of the ship level where it
		/// first becomes available.
		/// </summary>
		private static Dictionary<int, List<Pair<AbilityId, int>>> AbilsByLvls(ShipTemplate template) {
			var abilByLvl = new Dictionary<int, List<Pair<AbilityId, int>>>();
			int lvlsNum = template.MaxLvl();
			for (int i = 0; i <= lvlsNum; ++i) {
				abilByLvl.Add(i, new List<Pair<AbilityId, int>>());
			}
			foreach (var ability in template.Abilities.abilities) {
				int prevLvl = 0;
				for (int i = 0; i <= lvlsNum; ++i) {
					// prevLvl keeps the highest level already listed, so each level appears once;
					// an ability at level 2 from ship level 0 and level 3 from ship level 3 puts
					// levels 1 and 2 in bucket 0 and level 3 in bucket 3.
					for (int lvl = template.Abilities.GetAvailableLevelForShipLevel(ability.Id, i); lvl > prevLvl; ++prevLvl) {
						abilByLvl[i].Add(new Pair<AbilityId, int>(ability.Id, prevLvl + 1));
					}
				}
			}
			return abilByLvl;
		}

		private void AddAbilityIcon(ShipTemplate template, float xPos, float yPos, Pair<AbilityId, int> abil) {
			var b = CreateAbilityIcon(new Vector3(xPos, yPos, 0));
			b.Set(this, template, abil.first, abil.second);
		}

		/// <summary>
		/// One to three icons stack in one column around row -3: one at -3, two at 42 and -48,
		/// three at 87, -3 and -93; more only logs errorMsg.
		/// </summary>
		private void BuildSubSector(ShipTemplate template, float xPos, IList<Pair<AbilityId, int>> abils, string errorMsg) {
			const int rowOffset = -3;
			float aboveRow = rowOffset + DistanceForRow;
			float rowBias = rowOffset + DistanceForSemiColumn;
			float underRowBias = rowOffset - DistanceForSemiColumn;
			float underRow = rowOffset - DistanceForRow;
			switch (abils.Count) {
				case 0: break;
				case 1: {
						AddAbilityIcon(template, xPos, rowOffset, abils[0]);
						break;
					}
				case 2: {
						AddAbilityIcon(template, xPos, rowBias, abils[0]);
						AddAbilityIcon(template, xPos, underRowBias, abils[1]);
						break;
					}
				case 3: {
						AddAbilityIcon(template, xPos, aboveRow, abils[0]);
						AddAbilityIcon(template, xPos, rowOffset, abils[1]);
						AddAbilityIcon(template, xPos, underRow, abils[2]);
						break;
					}
				default: {
						MonoBehaviourUtils.LogError(this, errorMsg);
						break;
					}
			}
		}

		/// <summary>
		/// Ship levels 0 and 1 share sector 0: if one group is empty the other gets the whole
		/// sector, otherwise level 0 goes in a column at -45 and level 1 at +45, three icons at
		/// most each.
		/// </summary>
		private void BuildFirstSector(ShipTemplate template, IList<Pair<AbilityId, int>> defaultAbils, IList<Pair<AbilityId, int>> firstLvlAbils) {
			if (defaultAbils == null && firstLvlAbils == null) return;
			if (defaultAbils == null || defaultAbils.Count == 0) {
				BuildSector(template, firstLvlAbils, 0);
				return;
			}
			if (firstLvlAbils == null || firstLvlAbils.Count == 0) {
				BuildSector(template, defaultAbils, 0);
				return;
			}
			BuildSubSector(template, -DistanceForSemiColumn, defaultAbils,
				string.Format("unexpected number of default abils: {0}, ship {1}", 
					defaultAbils.Count, template.Id));
			BuildSubSector(template, DistanceForSemiColumn, firstLvlAbils,
				string.Format("unexpected number of first lvl abils: {0}, ship {1}", 
					firstLvlAbils.Count, template.Id));
		}

		/// <summary>
		/// Sector n is centred at n * 200; up to three abilities form one column, four to six split
		/// into columns at ±45, and seven or more only log errorMsg.
		/// </summary>
		private void BuildSector(ShipTemplate template, IList<Pair<AbilityId, int>> abils, int sectorNum) {
			if (abils == null) return;
			string errorMsg = string.Format("unexpected number of abils: {0}, ship {1}, sector {2}", abils.Count, template.Id, sectorNum);
			float sectorXPos = sectorNum * DistanceForColumn;
			if (abils.Count <= 3) {
				BuildSubSector(template, sectorXPos, abils, errorMsg);
				return;
			}
			float leftColumn = sectorXPos - DistanceForSemiColumn;
			float rightColumn = sectorXPos + DistanceForSemiColumn;
			const int rowOffset = -3;
			float aboveRow = rowOffset + DistanceForRow;
			float rowBias = rowOffset + DistanceForSemiColumn;
			float underRowBias = rowOffset - DistanceForSemiColumn;
			float underRow = rowOffset - DistanceForRow;

			switch (abils.Count) {
				// Four make a 2x2 grid on rows 42 and -48; five put one centred at 87 over pairs
				// on -3 and -93; six form three pairs on 87, -3 and -93.
				case 4: {
						AddAbilityIcon(template, leftColumn, rowBias, abils[0]);
						AddAbilityIcon(template, rightColumn, rowBias, abils[1]);
						AddAbilityIcon(template, leftColumn, underRowBias, abils[2]);
						AddAbilityIcon(template, rightColumn, underRowBias, abils[3]);
						break;
					}
				case 5: {
						AddAbilityIcon(template, sectorXPos, aboveRow, abils[0]);
						AddAbilityIcon(template, leftColumn, rowOffset, abils[1]);
						AddAbilityIcon(template, rightColumn, rowOffset, abils[2]);
						AddAbilityIcon(template, leftColumn, underRow, abils[3]);
						AddAbilityIcon(template, rightColumn, underRow, abils[4]);
						break;
					}
				case 6: {
						AddAbilityIcon(template, leftColumn, aboveRow, abils[0]);
						AddAbilityIcon(template, rightColumn, aboveRow, abils[1]);
						AddAbilityIcon(template, leftColumn, rowOffset, abils[2]);
						AddAbilityIcon(template, rightColumn, rowOffset, abils[3]);
						AddAbilityIcon(template, leftColumn, underRow, abils[4]);
						AddAbilityIcon(template, rightColumn, underRow, abils[5]);
						break;
					}
				default: {
						MonoBehaviourUtils.LogError(this, errorMsg);
						break;
					}
			}
		}

		private void BuildTree(ShipId shipId) {
			// Same ship: the layout stays and the caller only refreshes states.
			if (_shipIdOfBuildedTree == shipId) {
				return;
			}
			// Hiding every pooled icon and resetting _iconsUsed lets the new layout reuse the pool
			// from its first entry.
			foreach (var icon in _existingElements) {
				GUIUtils.SetActive(false, icon);
			}
			_iconsUsed = 0;
			if (shipId == ShipId.None) {
				_shipIdOfBuildedTree = ShipId.None;
				return;
			}
			var template = ShipConfig.Get(shipId);
			var abilsByLvls = AbilsByLvls(template);
			// Ship level i is drawn in sector i-1, so level 3 lands at x 400.
			BuildFirstSector(template, abilsByLvls[0], abilsByLvls[1]);
			for (int i = 2; i <= template.MaxLvl(); ++i) {
				if (!abilsByLvls.ContainsKey(i)) continue;
				BuildSector(template, abilsByLvls[i], i - 1);
			}
			// Scroll width is one 200-unit sector per ship level times the tree's x scale; MaxLvl
			// 4 at scale 1 gives 800.
			ResetDraggablePanel((int) (template.MaxLvl() * DistanceForColumn * treeParentObj.transform.localScale.x));
			_shipIdOfBuildedTree = shipId;
		}

		private void ResetDraggablePanel(int width) {
			var abilitiesColider = _draggablePanel.GetComponent<BoxCollider>();
			abilitiesColider.size = new Vector3(width, abilitiesColider.size.y, 0);
			_draggablePanel.transform.localPosition = new Vector3((width - DistanceForColumn) / 2.0f,
				_draggablePanel.transform.localPosition.y, 0);
			// For width 800 the collider sits at x 300 and the panel springs to -300; from 1000 up
			// it springs to -423.
			var springPosition = width < 1000 ? new Vector3((DistanceForColumn - width) / 2.0f, transform.localPosition.y, 0) : new Vector3(DefaultAbilitiesXPos, transform.localPosition.y, 0);
			SpringPanel.Begin(gameObject, springPosition, 13);
		}
		#endregion

		#region set ability states

		/// <summary>
		/// Visits the first _iconsUsed icons: no ship gives NotOwnedShip, owned level at or above
		/// the icon's gives Bought, two or more short gives BoughtUnavailable, and one short is
		/// Available only if CheckUpgrade returns Ok; owned 1 with icon 3 is BoughtUnavailable.
		/// </summary>
		private void SetAbilitiesStates(Ship ship) {
			for (int i = 0; i < _iconsUsed; ++i) {
				var icon = _existingElements[i];
				var abilId = icon.AbilityId;
				if (ship == null) {
					icon.SetState(AbilityTreeElement.AbilityState.NotOwnedShip);
				}
				else if (ship.Abilities.Level(abilId) >= icon.Lvl) {
					icon.SetState(AbilityTreeElement.AbilityState.Bought);
				}
				else if (icon.Lvl - ship.Abilities.Level(abilId) > 1) {
					icon.SetState(AbilityTreeElement.AbilityState.BoughtUnavailable);
				}
				else if (ship.Abilities.CheckUpgrade(abilId) == OperationResult.Ok) {
					icon.SetState(AbilityTreeElement.AbilityState.Available);
				}
				else {
					icon.SetState(AbilityTreeElement.AbilityState.Unavailable);
				}
			}
		}

		#endregion

		#region event handlers

		/// <summary>
		/// BuildTree must run before SetAbilitiesStates, which reads the icons it places; an
		/// exception is logged by type and stack and ends the update.
		/// </summary>
		public void UpdateAbilities() {
			try {
				BuildTree(ShipId);
				BuildLevels(ShipTemplate.MaxLvl());
				SetAbilitiesStates(Ship);
			}
			catch (Exception ex) {
				Debug.LogError("exception while update abilities in ship panel, exc Type: " + ex.GetType() + ", stack: " + ex.StackTrace);
			}
		}

		/// <summary>
		/// Searches the whole pool, hidden icons from an earlier tree included, returning the first
		/// match at any level, or null.
		/// </summary>
		public GameObject GetAbilityButtonObj(AbilityId abilityId) {
			foreach (var icon in _existingElements) {
				if (icon.AbilityId == abilityId) {
					return icon.gameObject;
				}
			}
			return null;
		}

		#endregion

		public void GenerateTree() {
			BuildTree(_tempShipId);
		}
	}
}

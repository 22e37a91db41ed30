/*
 * Shows the current ship's name, type, level, parameters and abilities, and lets the user drag
 * ability icons to reorder them. UpdatePanel rebuilds the labels and parameter rows only when the
 * current ship has changed; otherwise it just refreshes the entries. A drop goes through
 * OnReplaceAbility, which snaps the icon to the nearest slot, swaps it with the icon already there
 * and reports the new order to the garage. _shipAbils is kept in slot order, and tooltip offsets
 * and slot positions are looked up by that index.
 */
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.GUI_Scripts.UpgradeShip;
using UnityClient.Managers;
using System.Linq;
using UnityClient.Utility;
using UnityEngine;
using TMPro;

namespace UnityClient.GUI_Scripts.Garage
{
	internal class ShipSummaryPanel : MonoBehaviour
	{
		/// <summary>
		/// One entry per ability slot, in the same index order as _shipAbils and
		/// _abilTooltipOffsets.
		/// </summary>
		[SerializeField] private Vector3[] _abilPositions = 
		{
			new Vector3(-129, 0), new Vector3(-65, 0), new Vector3(-1, 0), new Vector3(63, 0), new Vector3(127, 0)
		};
		[SerializeField] private Vector3[] _abilTooltipOffsets =
		{
			new Vector3(0, 110), new Vector3(0, 110), new Vector3(0, 110), new Vector3(-50, 110), new Vector3(-113, 110)
		};
		[SerializeField] private Vector3[] _paramPositions = 
		{
			new Vector3(413, -20), new Vector3(413, -68), new Vector3(413, -116), new Vector3(413, -164), new Vector3(413, -212)
		};
		[SerializeField] private TextMeshPro _shipNameLabel;
		[SerializeField] private TextMeshPro _shipTypeLabel;
		[SerializeField] private LevelLabelController _levelLabel;
		[SerializeField] private ShipDescriptionParameter[] _shipParams;
		[SerializeField] private GarageAbilityIcon[] _shipAbils;
		[SerializeField] private UIButton _upgradeButton;
		[SerializeField] private UISprite _notificSubstrate;
		[SerializeField] private TextMeshPro _notificLabel;
		[SerializeField] private TooltipController _tooltip;
		[SerializeField] private BoxCollider _blocker;

		internal BoxCollider Blocker
		{
			get { return _blocker; }
		}

		internal UIWidget UpgradeButtonWidget
		{
			get { return _upgradeButton.GetComponent<UIWidget>(); }
		}

		private static Ship Ship
		{
			get { return Share.Client.User.CurrentShip; }
		}
		
		private ShipId _shipId;

		private void ResetParams()
		{
			int paramIndex = 0;
			foreach (var weaponType in Ship.Template.SettableWeapons.GetSettableWeaponTypes())
				_shipParams[paramIndex++].SetEntry(weaponType.AsShipParameter());
			_shipParams[paramIndex++].SetEntry(ShipParameterType.Armor);
			_shipParams[paramIndex++].SetEntry(ShipParameterType.Energy);
			_shipParams[paramIndex++].SetEntry(ShipParameterType.Speed);

			for (; paramIndex < _shipParams.Length; paramIndex++)
				_shipParams[paramIndex].SetEntry(null);
		}

		private void ResetAbilities()
		{
			int abilIndex = 0;
			// Owned abilities fill the leading icons in ability order, and the remaining icons are
			// set to None.
			foreach (var abilId in Ship.Abilities.MakeOrdered())
				_shipAbils[abilIndex++].Set(abilId);

			for (; abilIndex < _shipAbils.Length; abilIndex++)
				_shipAbils[abilIndex].Set(AbilityId.None);
		}

		private Vector3 ClosestAbilityPos(Vector3 localPos, out int posId)
		{
			// Walks slots left to right and stops at the first slot whose next slot is empty or
			// whose midpoint with the next slot lies right of x. E.g. x = -40 passes the slot 0
			// midpoint (-97) and stops at slot 1 (midpoint -33), returning (-65, 0). The empty
			// check stops a drop from landing past the last filled slot.
			for (posId = 0; posId < _abilPositions.Length - 1; posId++)
			{
				if (_shipAbils[posId + 1].AbilityId == AbilityId.None 
					|| localPos.x < (_abilPositions[posId].x + _abilPositions[posId + 1].x) / 2)
					return _abilPositions[posId];
			}
			return _abilPositions[_abilPositions.Length - 1];
		}

		private int AbilityOrder(AbilityId abilityId)
		{
			for (int order = 0; order < _shipAbils.Length; order++)
				if (_shipAbils[order].AbilityId == abilityId)
					return order;

			this.LogError("ability order for abil {0} was not found, abils: {1}", abilityId, string.Join(", ", _shipAbils.Select(icon => icon.AbilityId.ToString()).ToArray()));
			return -1;
		}

		internal void OnReplaceAbility(GarageAbilityIcon icon)
		{
			int closestIdx;
			// The dragged icon snaps to the chosen slot before any swap.
			Vector3 pos = ClosestAbilityPos(icon.transform.localPosition, out closestIdx);
			icon.Relocate(pos);

			if (_shipAbils[closestIdx] != icon)
			{
				int order = AbilityOrder(icon.AbilityId);
				if (order >= 0)
				{
					// The icon that held the slot moves to the dragged icon's old slot. The garage
					// is told about the swap, then the array entries are exchanged to match.
					_shipAbils[closestIdx].Relocate(_abilPositions[order]);
					Share.Client.Garage.ChangeAbilitiesOrder(Ship.Id, icon.AbilityId, _shipAbils[closestIdx].AbilityId);
					_shipAbils[order] = _shipAbils[closestIdx];
					_shipAbils[closestIdx] = icon;
				}
				else
					ResetAbilities();
			}
		}

		internal void UpdatePanel() 
		{
			// _shipId caches the last shown ship, so a full rebuild happens only after the current
			// ship changes.
			if (_shipId != Ship.Id)
			{
				_shipId = Ship.Id;

				_shipNameLabel.text = ArenaUtils.DefaultName(Ship.Template);
				if (_shipTypeLabel != null) 
					_shipTypeLabel.text = ArenaUtils.GetShipTypeText(_shipId);
				ResetParams();

				GUIUtils.SetOnClickAction(_upgradeButton, () => 
				{
					// The handler reads _shipId when clicked, so it always opens the ship shown at
					// that moment.
					Share.GarageScene.OpenUpgradeShipPanel(_shipId, GarageSceneManager.OpeningSource.UpgradeButton);
				});
			}
			else
			{
				foreach (var shipParam in _shipParams)
					shipParam.UpdateEntry();
			}

			_levelLabel.SetLevelProgress(_shipId, 0, 0);

			ResetAbilities();

			GarageUtils.SetUpgradeShipNotification(_shipId, ref _notificSubstrate, ref _notificLabel);
		}

		internal void SetActiveTooltip(bool state, GarageAbilityIcon icon)
		{
			if (state && icon.AbilityId != AbilityId.None)
			{
				GUIUtils.SetActive(true, _tooltip);

				var abil = AbilityConfig.Get(icon.AbilityId);
				int abilLevel = Ship.Abilities.Level(icon.AbilityId);

				// The offset is taken by the icon's slot index. The pointer is shifted by the
				// opposite x so it moves back toward the icon.
				Vector3 tooltipOffset = _abilTooltipOffsets[AbilityOrder(icon.AbilityId)];
				_tooltip.SetTooltip(icon.Panel, tooltipOffset, abil.Name(), abil.TechDesc(abilLevel, Ship.Id, true));
				_tooltip.SetBottomPointerXOffset(-tooltipOffset.x);
			}
			else
			{
				GUIUtils.SetActive(false, _tooltip);
			}
		}
	}
}

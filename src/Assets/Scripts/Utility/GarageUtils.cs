/*
 * Counts how many ship upgrades the current user can afford right now and shows that count as a
 * badge on a garage GUI element. CalcUpgrades checks each settable weapon parameter, then armor,
 * energy and speed, then each template ability, and adds one for every item whose cost exists and
 * fits the wallet. Abilities must also pass the ability upgrade check first.
 * SetUpgradeShipNotification hides the badge on non-mobile platforms, when the ship is missing, or
 * when the count is zero.
 */
using TorriRex.Model;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.Utility {
  public static class GarageUtils {
    private static void CalcUpgradeParam(Ship ship, ShipParameterType paramType, ref int upgrades) {
      var cost = ship.GetUpgradeCost(paramType);
      // A null cost adds nothing to the count, as does a cost the wallet cannot cover.
      if(cost != null && Share.Client.User.Wallet.CanPay(cost.Value))
        ++upgrades;
    }
    
    private static void CalcUpgradeAbility(Ship ship, AbilityId abilId, ref int abils) {
      if(ship.Abilities.CheckUpgrade(abilId) == OperationResult.Ok) {
        var cost = ship.Abilities.Cost(abilId);
        if(cost != null && Share.Client.User.Wallet.CanPay(cost.Value))
          ++abils;
      }
    }

    private static int CalcUpgrades(Ship ship) {
      var template = ship.Template;
      int upgrades = 0;
      
      foreach(var weaponType in template.SettableWeapons.GetSettableWeaponTypes())
        CalcUpgradeParam(ship, weaponType.AsShipParameter(), ref upgrades);
      
      CalcUpgradeParam(ship, ShipParameterType.Armor, ref upgrades);
      CalcUpgradeParam(ship, ShipParameterType.Energy, ref upgrades);
      CalcUpgradeParam(ship, ShipParameterType.Speed, ref upgrades);

      // Affordable abilities go into the same counter as parameters, so the badge shows one
      // combined number.
      foreach(var abilInfo in template.Abilities.abilities)
        CalcUpgradeAbility(ship, abilInfo.Id, ref upgrades);
      
      return upgrades;
    }
    
    public static void SetUpgradeShipNotification(ShipId shipId, ref UISprite substrate, ref TMPro.TextMeshPro label) {
      var ship = Share.Client.User.Ships[shipId];
      if(!DevelopManager.IsMobile || ship == null) {
        GUIUtils.SetActive(false, substrate, label);
        return;
      }

      int upgrades = CalcUpgrades(ship);
      
      if (upgrades > 0) {
        GUIUtils.SetActive(true, substrate, label);
        // The label may be null, so only the activation call touches it in that case.
        if(label != null)
          label.text = upgrades.ToString();
      }
      else {
        GUIUtils.SetActive(false, substrate, label);
      }
    }
  }
}

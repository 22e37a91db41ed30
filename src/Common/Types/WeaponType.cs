/*
 * The weapon kinds a ship can switch to with ChangeWeaponType, including Ability.
 */
namespace TorriRex.Model.Types
{
   public enum WeaponType {
      Cannon,
      Laser,
      Grenade,
      Rocket,
      Ability
   }
}

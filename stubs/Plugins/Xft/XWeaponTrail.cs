// Stand-in for Xft's XWeaponTrail (namespace XftWeapon): the weapon-trail effect component. It draws nothing here.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
    }
}

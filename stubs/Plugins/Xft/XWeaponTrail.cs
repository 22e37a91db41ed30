// Stand-in for Xft's XWeaponTrail (namespace XftWeapon): TutorialSceneManager imports the namespace and names
// nothing from it, so the weapon-trail component is here empty, so that the namespace exists.
using UnityEngine;

namespace XftWeapon
{
    public class XWeaponTrail : MonoBehaviour
    {
    }
}

/*
 * Builds the weapon icons for the player's current ship and tracks which weapon is active. Init,
 * called by WeaponAbilityPanelManager, instantiates one icon per settable weapon into the places
 * slots, filling the parallel Weapons and WeaponIcons arrays by place index, then activates the
 * starting weapon. Each switch repaints the affected icons and is reported to the garage and, when
 * present, to the battle actions.
 */
using TorriRex;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using System;
using System.Linq;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    class WeaponPanelManager : MonoBehaviour
    {
        [SerializeField]
        public GameObject iconTemplate;

        [SerializeField]
        public GameObject[] places;

        [SerializeField]
        public KeyCode[] hotKeys;

        /// <summary>
        /// Both arrays are sized to places; slots with no weapon keep the enum default and a null
        /// icon.
        /// </summary>
        public WeaponType[] Weapons { get; private set; }
        public WeaponIcon[] WeaponIcons { get; private set; }

        public WeaponAbilityPanelManager Parent { get; private set; }

        private SettableWeapons GetCurrentSettableWeapons()
        {
            return Share.Client.User.CurrentShip.Template.SettableWeapons;
        }

        private WeaponType activeWeapon;

        private UIPanel panel;

        /// <summary>
        /// True when the ship can set at most one weapon; no icons are created then.
        /// </summary>
        public bool IsOneWeapon { get; private set; }

        private bool CheckTemplates()
        {
            return iconTemplate != null;
        }

        private void CreateWeaponTemplate(WeaponType wt, GameObject template, int placeId)
        {
            WeaponIcon icon = CreateTemplate(template, placeId);

            // A failed icon leaves its slot empty in both arrays.
            if (icon != null)
            {
                icon.weaponType = wt;
                Weapons[placeId] = wt;
                WeaponIcons[placeId] = icon;
            }
        }

        private WeaponIcon CreateTemplate(GameObject template, int placeId)
        {
            GameObject place = places[placeId];

            GameObject obj = Instantiate(template, Vector3.zero, Quaternion.identity) as GameObject;
            // Instantiated at the origin, then parented and given an identity local transform so
            // it sits exactly on its place.
            obj.transform.parent = place.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;
            obj.transform.localScale = Vector3.one;

            WeaponIcon icon = obj.GetComponent<WeaponIcon>();
            if (icon == null)
            {
                Debug.LogError("not found weapon icon in template " + template.name);
                Destroy(obj);
                return null;
            }

            icon.SetParams(this, placeId);

            return icon;
        }

        int GetWeaponPlaceId(WeaponType wt)
        {
            for (int i = 0; i < Weapons.Length; i++)
            {
                // First match wins; -1 when the weapon has no place.
                if (Weapons[i] == wt)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// On the first run every icon is painted; later calls repaint only the old and the new
        /// icon, and repeat calls for the active weapon return early.
        /// </summary>
        void SetActiveWeapon(WeaponType wt, bool firstRun)
        {
            if (activeWeapon == wt && !firstRun) return;

            int weaponId = GetWeaponPlaceId(wt);
            if (weaponId == -1)
            {
                Debug.LogError("try to set active weapon Type that was doesn't set: " + wt);
                return;
            }

            if (firstRun)
            {
                for (int i = 0; i < Weapons.Length; i++)
                {
                    if (WeaponIcons[i] != null) WeaponIcons[i].SetIcon(weaponId == i);
                }
            }
            else
            {
                int oldActiveWeaponId = GetWeaponPlaceId(activeWeapon);
                
                if (oldActiveWeaponId != -1)
                    WeaponIcons[oldActiveWeaponId].SetIcon(false);
            
                WeaponIcons[weaponId].SetIcon(true);
            }

            // Refreshes the UI panel so the changed sprites are drawn.
            if (panel != null)
                panel.Refresh();

            activeWeapon = wt;
            Share.Client.Garage.ChangeWeaponType(wt);
            if (Share.BattleActions != null) Share.BattleActions.ChangeWeaponType(wt);
        }

        public void Init(WeaponAbilityPanelManager parent)
        {
            Parent = parent;

            if (!CheckTemplates())
                Debug.LogError("not all templates was set in weapon panel manager, name: " + name);

            panel = GetComponent<UIPanel>();
            if (panel == null)
                Debug.LogError("not found uipanel in weapon panel manager " + name);

            // Reversed Enum.GetValues order sets the place order: with settable values X < Y < Z,
            // Z goes to place 0, Y to 1 and X to 2.
            WeaponType[] weaponTypes = ((WeaponType[])Enum.GetValues(typeof(WeaponType))).Reverse().ToArray();

            Weapons = new WeaponType[places.Length];
            WeaponIcons = new WeaponIcon[places.Length];
            int weaponNumber = 0;

            SettableWeapons settableWeapons = GetCurrentSettableWeapons();
            IsOneWeapon = settableWeapons.Count <= 1;

            if (!IsOneWeapon)
            {
                foreach (var weaponType in weaponTypes)
                {
                    if (!settableWeapons.CanSetWeapon(weaponType)) continue;
                    CreateWeaponTemplate(weaponType, iconTemplate, weaponNumber++);
                }

                // Starts on the ship's saved weapon if it is settable, otherwise a random settable
                // one; firstRun forces the paint even if it equals the initial activeWeapon.
                SetActiveWeapon(settableWeapons.CanSetWeapon(Share.Client.User.CurrentShip.WeaponType) ? Share.Client.User.CurrentShip.WeaponType : settableWeapons.GetRandomWeaponCanSet(), true);
            }
        }

        public void SetActiveWeapon(WeaponType wt)
        {
            SetActiveWeapon(wt, false);
        }

        public WeaponIcon GetWeaponIcon(WeaponType wt)
        {
            int placeId = GetWeaponPlaceId(wt);
            // Null for weapons that have no place.
            return placeId == -1 ? null : WeaponIcons[placeId];
        }

        
    }



}

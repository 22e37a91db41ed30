/*
 * One row of the ship description: an icon, a "name: value" label and a progress bar for a single
 * parameter of the current ship. SetEntry binds or clears the parameter, and UpdateEntry redraws
 * the row from the current ship.
 */
using System;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using Unity.Localization;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class ShipDescriptionParameter : MonoBehaviour
    {
        [SerializeField]
        private UISprite _icon;

        [SerializeField]
        private TMPro.TextMeshPro _label;

        [SerializeField]
        private UISprite _progressBar;

        [SerializeField]
        private int _maxProgressXScale = 100;

        [SerializeField]
        private int _minProgressXScale;
        
        private ShipParameterType? _type;

        internal void UpdateEntry()
        {
            if (!_type.HasValue)
            {
                return;
            }

            string weaponValue = ((int)ArenaUtils.GetParameterValue(Share.Client.User.CurrentShip, _type.Value)).ToString();
            // Weapon parameters add the localized Dps caption in brackets. The value is truncated
            // to an int before formatting.
            string text = ShipParameterTypeUtils.IsWeapon(_type.Value) ? String.Format("{0}: {1} ({2})", Lang.Instance["ShipParametersCommon", _type.ToString()], weaponValue, LangUtils.Lang("ShipParametersCommon.Dps")) : String.Format("{0}: {1}", Lang.Instance["ShipParametersCommon", _type.ToString()], weaponValue);
            _label.text = text;
            float value = Share.Client.User.CurrentShip.ParameterProgress(_type.Value);
            // Bar width scales from min to max by the progress value. Mathf.Lerp clamps progress
            // to 0..1, so with min 0 and max 100 a progress of 0.37 gives a width of 37.
            _progressBar.width = (int)Mathf.Lerp(_minProgressXScale, _maxProgressXScale, value);
        }

        internal void SetEntry(ShipParameterType? parameterType)
        {
            _type = parameterType;
            if (parameterType.HasValue)
            {
                GUIUtils.SetActive(true, this);
                _icon.spriteName = UnityConfigs.SpriteNames.GetShipParameterSpriteName(parameterType.Value);

                // Skips the redraw outside play mode.
                if (Application.isPlaying)
                {
                    UpdateEntry();
                }
            }
            else
            {
                GUIUtils.SetActive(false, this);
            }
        }

    }

}

/*
 * Shows one weapon slot on mobile. Set binds the icon to a weapon type. Each frame, Update
 * switches the sprite between its active and inactive look as the ship's weapon changes, and draws
 * a cooldown fill over it. A click on an inactive icon asks the garage, and the battle when there
 * is one, to switch to that weapon.
 */
using UnityClient.Configs;
using UnityClient.PlayerScripts;
using TorriRex.Model.Types;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    internal class MobileWeaponIcon : MonoBehaviour
    {
        [SerializeField] private UISprite _sprite;
        [SerializeField] private UISprite _blackout;

        private WeaponType _weaponType;
        private bool _active;

        private static CurrentPlayerController Player
        {
            get { return CurrentPlayerController.Instance; }
        }

        private void Update()
        {
            if (Player == null)
            {
                GUIUtils.SetActive(false, _blackout);
                return;
            }

            // _active tracks whether the ship's weapon is this icon's weapon; the sprite name is
            // rebuilt only when that flips.
            if (_active != (Player.Model.Ship.WeaponType == _weaponType))
            {
                _active = !_active;
                _sprite.spriteName = UnityConfigs.SpriteNames.GetWeaponInGameIcon(_weaponType, _active);
            }

            // One timestamp serves both the cooldown lookup and its progress, so the two agree.
            var time = System.DateTime.UtcNow;
            var cd = Player.Model.WeaponCooldownState(_weaponType, time);

            // A null cooldown state means no cooldown; the blackout is switched only when its
            // active state has to change.
            if (cd != null)
            {
                if (!_blackout.gameObject.activeSelf)
                {
                    GUIUtils.SetActive(true, _blackout);
                }

                _blackout.fillAmount = cd.Value.Progress(time);
            }
            else
            {
                if (_blackout.gameObject.activeSelf)
                {
                    GUIUtils.SetActive(false, _blackout);
                }
            }
        }

        private void OnClick()
        {
            if (!_active)
            {
                Share.Client.Garage.ChangeWeaponType(_weaponType);

                if (Share.BattleActions != null)
                {
                    Share.BattleActions.ChangeWeaponType(_weaponType);
                }
            }
        }

        internal void Set(WeaponType weaponType)
        {
            GUIUtils.SetActive(true, this);
            _weaponType = weaponType;
            // Reset to inactive so that the next Update compares afresh and switches the sprite if
            // this weapon is already equipped.
            _active = false;
            _sprite.spriteName = UnityConfigs.SpriteNames.GetWeaponInGameIcon(weaponType, _active);
        }

        internal void SetAlpha(float value)
        {
            _sprite.color = GUIUtils.ChangeAlpha(_sprite.color, value);
        }
    }
}

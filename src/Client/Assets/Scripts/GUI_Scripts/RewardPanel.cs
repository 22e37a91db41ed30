/*
 * Shows a ship reward. Activate turns the panel on and fills the ship image, the level progress
 * and the standard and premium reward components. The button hides the panel, refreshes the garage
 * GUI when a garage scene exists and runs the confirm action.
 */
using System;
using TorriRex.Model.Config;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.Animation;
using UnityClient.GUI_Scripts.Garage;
using UnityClient.GUI_Scripts.UpgradeShip;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class RewardPanel : MonoBehaviour
    {
        [SerializeField]
        private UISprite _shipImage;
        [SerializeField]
        private LevelLabelController _level;
        [SerializeField]
        private AccountTypeReward _standardAccountReward;
        [SerializeField]
        private AccountTypeReward _premiumAccountReward;
        [SerializeField]
        private UISprite _borders;
        [SerializeField]
        private ShineAnimation _buttonShine;
        [SerializeField]
        private UIButton _button;

        private Action _confirmAction;

        [SerializeField]
        private float _shipImageSize = 1;

        public UISprite Borders { get { return _borders; } }
        internal ShineAnimation Shine { get { return _buttonShine; } }

        void Awake()
        {
            GUIUtils.SetOnClickAction(_button, ClickHandler);
        }

        void ClickHandler()
        {
            GUIUtils.SetActive(false, gameObject);
            if (Share.GarageScene)
            {
                Share.GarageScene.UpdateGUI();
            }
                
            if (_confirmAction != null)
                _confirmAction();
        }

        public void Activate(Reward reward)
        {
            GUIUtils.SetActive(true, gameObject);
            var shipId = reward.ShipId;


                _shipImage.spriteName = UnityConfigs.SpriteNames.GetShipSpriteName(shipId);
                GUIUtils.SetSpriteSize(ref _shipImage, _shipImageSize);

            _buttonShine.StopAnimation();
            // Progress is reset to zero first, then the earned experience is passed negated.
            // Premium users get -PremiumExp; others get -Exp, with PremiumExp as the second value.
            _level.SetLevelProgress(shipId, 0, 0);
            if (Share.Client.User.Premium)
            {
                _level.SetLevelProgress(shipId, -reward[RewardElementType.PremiumExp], 0);
            }
            else
            {
                _level.SetLevelProgress(shipId, -reward[RewardElementType.Exp], reward[RewardElementType.PremiumExp]);
            }

            _standardAccountReward.SetComponent(reward);
            _premiumAccountReward.SetComponent(reward);

            // Activate clears the confirm action, so SetButtonAction must be called after Activate
            // for the button to run it.
            _confirmAction = null;
        }

        public void SetButtonAction(Action action)
        {
            _confirmAction = action;
        }
    }
}

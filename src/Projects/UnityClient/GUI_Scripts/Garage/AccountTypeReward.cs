/*
 * Shows the reward figures for one account type, premium or standard, chosen by _isPremium.
 * IsActive is true when the user's premium status matches that type. SetComponent first restyles
 * the panel through Reset: gradient colors, label presets, and a blackout over the inactive type.
 * Then it either counts the exp, money and stars up from zero over _animDuration (active type) or
 * sets them at once (inactive type). Exp is shown as 0 when the reward's ship is already at its
 * maximum level.
 */
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using System.Collections;
using TMPro;
using UnityClient.Configs;
using UnityClient.GUI_Scripts;
using UnityEngine;

using Lable_Reward = UnityClient.Configs.UnityConfigs;
using Color_Label_Rewards=UnityClient.Configs.UnityConfigs;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class AccountTypeReward : MonoBehaviour
    {
        [SerializeField]
        bool _isPremium;

        [SerializeField]
        TextMeshPro _title;

        [SerializeField]
        TextMeshPro _expValue;

        [SerializeField]
        TextMeshPro _expLabel;

        [SerializeField]
        TextMeshPro _moneyValue;

        [SerializeField]
        TextMeshPro _starsValue;

        [SerializeField]
        UISprite _blackout;

        [SerializeField]
        float _animDuration = 2;

        /// <summary>
        /// Both the styling and the choice between animating and setting values depend on this, so
        /// two instances with opposite _isPremium values show one active panel and one dimmed
        /// panel.
        /// </summary>
        bool IsActive
        {
            get { return Share.Client.User.Premium == _isPremium; }
        }

        void Reset()
        {
            Color topColor;
            Color botColor;

            Color_Label_Rewards.Sprites.ColorSettings.ExpLabelColor(IsActive,
                out topColor,
                out botColor);

            // The top corners get one color and the bottom corners another, giving a vertical
            // gradient that differs between the active and inactive states.
            _expLabel.colorGradient = new VertexGradient
               {
                   topLeft = topColor,
                   topRight = topColor,
                   bottomLeft = botColor,
                   bottomRight = botColor
               };

           var labelTitle = _title.GetComponent<LabelConfiguratorNGUI>();
           labelTitle.SetPreset(Lable_Reward.LabelSettings.Presets.AccountTypePreset(IsActive));

           // One preset object is shared by all three value labels so they look alike.
           var labelValue = Lable_Reward.LabelSettings.Presets.RewardValuePreset(IsActive);

           _expValue.GetComponent<LabelConfiguratorNGUI>().SetPreset(labelValue);
           _moneyValue.GetComponent<LabelConfiguratorNGUI>().SetPreset(labelValue);
           _starsValue.GetComponent<LabelConfiguratorNGUI>().SetPreset(labelValue);

           // The blackout dims the panel of the account type the user does not have.
           GUIUtils.SetActive(!IsActive, _blackout);
        }

        void SetValues(int exp, int money, int stars)
        {
            _expValue.text = exp.ToString();
            _moneyValue.text = money.ToString();
            _starsValue.text = stars.ToString();
        }

        IEnumerator Animate(Reward reward)
        {
            SetValues(0, 0, 0);
            float startTime = Time.time;

            Ship ship = Share.Client.User.Ships[reward.ShipId];
            // A ship at max level cannot gain exp, so 0 is shown instead of the reward's exp.
            int exp = ship.GetLevel() == ship.MaxLevel() ? 0 : reward.Exp(_isPremium);
            int money = reward.Money(_isPremium);
            int stars = reward.Stars(_isPremium);

            // Values grow linearly with elapsed time. For example, with exp 200 and a 2-second
            // duration, 0.5 seconds in shows 50.
            while(Time.time < startTime + _animDuration)
            {
                yield return null;
                float progr = (Time.time - startTime) / _animDuration;
                SetValues((int)(exp * progr), (int)(money * progr), (int)(stars * progr));
            }

            // The last progress inside the loop is rarely exactly 1, so the exact totals are
            // written after it ends.
            SetValues(exp, money, stars);
        }

        public void SetComponent(Reward reward)
        {
            Reset();

            if(IsActive)
            {
                StartCoroutine(Animate(reward));
            }
            else
            {
                // Same figures as in Animate, but applied immediately because the inactive panel
                // is not animated.
                var ship = Share.Client.User.Ships[reward.ShipId];
                int exp = ship.GetLevel() == ship.MaxLevel() ? 0 : reward.Exp(_isPremium);

                SetValues(exp, reward.Money(_isPremium), reward.Stars(_isPremium));
            }
        }
    }
}

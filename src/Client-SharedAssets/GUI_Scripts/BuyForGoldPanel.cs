/*
 * Offers to cover a shortfall in money or stars by paying gold. Activate shows the panel, picks
 * the lack message, stores the cost and callbacks, and calls UpdatePanel, which asks the wallet
 * for the gold amount for that cost and shows either the buy button or the not-enough-gold button
 * and label. BuyForGold pays through the wallet, hides the panel and invokes the callbacks;
 * BuyGold opens the gold shop instead. Activate must run before the other public methods, since
 * they read the stored cost and actions.
 */
using System;
using TorriRex.Model.Types;
using TMPro;
using Unity.Localization;
using UnityClient;
using UnityClient.GUI_Scripts;
using UnityClient.Managers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
	public class BuyForGoldPanel : MonoBehaviour
	{
		[SerializeField]
		private TextMeshPro _lackLabel;
		[SerializeField]
		private TextMeshPro _moneyValueLabel;
		[SerializeField]
		private TextMeshPro _notEnoughGoldLabel;
		[SerializeField]
		private GameObject enoughMoneyButtonObj;
		[SerializeField]
		private GameObject notEnoughMoneyButtonObj;

		private Action<bool> _buyAction;
		private Action _closeAction;
		private Cost _costToPay;

		public void Activate(Cost price, Action<bool> buyAction, Action closeAction)
		{
			gameObject.SetActive(true);
			if (_lackLabel != null)
			{
				GUIUtils.SetActive(true, _lackLabel);
				// Money is checked before stars, so when both are short only the money message
				// shows.
				if (Share.Client.User.Wallet[Currency.Money] < price.Money)
				{
					_lackLabel.text = "Common.NotEnoughMoney".Lang();
				}
				else if (Share.Client.User.Wallet[Currency.Stars] < price.Stars)
				{
					_lackLabel.text = "Common.NotEnoughStars".Lang();
				}
				else
				{
					this.LogWarn("BuyForGoldPanel was activated with price without any lack, price {0}, wallet {1}", price, Share.Client.User.Wallet);
					GUIUtils.SetActive(false, _lackLabel);
				}
			}
			else
			{
				this.LogWarn(
					"lack label was not set for BuyForGoldPanel, Obj {0}, scene {1}",
					name,
					UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			}

			_buyAction = buyAction;
			_closeAction = closeAction;
			_costToPay = price;

			UpdatePanel();
		}

	    public void UpdatePanel()
	    {
	        var goldPriceToChange = Share.Client.User.Wallet.GoldToChangeForPrice(_costToPay);
	        bool enoughMoney = Share.Client.User.Wallet.CanPay(new Cost(Currency.Gold, goldPriceToChange));

	        GUIUtils.SetActive(enoughMoney, enoughMoneyButtonObj);
	        GUIUtils.SetActive(!enoughMoney, notEnoughMoneyButtonObj, _notEnoughGoldLabel.gameObject);

	        _moneyValueLabel.text = "Common.BuyFor2".Lang(goldPriceToChange);
	    }

		public void BuyForGold()
		{
			// On a failed payment the panel stays open and neither callback runs.
			if (!Share.Client.User.Wallet.CanPay(_costToPay, true))
			{
				Debug.LogError("Currency change was failed, abort buying");
				return;
			}

			gameObject.SetActive(false);

			_buyAction.Invoke(true);
			if (_closeAction != null)
				_closeAction();
		}

		public void BuyGold()
		{
			Share.GarageScene.OpenBuyGoldPanel(GarageSceneManager.OpeningSource.NotEnoughMoneyButton);
		}
	}
}

/*
 * Shows either a standard-account label or a premium label with the remaining premium time, and
 * wires the buy button to open the garage's premium purchase panel. While the user has premium, a
 * coroutine on the garage scene object refreshes the remaining time every updateDelay seconds.
 * When premium ends, it clears its handle and switches to the standard label.
 */
using System.Collections;
using Unity.Localization;
using UnityEngine;

using Lang  = Unity.Localization.Lang;
using TimeUtils = Unity.Localization.TimeUtils;

namespace UnityClient.GUI_Scripts.Garage
{
internal class PremiumAccountComponent : MonoBehaviour
{
	[SerializeField] private TMPro.TextMeshPro _standartAccountLabel;
	[SerializeField] private TMPro.TextMeshPro _premiumAccountLabel;
	
	[SerializeField] Vector4 _standartAnchorParams;
	[SerializeField] Vector4 _premiumAnchorParams;
	
	[SerializeField]
	private ActionButton buyButton;
	
	private Coroutine _updateRoutine;

	internal ActionButton BuyButton
	{
		get { return buyButton; }
	}

	private void Awake()
	{
		buyButton.SetButton(Share.GarageScene.buyPremiumPanel.Open);
	}

	private void SetStandartAccount()
	{
		GUIUtils.SetActive(true, _standartAccountLabel);
		GUIUtils.SetActive(false, _premiumAccountLabel);
	}

	private void SetPremiumAccount()
	{
		GUIUtils.SetActive(true, _premiumAccountLabel);
		GUIUtils.SetActive(false, _standartAccountLabel);
		_premiumAccountLabel.text = string.Format("{0}\n{1}", Lang.Instance["Entries.PremiumAccount"], TimeUtils.ToUiString(Share.Client.User.GetPremiumDuration(), string.Empty, false, true));
	}

	private IEnumerator UpdateRoutine(float delay)
	{
		while (Share.Client.User.Premium)
		{
			SetPremiumAccount();
			yield return new WaitForSeconds(delay);
		}
		_updateRoutine = null;
		SetStandartAccount();
	}

	[SerializeField] float updateDelay = 30;
	
	public void UpdateComponent()
	{
		// Starts the refresh coroutine only when no handle is stored, so repeated calls do not
		// stack loops.
		if (_updateRoutine == null)
		{
			_updateRoutine = Share.GarageScene.StartCoroutine(UpdateRoutine(updateDelay));
		}
	}
}
}

/*
 * Holds a SocialBuyLot reference on a GameObject for other scripts to read.
 */
using UnityClient.Social;
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
	public class BuyItemVK : MonoBehaviour
	{
		public SocialBuyLot Lot;
	}
}

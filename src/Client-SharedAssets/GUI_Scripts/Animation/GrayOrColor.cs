/*
 * Tints the attached UISprite white when colored is requested and black otherwise, fetching the
 * sprite on every call.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.Animation
{
	public class GrayOrColor : MonoBehaviour
	{
		private static readonly Color colored = Color.white;
		private static readonly Color nonColored = Color.black;

		public void SetColored(bool state)
		{
			var uiSprite = GetComponent<UISprite>();
			uiSprite.color = state ? colored : nonColored;
		}
	}
}

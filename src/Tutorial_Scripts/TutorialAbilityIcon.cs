using System;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI {

	/// This class is like AbilityIcon, but with texture instead of sprite.
	internal class TutorialAbilityIcon : AbilityIcon
	{
		[SerializeField]
		UITexture _texture;

		/// <summary>
		/// Same selection behaviour as AbilityIcon, but scales the texture's object rather than a
		/// sprite's, along with the contour.
		/// </summary>
		public override void ChangeSelectState(bool selectState)
		{
			selectionTime = selectState ? DateTime.UtcNow : DateTime.MinValue;
			SetScaleChanging(_texture.gameObject, selectState, defaultIconScale);
			SetScaleChanging(contourObj, selectState, startContourScale);
		}
	}
}

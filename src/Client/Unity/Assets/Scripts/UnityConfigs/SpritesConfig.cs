/*
 * Holds inspector-set colors for UI sprites and experience labels. SetColor maps a sprite type to
 * one of these colors and assigns it to the given sprite. The potential experience bar color
 * depends on the user's premium state at play time.
 */
using System;
using UnityClient.Managers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityClient.Configs
{
	internal class SpritesConfig: MonoBehaviour
	{
		public enum SpriteType
		{
			None,
			Blackout,
			ExpBar,
			PotentionExpBar,
			CurrentParameter,
			NextLvlParameter,
		}

		[Serializable]
		internal class SpriteSetting
		{
			[SerializeField] private Color _blackoutColor;
			[SerializeField] private Color _expBarColor;
			[SerializeField] private Color _potentialExpBarColor;
			[SerializeField] private Color _activePotentialExpBarColor;
			[SerializeField] private Color _currentParameterColor;
			[SerializeField] private Color _nextLvlParameterColor;
			[SerializeField] private Color _expLabelTopActive;
			[SerializeField] private Color _expLabelBottomActive;
			[SerializeField] private Color _expLabelTopInactive;
			[SerializeField] private Color _expLabelBottomInactive;

			private Color GetColor(SpriteType type)
			{
				switch (type)
				{
					case SpriteType.Blackout:
						return _blackoutColor;
					case SpriteType.ExpBar:
						return _expBarColor;
					case SpriteType.PotentionExpBar:
						// In the editor outside play mode, the premium color is returned without
						// reading Share.Client.
						if (DevelopManager.IsEditor && !Application.isPlaying)
							return _activePotentialExpBarColor;

						// At play time the current user's premium flag chooses between the two
						// colors.
						return Share.Client.User.Premium
							? _activePotentialExpBarColor
							: _potentialExpBarColor;
					case SpriteType.CurrentParameter:
						return _currentParameterColor;
					case SpriteType.NextLvlParameter:
						return _nextLvlParameterColor;
					// None and any type without a case fall back to white.
					case SpriteType.None:
					default:
						return Color.white;
				}
			}

			public void SetColor(ref UISprite sprite, SpriteType type)
			{
				sprite.color = GetColor(type);
			}

			/// <summary>
			/// Returns the active or the inactive pair of top and bottom label colors.
			/// </summary>
			public void ExpLabelColor(bool active, out Color topColor, out Color bottomColor)
			{
				if (active)
				{
					topColor = _expLabelTopActive;
					bottomColor = _expLabelBottomActive;
				}
				else
				{
					topColor = _expLabelTopInactive;
					bottomColor = _expLabelBottomInactive;
				}
			}
		}

		[SerializeField] private SpriteSetting _colorSettings;

		public SpriteSetting ColorSettings
		{
			get { return _colorSettings; }
		}

		public void SetColor(ref UISprite sprite, SpriteType type)
		{
			_colorSettings.SetColor(ref sprite, type);
		}
	}
}

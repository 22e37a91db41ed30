/*
 * Inspector-edited lookup tables that map keys such as ship, ability, currency, weapon or effect
 * ids to sprite names, with one serialized collection per key kind. Each collection builds a
 * dictionary from its entry array on its first lookup. An unknown key logs an error and returns
 * the collection's default name. The effect table also stores a color per entry. The public
 * getters forward to these tables, and the weapon getter chooses between an active and an inactive
 * table.
 */
using System;
using System.Collections.Generic;
using Common.Nexus;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Social;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityClient.Configs
{
	internal class SpriteNamesConfig: MonoBehaviour
	{
		/// <summary>
		/// One serialized row: a key and the sprite name for it, both read-only from code.
		/// </summary>
		[Serializable]
		private abstract class Entry<T>
		{
			[SerializeField] private T _type;
			[SerializeField] private string _spriteName;

			internal T Type
			{
				get { return _type; }
			}

			internal string SpriteName
			{
				get { return _spriteName; }
			}
		}

		[Serializable]
		private abstract class SpriteCollection<T1, T2> where T1: Entry<T2>
		{
			[SerializeField] protected T1[] _sprites;
			[SerializeField] protected string _defaultSpriteName;

			/// <summary>
			/// Stays null until the first lookup, then is built once; later changes to _sprites are
			/// not seen.
			/// </summary>
			protected Dictionary<T2, string> _data;

			protected virtual void Init()
			{
				_data = new Dictionary<T2, string>();
				for (var i = 0; i < _sprites.Length; ++i)
				{
					// A repeated key logs an error unless it equals default(T2), and the later row
					// always overwrites the earlier one.
					if (_data.ContainsKey(_sprites[i].Type))
						if (!Equals(_sprites[i].Type, default(T2)))
							Debug.LogError(string.Format("type {0} described few times", _sprites[i].Type));

					_data[_sprites[i].Type] = _sprites[i].SpriteName;
				}
			}

			public string GetName(T2 type)
			{
				// The table is built lazily on the first lookup.
				if (_data == null)
					Init();

				// A missing key falls back to _defaultSpriteName and logs the key.
				if (!_data.ContainsKey(type))
				{
					Debug.LogError(string.Format("not found entry for type {0}", type));
					return _defaultSpriteName;
				}

				return _data[type];
			}
		}

		[Serializable]
		private class ShipSpriteEntry: Entry<ShipId>
		{}

		[Serializable]
		private class ShipSprites: SpriteCollection<ShipSpriteEntry, ShipId>
		{}

		[Serializable]
		private class AbilitySpriteEntry: Entry<AbilityId>
		{}

		[Serializable]
		private class AbilitySprites: SpriteCollection<AbilitySpriteEntry, AbilityId>
		{}

		[Serializable]
		private class ShipParameterSpriteEntry : Entry<ShipParameterType>
		{}

		[Serializable]
		private class ShipParameterSprites : SpriteCollection<ShipParameterSpriteEntry, ShipParameterType>
		{}

		[Serializable]
		private class CurrencySpriteEntry : Entry<Currency>
		{}

		[Serializable]
		private class CurrencySprites : SpriteCollection<CurrencySpriteEntry, Currency>
		{}

        [Serializable]
        private class AchieveGroupSpriteEntry : Entry<AchieveGroup>
        { }

        [Serializable]
        private class AchieveGroupSprites : SpriteCollection<AchieveGroupSpriteEntry, AchieveGroup>
        { }

        [Serializable]
        private class WeaponSpriteEntry : Entry<WeaponType>
        { }

        [Serializable]
        private class WeaponTypeSprites : SpriteCollection<WeaponSpriteEntry, WeaponType>
        { }

		[Serializable]
		private class EffectSpriteEntry : Entry<EffectId>
		{
			[SerializeField] private Color _color = Color.white;

			public Color Color
			{
				get { return _color; }
			}
		}

		[Serializable]
		private class EffectSprites : SpriteCollection<EffectSpriteEntry, EffectId>
		{
			/// <summary>
			/// Fully transparent black, returned with the default name when an effect id is
			/// missing.
			/// </summary>
			[SerializeField] private Color _defaultColor = new Color(0, 0, 0, 0);

			/// <summary>
			/// Parallel to _data and filled in the same pass; unlike _data, it exists before Init
			/// runs.
			/// </summary>
			protected Dictionary<EffectId, Color> _colorData = new Dictionary<EffectId, Color>();

			/// <summary>
			/// Same as the base build, but it also records each row's color; for duplicates the
			/// last row wins for both name and color.
			/// </summary>
			protected override void Init()
			{
				_data = new Dictionary<EffectId, string>();
				for (var i = 0; i < _sprites.Length; ++i)
				{
					if (_data.ContainsKey(_sprites[i].Type))
						if (!Equals(_sprites[i].Type, default(EffectId)))
							Debug.LogError(string.Format("type {0} described few times", _sprites[i].Type));

					_data[_sprites[i].Type] = _sprites[i].SpriteName;
					_colorData[_sprites[i].Type] = _sprites[i].Color;
				}
			}

			/// <summary>
			/// Both out values are assigned on every path, including the fallback path.
			/// </summary>
			public void GetEffectIconParams(EffectId type, out string name, out Color color)
			{
			    if (_data == null)
					Init();

				if (!_data.ContainsKey(type))
				{
					Debug.LogError(string.Format("not found entry for type {0}", type));
					name = _defaultSpriteName;
					color = _defaultColor;
					return;
				}
				name = _data[type];
				color = _colorData[type];
			}
		}

		[Serializable]
		private class RealGoodSpriteEntry : Entry<SocialBuyLot>
		{}

		[Serializable]
		private class RealGoodSprites : SpriteCollection<RealGoodSpriteEntry, SocialBuyLot>
		{}

		[Serializable]
		private class PremiumOfferSpriteEntry : Entry<PremiumOffer>
		{}

		[Serializable]
		private class PremiumOfferSprites : SpriteCollection<PremiumOfferSpriteEntry, PremiumOffer>
		{}

		[SerializeField] private ShipSprites _shipSprites;
		[SerializeField] private AbilitySprites _abilSprites;
		[SerializeField] private ShipParameterSprites _shipParameterSprites;
		[SerializeField] private CurrencySprites _currencySprites;
		[SerializeField] private AchieveGroupSprites _achieveGroupIcons;
		[SerializeField] private WeaponTypeSprites _activeWeaponIcons;
		/// <summary>
		/// Weapons keep separate tables for the active and the inactive state, and
		/// GetWeaponInGameIcon picks one.
		/// </summary>
		[SerializeField] private WeaponTypeSprites _inactiveWeaponIcons;
		[SerializeField] private EffectSprites _effectIcons;
		[SerializeField] private RealGoodSprites _realGoodSprites;
		[SerializeField] private PremiumOfferSprites _premiumOfferSprites;

		/// <summary>
		/// Each getter below only forwards to its table, so a missing key yields that table's
		/// default plus an error log.
		/// </summary>
		public string GetShipSpriteName(ShipId shipId)
		{
			return _shipSprites.GetName(shipId);
		}

		public string GetAbilitySpriteName(AbilityId abilityId)
		{
			return _abilSprites.GetName(abilityId);
		}

		public string GetShipParameterSpriteName(ShipParameterType parameterType)
		{
			return _shipParameterSprites.GetName(parameterType);
		}

		public string GetCurrencySpriteName(Currency currency)
		{
			return _currencySprites.GetName(currency);
		}

		public string GetAchieveGroupIcon(AchieveGroup group)
		{
			return _achieveGroupIcons.GetName(group);
		}

        public string GetWeaponInGameIcon(WeaponType weaponType, bool isActive)
        {
		    return isActive ? _activeWeaponIcons.GetName(weaponType) : _inactiveWeaponIcons.GetName(weaponType);
        }

		public void GetEffectIconParams(EffectId effectId, out string name, out Color color)
		{
			_effectIcons.GetEffectIconParams(effectId, out name, out color);
		}

		public string GetRealGoodSpriteName(SocialBuyLot lot)
		{
			return _realGoodSprites.GetName(lot);
		}

		public string GetPremiumOfferSpriteName(PremiumOffer offer)
		{
			return _premiumOfferSprites.GetName(offer);
		}
	}
}

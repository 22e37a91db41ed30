/*
 * Maps each LabelPreset to a serialized set of TextMeshPro styling values and applies them to
 * labels. The MonoBehaviour keeps one SettingEntry per preset in a serialized collection. On the
 * first GetSettings call, Init walks every LabelPreset value, asks the collection for its entry
 * and caches the non-null results in a dictionary. A caller then passes a label to that entry's
 * SetLabel, which writes size, colour, spacing, font and an optional material onto it.
 * DefaultPresets stores no styling: it only chooses which preset to use for active or inactive
 * account-type and reward-value labels.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityClient.GUI_Scripts;
using UnityEngine;

namespace UnityClient.Configs
{
    internal class LabelSettingsConfig : MonoBehaviour
    {
        /// <summary>
        /// One style that can be edited in the inspector; _setting tags it with a preset, and the
        /// remaining fields are what SetLabel writes onto a label.
        /// </summary>
        [Serializable]
        public class SettingEntry
        {
            [SerializeField]
            LabelPreset _setting;
            [SerializeField]
            Material _material;
            /// <summary>
            /// Field initializers give a new entry a regular font at size 18, white, with character
            /// spacing 1; values saved in the inspector replace them.
            /// </summary>
            [SerializeField]
            FontType _fontType = FontType.Regular;
            [SerializeField]
            int _fontSize = 18;
            [SerializeField]
            Color _fontColor = Color.white;
            [SerializeField]
            float _charSpacing = 1f;

            /// <summary>
            /// Init keys its dictionary by the preset it asked GetEntry for, not by this value, so
            /// the two can differ if a slot is tagged with another preset in the inspector.
            /// </summary>
            public LabelPreset SettingType => _setting;

            /// <summary>
            /// Assigns size, colour, spacing, font and material before calling UpdateFontAsset, so
            /// that call runs on the final font and material. The font asset is looked up through
            /// UnityConfigs.LabelSettings, so it comes from the bold or regular font fields of the
            /// config that property returns.
            /// </summary>
            public void SetLabel(ref TextMeshPro label)
            {
                label.fontSize = _fontSize;
                label.color = _fontColor;
                label.characterSpacing = _charSpacing;
                label.font = UnityConfigs.LabelSettings.GetFont(_fontType);
                // An empty material slot leaves the label's current shared material in place.
                if (_material)
                    label.fontSharedMaterial = _material;
                label.UpdateFontAsset();
            }

            /// <summary>
            /// Copies every field, including the preset tag, so afterwards this entry reports the
            /// other entry's SettingType; another must not be null, or the first line throws
            /// NullReferenceException.
            /// </summary>
            public void Set(SettingEntry another)
            {
                _setting = another._setting;
                _fontType = another._fontType;
                _material = another._material;
                _fontSize = another._fontSize;
                _fontColor = another._fontColor;
                _charSpacing = another._charSpacing;
            }
        }

        /// <summary>
        /// Gives each preset a fixed, named slot so its style can be edited in the inspector by
        /// name; GetEntry translates a LabelPreset value into the matching slot.
        /// </summary>
        [Serializable]
        class SettingsCollection
        {
            public SettingEntry DefaultEntry;
            public SettingEntry Title;
            public SettingEntry Text;
            public SettingEntry SeparateText;
            public SettingEntry AttentionText;
            public SettingEntry Requirements;
            public SettingEntry AbilityHint;
            public SettingEntry ShipRepair;
            public SettingEntry Currency;
            public SettingEntry CurrencyHl;
            public SettingEntry ShipLvl;
            public SettingEntry ShipLvlSmall;
            public SettingEntry HintText;
            public SettingEntry AbilityHk;
            public SettingEntry AbilityEnergy;
            public SettingEntry AbilityLabelGreen;
            public SettingEntry AbilityLabelBlue;
            public SettingEntry OnOffEnable;
            public SettingEntry OnOffDisable;
            public SettingEntry PlayButton;
            public SettingEntry BrownButton;
            public SettingEntry GreenButton;
            public SettingEntry RedButton;
            public SettingEntry YellowButton;
            public SettingEntry NarrowGreenButton;
            public SettingEntry YellowLabel;
            public SettingEntry ChatText;
            public SettingEntry ChatSystem;
            public SettingEntry ChatAttention;
            public SettingEntry ChatCurrentPlayer;
            public SettingEntry ChatAnotherPlayer;
            public SettingEntry ChatInput;
            public SettingEntry PlusButton;
            public SettingEntry ProgressValue;
            public SettingEntry AchieveNotify1;
            public SettingEntry AchieveNotify2;
            public SettingEntry GarageAchieveNotify;
            public SettingEntry ShadowedAttentionText;
            public SettingEntry ShadowedCurrencyHl;
            public SettingEntry TitleHl;
            public SettingEntry RespawnCounter;
            public SettingEntry ShopBanner;
            public SettingEntry ShopEntryLabel;
            public SettingEntry ShopEntryValue;
            public SettingEntry ServiceText;
            public SettingEntry PremiumBanner;
            public SettingEntry ShopUnavailableLabel;
            public SettingEntry GreenUnavailableButtonLabel;
            public SettingEntry CurrencyUnavailableHl;
            public SettingEntry InGameNick;
            public SettingEntry NarrowBrownButton;
            public SettingEntry CurrencyMobile;
            public SettingEntry AccountTypeMobile;
            public SettingEntry BigGreenButton;
            public SettingEntry MobilePlusButton;
            public SettingEntry AttentionBig;
            public SettingEntry SeparateBig;
            public SettingEntry GreenButtonBig;
            public SettingEntry CurrencyHlBig;
            public SettingEntry ExpRewardBig;
            public SettingEntry Entry1;
            public SettingEntry Entry2;
            public SettingEntry Entry3;
            public SettingEntry Entry4;
            public SettingEntry Entry5;

            /// <summary>
            /// Most cases match a field of the same name, but None maps to DefaultEntry,
            /// GreenButtonUnavailable to GreenUnavailableButtonLabel and AccountType to
            /// AccountTypeMobile. Any preset without a case returns null, and Init then leaves it
            /// out of the cache.
            /// </summary>
            public SettingEntry GetEntry(LabelPreset preset)
            {
                switch (preset)
                {
                    case LabelPreset.None:
                        return DefaultEntry;
                    case LabelPreset.Title:
                        return Title;
                    case LabelPreset.Text:
                        return Text;
                    case LabelPreset.SeparateText:
                        return SeparateText;
                    case LabelPreset.AttentionText:
                        return AttentionText;
                    case LabelPreset.Requirements:
                        return Requirements;
                    case LabelPreset.AbilityHint:
                        return AbilityHint;
                    case LabelPreset.ShipRepair:
                        return ShipRepair;
                    case LabelPreset.Currency:
                        return Currency;
                    case LabelPreset.CurrencyHL:
                        return CurrencyHl;
                    case LabelPreset.ShipLvl:
                        return ShipLvl;
                    case LabelPreset.ShipLvlSmall:
                        return ShipLvlSmall;
                    case LabelPreset.HintText:
                        return HintText;
                    case LabelPreset.AbilityHK:
                        return AbilityHk;
                    case LabelPreset.AbilityEnergy:
                        return AbilityEnergy;
                    case LabelPreset.AbilityLabelGreen:
                        return AbilityLabelGreen;
                    case LabelPreset.AbilityLabelBlue:
                        return AbilityLabelBlue;
                    case LabelPreset.OnOffEnable:
                        return OnOffEnable;
                    case LabelPreset.OnOffDisable:
                        return OnOffDisable;
                    case LabelPreset.PlayButton:
                        return PlayButton;
                    case LabelPreset.BrownButton:
                        return BrownButton;
                    case LabelPreset.GreenButton:
                        return GreenButton;
                    case LabelPreset.RedButton:
                        return RedButton;
                    case LabelPreset.YellowButton:
                        return YellowButton;
                    case LabelPreset.NarrowGreenButton:
                        return NarrowGreenButton;
                    case LabelPreset.YellowLabel:
                        return YellowLabel;
                    case LabelPreset.ChatText:
                        return ChatText;
                    case LabelPreset.ChatSystem:
                        return ChatSystem;
                    case LabelPreset.ChatAttention:
                        return ChatAttention;
                    case LabelPreset.ChatCurrentPlayer:
                        return ChatCurrentPlayer;
                    case LabelPreset.ChatAnotherPlayer:
                        return ChatAnotherPlayer;
                    case LabelPreset.ChatInput:
                        return ChatInput;
                    case LabelPreset.PlusButton:
                        return PlusButton;
                    case LabelPreset.ProgressValue:
                        return ProgressValue;
                    case LabelPreset.AchieveNotify1:
                        return AchieveNotify1;
                    case LabelPreset.AchieveNotify2:
                        return AchieveNotify2;
                    case LabelPreset.ShadowedAttentionText:
                        return ShadowedAttentionText;
                    case LabelPreset.ShadowedCurrencyHL:
                        return ShadowedCurrencyHl;
                    case LabelPreset.TitleHL:
                        return TitleHl;
                    case LabelPreset.RespawnCounter:
                        return RespawnCounter;
                    case LabelPreset.ShopBanner:
                        return ShopBanner;
                    case LabelPreset.ShopEntryLabel:
                        return ShopEntryLabel;
                    case LabelPreset.ShopEntryValue:
                        return ShopEntryValue;
                    case LabelPreset.ServiceText:
                        return ServiceText;
                    case LabelPreset.GarageAchieveNotify:
                        return GarageAchieveNotify;
                    case LabelPreset.PremiumBanner:
                        return PremiumBanner;
                    case LabelPreset.ShopUnavailableLabel:
                        return ShopUnavailableLabel;
                    case LabelPreset.GreenButtonUnavailable:
                        return GreenUnavailableButtonLabel;
                    case LabelPreset.CurrencyUnavailableHL:
                        return CurrencyUnavailableHl;
                    case LabelPreset.InGameNick:
                        return InGameNick;
                    case LabelPreset.NarrowBrownButton:
                        return NarrowBrownButton;
                    case LabelPreset.BigGreenButton:
                        return BigGreenButton;
                    case LabelPreset.MobilePlusButton:
                        return MobilePlusButton;
                    case LabelPreset.AttentionBig:
                        return AttentionBig;
                    case LabelPreset.SeparateBig:
                        return SeparateBig;
                    case LabelPreset.GreenButtonBig:
                        return GreenButtonBig;
                    case LabelPreset.CurrencyHlBig:
                        return CurrencyHlBig;
                    case LabelPreset.ExpRewardBig:
                        return ExpRewardBig;
                    case LabelPreset.CurrencyMobile:
                        return CurrencyMobile;
                    case LabelPreset.AccountType:
                        return AccountTypeMobile;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Chooses a preset by state rather than holding styles; a caller can pass the returned
        /// preset to GetSettings to get the actual entry.
        /// </summary>
        [Serializable]
        internal class DefaultPresets
        {
            /// <summary>
            /// In each pair, the active and inactive presets default to a plain style and a
            /// shadowed style; either can be changed in the inspector.
            /// </summary>
            [SerializeField]
            LabelPreset _activeAccountTypePreset = LabelPreset.AttentionText;
            [SerializeField]
            LabelPreset _inactiveAccountTypePreset = LabelPreset.ShadowedAttentionText;
            [SerializeField]
            LabelPreset _activeRewardValuePreset = LabelPreset.CurrencyHL;
            [SerializeField]
            LabelPreset _inactiveRewardValuePreset = LabelPreset.ShadowedCurrencyHL;

            /// <summary>
            /// True selects the active preset and false the inactive one; with the default values,
            /// AccountTypePreset(false) gives ShadowedAttentionText.
            /// </summary>
            public LabelPreset AccountTypePreset(bool isActive)
            {
                return isActive ? _activeAccountTypePreset : _inactiveAccountTypePreset;
            }

            public LabelPreset RewardValuePreset(bool isActive)
            {
                return isActive ? _activeRewardValuePreset : _inactiveRewardValuePreset;
            }
        }

        /// <summary>
        /// Selects which of the two serialized font assets GetFont returns.
        /// </summary>
        enum FontType
        {
            Bold,
            Regular,
        }

        [SerializeField]
        SettingEntry[] _entries;
        /// <summary>
        /// Init reads this collection. The dictionary stores references to its SettingEntry objects
        /// rather than copies, so runtime changes to an entry's fields show in later GetSettings
        /// results.
        /// </summary>
        [SerializeField]
        SettingsCollection _settings;

        [SerializeField]
        TextMeshProFont _boldFont;
        [SerializeField]
        TextMeshProFont _regularFont;

        [SerializeField]
        DefaultPresets _presets;

        /// <summary>
        /// Lazily built cache from preset to entry. It stays null until the first GetSettings call
        /// and is built only once, so a later change to which object a _settings slot holds is not
        /// picked up.
        /// </summary>
        Dictionary<LabelPreset, SettingEntry> _data;

        internal DefaultPresets Presets => _presets;

        /// <summary>
        /// Walks every value from Enum.GetValues, so a new LabelPreset member is cached once
        /// GetEntry has a case for it. A preset whose slot is null is not added, and a null
        /// _settings throws NullReferenceException here.
        /// </summary>
        void Init()
        {
            _data = new Dictionary<LabelPreset, SettingEntry>();
            var presets = Enum.GetValues(typeof (LabelPreset));
            foreach (LabelPreset preset in presets)
            {
                var entry = _settings.GetEntry(preset);
                if (entry != null)
                    _data[preset] = entry;
            }
        }

        /// <summary>
        /// Private, but the nested SettingEntry can still call it through SetLabel. A FontType
        /// outside Bold and Regular, such as a cast integer, throws ArgumentException.
        /// </summary>
        TextMeshProFont GetFont(FontType type)
        {
            switch (type)
            {
                case FontType.Regular:
                    return _regularFont;
                case FontType.Bold:
                    return _boldFont;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Builds the cache on first use and then indexes it directly, so a preset with no case in
        /// GetEntry or a null slot throws KeyNotFoundException instead of returning null. For
        /// example, GetSettings(LabelPreset.None) returns DefaultEntry.
        /// </summary>
        public SettingEntry GetSettings(LabelPreset settingType)
        {
            if (_data == null)
                Init();
            return _data[settingType];
        }
    }
}

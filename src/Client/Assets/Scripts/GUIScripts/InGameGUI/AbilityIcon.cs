/*
 * Shows one ability slot on the in-game ability bar and turns clicks and hotkeys into ability use.
 * AbilityPanelManager creates each icon, hands it the panel through SetParams and the ability
 * through SetAbility; the battle ship model is read through that panel. Target abilities are first
 * selected, which sets the icon pulsing, and are fired later through the panel. Other abilities
 * fire at once through the player's ShipAbilitiesController. Each frame, Update draws the cooldown
 * as a radial blackout with a countdown, plays a sound when the ability becomes usable again, and
 * hides the not-enough-energy hint after one second.
 */
using System;
using JetBrains.Annotations;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TMPro;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    public class AbilityIcon : InGameIcon
    {
        /// <summary>
        /// Upper factor of the selection pulse: with a base scale of 1, the tween runs between 1
        /// and 1.25.
        /// </summary>
        public float maxScaleWhileActive = 1.25f;

        [SerializeField] private UISprite _sprite;

        public GameObject blackoutSpriteObj;
        /// <summary>
        /// Extra overlay shown during cooldown, but only when the player lacks the energy to cast.
        /// </summary>
        [SerializeField] private UISprite _blackoutSprite2;
        public GameObject contourObj;

        /// <summary>
        /// Taken from blackoutSpriteObj in Awake. Its fillAmount draws cooldown progress, which is
        /// why Awake checks for a Radial360 fill.
        /// </summary>
        private UISprite blackoutSprite;

        [SerializeField] private TextMeshPro _notEnoughEnergyHint;
        [SerializeField] private TextMeshPro _hint;
        [SerializeField] private TextMeshPro _energyLabel;

        [SerializeField] private UISprite _hotKeySubstrate;

        /// <summary>
        /// Whether the ability was usable on the previous Update. The switch from false to true
        /// hides the timer and plays restoreSound once.
        /// </summary>
        private bool _available = true;

        private AbilityPanelManager _abilityPanel;
        /// <summary>
        /// Time of the last selection. Select refuses for TIME_FOR_SELECTION after it, and
        /// deselecting sets MinValue so the wait ends at once.
        /// </summary>
        protected DateTime selectionTime;
        private bool hintEnabled;
        /// <summary>
        /// Start time of the not-enough-energy hint; Update hides the hint once TIME_FOR_HINT has
        /// passed.
        /// </summary>
        private DateTime timeHintEnable;

        private static readonly TimeSpan TIME_FOR_SELECTION = TimeSpan.FromSeconds(1);
        private static readonly TimeSpan TIME_FOR_HINT = TimeSpan.FromSeconds(1);

        [SerializeField] protected float defaultIconScale;

        protected float startContourScale = 1;

        public AbilityId AbilityId { get; private set; }
        public int AbilityLvl { get; private set; }
        public int PlaceId { get; private set; }

        [CanBeNull]
        private BattleShip Model
        {
            // Reading this needs SetParams to have run first, because the model comes from the
            // panel.
            get { return _abilityPanel.Model; }
        }

        [SerializeField] private UnityClient.SoundScripts.AudioSourceController restoreSound;

        internal TextMeshPro Hint
        {
            get { return _hint; }
        }

        protected override void Awake()
        {
            NGUITools.SetActive(blackoutSpriteObj, true);
            NGUITools.SetActive(contourObj, true);
            GUIUtils.SetActive(false, HotKeyLabel);

            GUIUtils.SetActive(false, _notEnoughEnergyHint, _hint);
            hintEnabled = false;

            blackoutSprite = blackoutSpriteObj.GetComponent<UISprite>();
            if (blackoutSprite == null)
                MonoBehaviourUtils.LogError(this, "blackout Sprite obj have not Sprite, name: {0}", name);
            else if (blackoutSprite.fillDirection != UIBasicSprite.FillDirection.Radial360)
                MonoBehaviourUtils.LogError(
                    this,
                    "blackout Sprite have wrong fill direction: {0}, name: {1}",
                    blackoutSprite.fillDirection,
                    name);

            base.Awake();
        }

        void Start()
        {
            if (DevelopManager.IsMobile)
            {
                GUIUtils.SetActive(false, _hotKeySubstrate, HotKeyLabel);
            }
            else
            {
                SetHotKeyLabelText();
            }

            // Seeds _available so the first Update does not treat an already usable ability as
            // just restored.
            _available = CanUse;
        }

        public void SetAbility(AbilityId abilityId, int lvl, int placeId)
        {
            AbilityId = abilityId;
            AbilityLvl = lvl;
            PlaceId = placeId;

            if (_sprite)
                _sprite.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(abilityId);
            _hint.text = ArenaUtils.Name(AbilityConfig.Get(AbilityId));
            // Fractional costs are rounded up for display, so 12.2 energy shows as 13.
            _energyLabel.text = Mathf.CeilToInt(ManaForActivate()).ToString();
        }

        public bool IsTargetAbility()
        {
            return AbilityId.IsTarget();
        }

        public void SetParams(AbilityPanelManager abilityPanel)
        {
            _abilityPanel = abilityPanel;
        }

        private float ManaForActivate()
        {
            return AbilityConfig.Get(AbilityId).Mana(AbilityLvl);
        }

        private bool IsEnoughMana()
        {
            // Having no current player controller counts as not enough energy.
            return Share.Room.CurrentPlayerController &&
                   Share.Room.CurrentPlayerController.Energy >= ManaForActivate();
        }

        public bool CanUse
        {
            get
            {
                // An ability counts as usable only when the model reports it Ready and the
                // settings panel is closed.
                return Model.AbilityState(AbilityId, DateTime.UtcNow) == AbilityState.Ready &&
                       !Share.GameScene.Gui.SettingsPanel.gameObject.activeSelf;
            }
        }

        public bool Select()
        {
            // Within one second of the last selection this returns false without touching the
            // panel.
            if ((selectionTime + TIME_FOR_SELECTION) > DateTime.UtcNow)
                return false;

            if (_abilityPanel == null)
            {
                Debug.LogError("ability panel is not set in ability icon " + name);
                return false;
            }

            if (CanUse)
            {
                _abilityPanel.SelectAbility(AbilityId);
                return true;
            }

            return false;
        }

        protected TweenScale SetDefaultTweenScale(GameObject obj, float defaultScale)
        {
            var tween = obj.GetComponent<TweenScale>();
            if (tween == null)
            {
                tween = obj.AddComponent<TweenScale>();
                // from and to are set only when the tween is first added, so later calls with
                // another scale reuse the old range.
                tween.from = Vector3.one * defaultScale;
                tween.to = Vector3.one * defaultScale * maxScaleWhileActive;
                tween.style = UITweener.Style.PingPong;
            }
            return tween;
        }

        protected void SetScaleChanging(GameObject spriteObj, bool selectState, float startScale)
        {
            // Scale is reset before the tween is toggled, so a stopped pulse leaves the sprite at
            // its base size rather than partway through a pulse.
            spriteObj.transform.localScale = Vector3.one * startScale;
            var tween = SetDefaultTweenScale(spriteObj, startScale);
            tween.enabled = selectState;
        }

        public virtual void ChangeSelectState(bool selectState)
        {
            // Clearing the selection sets MinValue, which also lifts the one-second guard in
            // Select.
            selectionTime = selectState ? DateTime.UtcNow : DateTime.MinValue;

            SetScaleChanging(_sprite.gameObject, selectState, defaultIconScale);
            SetScaleChanging(contourObj, selectState, startContourScale);
        }

        public bool Activate()
        {
            var used = CurrentPlayerController.Instance.ShipAbilitiesController.TryUseAbility(AbilityId, false);
            // Only a successful use clears the selection pulse; a failed one leaves the icon as it
            // was.
            if (used)
                ChangeSelectState(false);

            return used;
        }

        private void ShowHintNotEnoughMana()
        {
            timeHintEnable = DateTime.UtcNow;
            hintEnabled = true;
            GUIUtils.SetActive(true, _notEnoughEnergyHint);
        }

        private bool HandleUseCommand(bool byHotkey)
        {
            bool used;

            if (IsTargetAbility() && Share.Room.CurrentPlayerController!=null)
            {
                // A click on an already selected target ability cancels the selection, but
                // pressing its hotkey keeps it selected; both cases count as used.
                if (Share.Room.CurrentPlayerController.SelectedAbility == AbilityId)
                {
                    if(!byHotkey)
                        _abilityPanel.DeselectAbility();
                    used = true;
                }
                else
                    used = Select();
            }
            else
            {
                // A non-target ability first clears any selected target ability, then fires at
                // once.
                _abilityPanel.DeselectAbility();
                used = Activate();
            }
            // The energy hint appears only when use failed and energy is short, not when energy is
            // sufficient.
            if (!used && !IsEnoughMana())
                ShowHintNotEnoughMana();

            StatManager.AbilityUseWay wayToUse = byHotkey ? StatManager.AbilityUseWay.Shortcut : StatManager.AbilityUseWay.Icon;
            // The attempt is recorded in statistics whether or not the ability was used.
            StatManager.OnUseAbility(wayToUse, AbilityId);

            return used;
        }

        public override bool OnClickLMB()
        {
            return HandleUseCommand(false);
        }

        public bool OnClickHotkey()
        {
            return HandleUseCommand(true);
        }

        public override bool OnClickRMB()
        {
            // A right click toggles rebinding for this icon's slot on the parent panel, and always
            // reports the click as handled.
            if (_abilityPanel.Parent.IsReassigningAbility(PlaceId))
                _abilityPanel.Parent.StopReassigning();
            else
                _abilityPanel.Parent.StartReassigningAbility(PlaceId);
            return true;
        }

        private void OnHover(bool switchValue)
        {
            if (switchValue)
            {
                // Resetting the start time makes a visible energy hint expire on the next Update,
                // so it does not overlap the name hint.
                timeHintEnable = DateTime.MinValue;
            }

            GUIUtils.SetActive(switchValue, _hint);
        }

        private void SetBlackout(float blackoutProgr)
        {
            blackoutSprite.fillAmount = blackoutProgr;
        }

        private void SetTimeLabelText(int timeLeft)
        {
            _timeLabel.text = timeLeft.ToString();

        }

        private void Update()
        {
            var now = DateTime.UtcNow;
            var cooldown = Model.AbilityCooldownState(AbilityId, now);
            if (cooldown.HasValue)
            {
                GUIUtils.SetActive(!IsEnoughMana(), _blackoutSprite2);
                // TimeSpan.MaxValue marks a cooldown with no end, so the icon is fully blacked out
                // and no countdown is shown.
                if (cooldown.Value.Duration != TimeSpan.MaxValue)
                {
                    // ok switching time transition, ceiling it
                    SetTimeLabelText((int)Math.Ceiling(cooldown.Value.Left(now).TotalSeconds));
                    GUIUtils.SetActive(true, _timeLabel);
                    SetBlackout(cooldown.Value.Progress(now));
                }
                else
                {
                    SetBlackout(1);
                    GUIUtils.SetActive(false, _timeLabel);
                }
                _available = false;
            }
            else
            {
                GUIUtils.SetActive(false, _blackoutSprite2);
                if (!_available)
                {
                    GUIUtils.SetActive(false, _timeLabel);
                    if (restoreSound)
                        restoreSound.Play();
                    _available = true;
                }
                // Outside cooldown the icon is still blacked out whenever CanUse is false, for
                // example while the settings panel is open.
                SetBlackout(CanUse ? 0 : 1);
            }

            if (hintEnabled && DateTime.UtcNow > (timeHintEnable + TIME_FOR_HINT))
            {
                GUIUtils.SetActive(false, _notEnoughEnergyHint);
                hintEnabled = false;
            }
        }
    }
}

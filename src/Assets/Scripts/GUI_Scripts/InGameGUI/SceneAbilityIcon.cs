/*
 * Draws one ability slot in the battle interface and handles its input. Set binds the slot to a
 * ship's ability and reads the sprite, the stored hot key and the energy cost for the ability's
 * level. Update redraws every frame: dimmed or blacked out without a player or without enough
 * energy, with a fill and a seconds label during cooldown, fully blacked out while silenced, and
 * with a sound when the ability becomes ready again. A click activates the ability. A right-button
 * release on desktop starts hot-key reassignment instead, which blocks hot keys through the setter
 * until the callback restores them.
 */
using System.Collections;
using UnityClient.Configs;
using UnityClient.Controllers;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.SoundScripts;
using UnityClient.Utility;
using TorriRex.Model.Battle;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using Unity.Localization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityClient.GUI_Scripts.InGameGUI
{
    internal class SceneAbilityIcon : MonoBehaviour
    {
        /// <summary>
        /// Seconds for one half of the selection pulse, from one scale to the other.
        /// </summary>
        private const float SelectionAnimationDuration = 1f;
        private const float AlphaIfCantUse = 0.5f;

        [SerializeField] private UISprite _contour;
        [SerializeField] private UISprite _sprite;
        [SerializeField] private TMPro.TextMeshPro _cdLabel;
        [SerializeField] private UISprite _blackout1;
        [SerializeField] private UISprite _blackout2;
        [SerializeField] private UISprite _hotKeySubstrate;
        [SerializeField] private TMPro.TextMeshPro _hotKeyLabel;
        [SerializeField] private TMPro.TextMeshPro _energyLabel;
        [SerializeField] private TMPro.TextMeshPro _hintLabel;
        [SerializeField] private AudioSourceController _restoreAbilitySound;
        /// <summary>
        /// x and y are the two scales the selection pulse swings between, not a 2D scale.
        /// </summary>
        [SerializeField] private Vector2 _animationScale = Vector2.one;

        private int _energyForUse;
        private bool _hotKeysBlocked;
        /// <summary>
        /// Ready flag from the previous frame; it starts true, so no sound plays on the first ready
        /// frame.
        /// </summary>
        private bool _wasAvailable = true;

        internal AbilityId AbilityId { get; private set; }
        internal KeyCode HotKey { get; private set; }

        private static CurrentPlayerController Player
        {
            get { return CurrentPlayerController.Instance; }
        }

        private bool Selected
        {
            get { return Player != null && Player.ShipAbilitiesController.selectedAbility == AbilityId; }
        }

        private bool Reassigning
        {
            get { return HotKeysBlocked; }
        }

        /// <summary>
        /// Setting this also asks the standalone controls to re-check blocking, so changes must go
        /// through the setter.
        /// </summary>
        internal bool HotKeysBlocked
        {
            get { return _hotKeysBlocked; }
            private set
            {
                _hotKeysBlocked = value;
                Share.GameScene.Gui.StandaloneControls.CheckHotKeysBlocking();
            }
        }

        private void Awake()
        {
            GUIUtils.SetActive(false, _hintLabel);
            AbilityId = AbilityId.None;
            
            if (DevelopManager.IsMobile)
            {
                // On mobile, a lack of energy dims the sprite instead, so the second blackout
                // stays off.
                GUIUtils.SetActive(false, _blackout2);
            }
        }

        private void Update()
        {
            // Without a player, the icon is drawn fully blacked out with no cooldown number.
            if (Player == null)
            {
                if (DevelopManager.IsMobile)
                {
                    GUIUtils.SetActive(true, _blackout1);
                    _sprite.color = GUIUtils.ChangeAlpha(_sprite.color, AlphaIfCantUse);
                    _contour.color = GUIUtils.ChangeAlpha(_contour.color, AlphaIfCantUse);
                }
                else
                {
                    GUIUtils.SetActive(true, _blackout1, _blackout2);
                }

                _blackout1.fillAmount = 1f;
                GUIUtils.SetActive(false, _cdLabel);
                return;
            }

            // An unbound slot hides itself.
            if (AbilityId == AbilityId.None)
            {
                GUIUtils.SetActive(false, this);
                return;
            }

            var canEnergyUse = Player.Energy >= _energyForUse;

            if (DevelopManager.IsMobile)
            {
                var alpha = canEnergyUse ? 1f : AlphaIfCantUse;
                _sprite.color = GUIUtils.ChangeAlpha(_sprite.color, alpha);
                _contour.color = GUIUtils.ChangeAlpha(_contour.color, alpha);
            }
            else
            {
                GUIUtils.SetActive(!canEnergyUse, _blackout2);
            }

            var time = System.DateTime.UtcNow;

            var state = Player.Model.AbilityState(AbilityId, time);

            // Both cooldown and silence mark the ability as not available, so the ready sound
            // fires on the frame it becomes usable again.
            if (state == AbilityState.Cooldown)
            {
                var cd = Player.Model.AbilityCooldownState(AbilityId, time);
                if (!cd.HasValue)
                {
                    MonoBehaviourUtils.LogWarn(this, "ability state is cooldown, but cooldown state is null, abil {0}", AbilityId);
                    return;
                }

                // A cooldown whose length is TimeSpan.MaxValue is drawn as a full blackout with no
                // countdown.
                if (cd.Value.Duration == System.TimeSpan.MaxValue)
                {
                    GUIUtils.SetActive(false, _cdLabel);
                    GUIUtils.SetActive(true, _blackout1);
                    _blackout1.fillAmount = 1f;
                }
                else
                {
                    GUIUtils.SetActive(true, _cdLabel, _blackout1);
                    // Seconds round up, so 2.1 seconds left shows 3.
                    _cdLabel.text = Mathf.CeilToInt((float) cd.Value.Left(time).TotalSeconds).ToString();
                    _blackout1.fillAmount = cd.Value.Progress(time);
                }

                _wasAvailable = false;
            }
            else if (state == AbilityState.Silence)
            {
                GUIUtils.SetActive(false, _cdLabel);
                GUIUtils.SetActive(true, _blackout1);
                _blackout1.fillAmount = 1f;
                
                _wasAvailable = false;
            }
            else
            {
                GUIUtils.SetActive(false, _cdLabel, _blackout1);
                // Re-reads the state to get a ready flag; the sound plays whenever this flag
                // differs from the previous frame's.
                var wasStateUpdated = Player.Model.AbilityState(AbilityId, time) == AbilityState.Ready;

                if (wasStateUpdated != _wasAvailable)
                {
                    _restoreAbilitySound.Play(null);
                }

                _wasAvailable = wasStateUpdated;
            }
        }

        private void OnClick()
        {
            // When the right button is released on desktop, the assign prompt is shown and key
            // capture is handed to the standalone controls, which call OnReassign with the result.
            if (!DevelopManager.IsMobile && Input.GetMouseButtonUp(1))
            {
                _hintLabel.text = LangUtils.Lang("InGame.AssignButton");
                GUIUtils.SetActive(true, _hintLabel);
                HotKeysBlocked = true;
                StartCoroutine(Share.GameScene.Gui.StandaloneControls.Reassign((int)AbilityId, OnReassign));
            }
            else
            {
                Activate();
            }
        }

        private void OnHover(bool state)
        {
            // Hover hints are skipped on mobile, and also while the reassign prompt is using the
            // label.
            if (DevelopManager.IsMobile || Reassigning)
                return;

            var ab = AbilityConfig.Get(AbilityId);
            _hintLabel.text = ab == null ? string.Empty : ab.Name();
            GUIUtils.SetActive(state, _hintLabel);
        }

        private void OnReassign(KeyCode newKey)
        {
            // KeyCode.None keeps the old key; either way the hint closes and hot keys are
            // unblocked.
            if (newKey != KeyCode.None)
            {
                HotKey = newKey;
            }

            GUIUtils.SetActive(false, _hintLabel);
            HotKeysBlocked = false;
            EnableHotKeyIfNeeded();
        }

        /// <summary>
        /// Ping-pongs the icon scale while this ability stays selected, then restores scale 1. With
        /// scales (1, 1.2), dt 0.5 gives 1.1 while growing; after one second toSecond flips, and dt
        /// 0.5 gives 1.1 while shrinking.
        /// </summary>
        private IEnumerator SelectionAnimation()
        {
            var start = Time.time;
            var toSecond = true;
            while (Selected)
            {
                var dt = Time.time - start;
                if (dt > SelectionAnimationDuration)
                {
                    start += SelectionAnimationDuration;
                    dt -= SelectionAnimationDuration;
                    toSecond = !toSecond;
                }

                var scale = Mathf.Lerp(_animationScale.x, _animationScale.y, toSecond ? dt : 1f - dt);
                transform.localScale = Vector3.one * scale;
                yield return null;
            }

            transform.localScale = Vector3.one;
        }

        private void EnableHotKeyIfNeeded()
        {
            // Only on desktop with a key set is the label shown with the key's name; otherwise the
            // label and its backing are hidden.
            if (DevelopManager.IsMobile || HotKey == KeyCode.None)
            {
                GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate);
                return;
            }

            if (_hotKeyLabel == null)
            {
                MonoBehaviourUtils.LogError(this, "Hot key label doesn't set for scene ability icon, scene {0}",SceneManager.GetActiveScene().name);
                GUIUtils.SetActive(false, _hotKeyLabel, _hotKeySubstrate);
                return;
            }

            GUIUtils.SetActive(true, _hotKeyLabel, _hotKeySubstrate);
            _hotKeyLabel.text = ArenaUtils.GetKeyCodeName(HotKey);
        }

        internal void Set(Ship ship, AbilityId id)
        {
            AbilityId = id;

            if (id == AbilityId.None)
            {
                return;
            }

            _sprite.spriteName = UnityConfigs.SpriteNames.GetAbilitySpriteName(id);

            var abConfig = AbilityConfig.Get(id);

            var hk = ship.Abilities.HotKey(AbilityId);
            // Stored values of zero or below become 0, which is KeyCode.None, so no key label is
            // shown.
            HotKey = (KeyCode) (hk > 0 ? hk : 0);
            EnableHotKeyIfNeeded();

            var level = ship.Abilities.Level(id);
            // The energy cost depends on this ship's level of the ability; Update compares it to
            // the player's energy each frame.
            _energyForUse = abConfig.Mana(level);
            _energyLabel.text = _energyForUse.ToString();
        }

        internal void Activate()
        {
            if (Player == null)
            {
                return;
            }

            // Any selected ability is deselected first, so pressing the already selected one only
            // turns it off.
            var selectedAb = Player.ShipAbilitiesController.selectedAbility;
            if (selectedAb != AbilityId.None)
            {
                Player.DeselectAbility();

                if (selectedAb == AbilityId)
                {
                    return;
                }
            }

            if (!Player.ShipAbilitiesController.CanUseAbility(AbilityId))
            {
                return;
            }

            // Targeted abilities wait for a target while the pulse runs; the others fire at once.
            if (AbilityId.IsTarget())
            {
                Player.SelectAbility(AbilityId);
                StartCoroutine(SelectionAnimation());
            }
            else
            {
                Player.ShipAbilitiesController.TryUseAbility(AbilityId, true);
            }

            // Counted as an icon use on mobile or when the left button went down this frame;
            // otherwise it counts as a shortcut.
            var abilityUseWay = DevelopManager.IsMobile || Input.GetMouseButtonDown(0) ? StatManager.AbilityUseWay.Icon : StatManager.AbilityUseWay.Shortcut;
            StatManager.OnUseAbility(abilityUseWay, AbilityId);
        }

        internal void SetAlpha(float value)
        {
            _sprite.color = GUIUtils.ChangeAlpha(_sprite.color, value);
            _contour.color = GUIUtils.ChangeAlpha(_contour.color, value);
        }
    }
}

/*
 * Shows the local player's active battle effects as icons with progress sliders, arranged in a
 * fixed set of slot transforms. ActivateEffect maps an effect id to one of nine inspector-assigned
 * icon entries, puts it in the next free slot and records the effect on it. Update polls the
 * current battle's Me each frame and refreshes each slider. Icons whose effect has ended are
 * hidden and removed, and the rest are repacked into slots in list order. DeactivateAll hides and
 * drops every shown icon at once.
 */
namespace UnityClient.GUI_Scripts.InGameGUI
{
    using TorriRex.Model.Battle;
    using Utility;
    using Configs;
    using UnityEngine;
    using System;
    using System.Collections.Generic;

    public class EffectsPanelController : MonoBehaviour
    {
        #region Nested types

        [Serializable]
        private class EffectIconsCollection
        {
            [SerializeField]
            private EffectIconEntry _startInvul;
            [SerializeField]
            private EffectIconEntry _doubleDamage;
            [SerializeField]
            private EffectIconEntry _repair;
            [SerializeField]
            private EffectIconEntry _shield;
            [SerializeField]
            private EffectIconEntry _invul;
            [SerializeField]
            private EffectIconEntry _slow;
            [SerializeField]
            private EffectIconEntry _rage;
            [SerializeField]
            private EffectIconEntry _shadowFly;
            [SerializeField]
            private EffectIconEntry _nextCrit;

            #region Public Methods and Operators

            /// <summary>
            /// Several ids share one entry: ImprFireball and Slow both return _slow, so only one of
            /// them can be shown at a time. An id with no case logs an error and returns null,
            /// which ActivateEffect checks before using the result.
            /// </summary>
            public EffectIconEntry GetIcon(TorriRex.Model.Config.EffectId effectId)
            {
                switch (effectId)
                {
                    case TorriRex.Model.Config.EffectId.StartInvul:
                        return _startInvul;

                    case TorriRex.Model.Config.EffectId.TutorialDoubleDamage:
                    case TorriRex.Model.Config.EffectId.DoubleDamage:
                        return _doubleDamage;

                    case TorriRex.Model.Config.EffectId.AddHealth:
                    case TorriRex.Model.Config.EffectId.ImprInvul:
                    case TorriRex.Model.Config.EffectId.Repair:
                        return _repair;

                    case TorriRex.Model.Config.EffectId.Shield:
                        return _shield;

                    case TorriRex.Model.Config.EffectId.Invul:
                        return _invul;

                    case TorriRex.Model.Config.EffectId.RocketSlower:
                    case TorriRex.Model.Config.EffectId.ImprFireball:
                    case TorriRex.Model.Config.EffectId.ImprMegaFireball:
                    case TorriRex.Model.Config.EffectId.ImprFirestorm:
                    case TorriRex.Model.Config.EffectId.ImprChainLightning:
                    case TorriRex.Model.Config.EffectId.ImprBurstOut:
                    case TorriRex.Model.Config.EffectId.Slow:
                        return _slow;

                    case TorriRex.Model.Config.EffectId.Rage:
                        return _rage;

                    case TorriRex.Model.Config.EffectId.ShadowFly:
                        return _shadowFly;

                    case TorriRex.Model.Config.EffectId.NextCrit:
                        return _nextCrit;
                }

                Share.GameScene.Gui.EffectsPanel.LogError("effect icon for effect {0} was not set", effectId);
                return null;
            }

            /// <summary>
            /// Called from Start so that no entry is visible until ActivateEffect turns it on.
            /// </summary>
            public void DisableAll()
            {
                _startInvul.Deactivate();
                _doubleDamage.Deactivate();
                _repair.Deactivate();
                _shield.Deactivate();
                _invul.Deactivate();
                _slow.Deactivate();
                _rage.Deactivate();
                _shadowFly.Deactivate();
                _nextCrit.Deactivate();
            }

            #endregion
        }

        /// <summary>
        /// Effect holds the effect from the last Activate call, and Update reads its Id and
        /// Progress to decide whether the icon stays.
        /// </summary>
        [Serializable]
        private class EffectIconEntry
        {
            [SerializeField]
            private Transform root;

            [SerializeField]
            private UISlider slider;

            [SerializeField]
            private UISprite icon;

            #region Public Properties

            public Effect Effect { get; private set; }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// Zeroing the local position after reparenting puts the icon exactly at the slot's
            /// origin.
            /// </summary>
            public void SetAsChild(Transform newParent)
            {
                root.SetParent(newParent);
                root.localPosition = Vector3.zero;
            }

            public void Deactivate()
            {
                root.gameObject.SetActive(false);
            }

            public void SetSlider(float value)
            {
                slider.value = value;
            }

            /// <summary>
            /// Effect is replaced even when the icon is already shown, so activating the same id
            /// again makes Update track the newer effect.
            /// </summary>
            public void Activate(Effect effect)
            {
                root.gameObject.SetActive(true);
                Effect = effect;
            }

            #endregion
        }

        #endregion

        [SerializeField]
        private EffectIconsCollection _effectIcons;

        /// <summary>
        /// The number of slots caps how many icons can be shown at once.
        /// </summary>
        [SerializeField]
        private Transform[] places;

        /// <summary>
        /// List order matches slot order: element i sits under places[i].
        /// </summary>
        private readonly List<EffectIconEntry> _activeEffectIcons = new List<EffectIconEntry>();

        /// <summary>
        /// Finished icons are collected here first because _activeEffectIcons cannot be modified
        /// while the loop above iterates over it.
        /// </summary>
        private readonly List<EffectIconEntry> _finishedEffectIcons = new List<EffectIconEntry>();

        #region Methods

        private void Start()
        {
            _effectIcons.DisableAll();

            for (var i = 0; i < places.Length; i++)
            {
                //// initial position for preview in editor
                places[i].transform.localPosition -= Vector3.forward * places[i].transform.localPosition.z;
            }
        }

        private void Update()
        {
            for (var i = 0; i < _activeEffectIcons.Count; i++)
            {
                var effectWrapper = _activeEffectIcons[i];
                // With no battle or no Me, every shown icon counts as finished and is removed this
                // frame.
                if (Share.CurrentBattle != null && Share.CurrentBattle.Me != null)
                {
                    if (Share.CurrentBattle.Me.Effects.IsActive(effectWrapper.Effect.Id))
                    {
                        var progress = effectWrapper.Effect.Progress(DateTime.UtcNow);

                        // A progress of zero or less means the effect has run out, so the icon is
                        // removed even though the player's Effects still reports the id as active.
                        if (progress > 0)
                        {
                            effectWrapper.SetSlider(progress);
                        }
                        else
                        {
                            _finishedEffectIcons.Add(effectWrapper);
                        }
                    }
                    else
                    {
                        _finishedEffectIcons.Add(effectWrapper);
                    }
                }
                else
                {
                    _finishedEffectIcons.Add(effectWrapper);
                }
            }

            if (_finishedEffectIcons.Count > 0)
            {
                foreach (var effectWrapper in _finishedEffectIcons)
                {
                    effectWrapper.Deactivate();
                    _activeEffectIcons.Remove(effectWrapper);
                }

                // Repacking closes gaps. With icons in slots 0, 1 and 2 and the slot-1 icon
                // finished, the former slot-2 icon moves to places[1].
                for (var i = 0; i < _activeEffectIcons.Count; i++)
                {
                    _activeEffectIcons[i].SetAsChild(places[i]);
                }

                // Clearing the buffer keeps icons removed this frame from being deactivated again
                // next frame.
                _finishedEffectIcons.Clear();
            }
        }

        public void ActivateEffect(Effect effect)
        {
            var icon = _effectIcons.GetIcon(effect.Id);
            if (icon != null)
            {
                // Because icons are shared per entry, Contains detects an id whose entry is
                // already on screen.
                if (!_activeEffectIcons.Contains(icon))
                {
                    // When every slot is taken, a new effect is not shown and no error is logged.
                    if (_activeEffectIcons.Count < places.Length)
                    {
                        _activeEffectIcons.Add(icon);
                        // After the Add, Count - 1 is the next free slot: with two icons already
                        // shown, the third goes to places[2].
                        icon.SetAsChild(places[_activeEffectIcons.Count - 1]);
                        icon.Activate(effect);
                    }
                }
                else
                {
                    // An icon that is already shown keeps its slot and only switches to tracking
                    // the new effect.
                    icon.Activate(effect);
                }
            }
            else
            {
                this.LogError("not found effect icon for effect {0}", effect);
            }
        }

        /// <summary>
        /// Only the list is cleared. Each entry's Effect stays set until the next Activate replaces
        /// it.
        /// </summary>
        public void DeactivateAll()
        {
            foreach (var effectWrapper in _activeEffectIcons)
            {
                effectWrapper.Deactivate();
            }

            _activeEffectIcons.Clear();
        }

        #endregion
    }
}

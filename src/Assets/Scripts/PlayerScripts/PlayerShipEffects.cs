/*
 * Drives the visual and GUI side of status effects on one player. ActivateEffect picks a reaction
 * for each effect id: a pooled animation, an icon, hiding the ship, or nothing. It stores the
 * matching undo action in _effectDeactivations under that id, and that dictionary is the only
 * state shared by the methods. RemoveEffect runs and drops one stored action, and
 * DeactivateAllEffects runs and drops them all. Icons appear only when the owner is exactly a
 * CurrentPlayerController.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using UnityClient.Animations.Characters;
using UnityClient.Configs;
using UnityClient.Effects.Abilities;
using UnityClient.Utility;
using UnityEngine;
using TorriRex.Protocol.AvatarService;

namespace UnityClient.PlayerScripts
{
    internal class PlayerShipEffects
    {
        readonly Player _player;
        /// <summary>
        /// Set by an exact type comparison, so an instance of a class derived from
        /// CurrentPlayerController counts as false here.
        /// </summary>
        readonly bool _isCurrentPlayer;

        /// <summary>
        /// One undo action per effect id. The value can be null when an effect has nothing to undo,
        /// and the key is still kept.
        /// </summary>
        readonly Dictionary<EffectId, Action> _effectDeactivations;

        internal PlayerShipEffects(Player player)
        {
            _player = player;
            _isCurrentPlayer = player.GetType() == typeof(CurrentPlayerController);
            _effectDeactivations = new Dictionary<EffectId, Action>();

        }

        private GameObject InstantiateAbilityEffectAnimation(EffectId effectId)
        {
            var animationPrefab = UnityConfigs.UnityInstances.Effects.GetEffect(effectId).transform;
            // Takes an instance from the pool, placed at the player's current position with the
            // prefab's own rotation.
            var animationObj = ArenaUtils.InitFromPool(animationPrefab, _player.transform.position, animationPrefab.rotation);
            return animationObj.gameObject;
        }

        private void SetFollow(GameObject obj)
        {
            var followPlayer = obj.GetComponent<FollowPlayer>();
            if (followPlayer != null)
                followPlayer.SetFollowTransform(_player.transform);
        }

        /// <summary>
        /// Plays a timed animation that needs no undo: the pool takes it back after the given
        /// duration, for example 2.5 seconds when effect.Duration is 2.5 s.
        /// </summary>
        private void InstantiateAbilityEffectAnimation(EffectId effectId, TimeSpan duration)
        {
            var animationPrefab = UnityConfigs.UnityInstances.Effects.GetEffect(effectId).transform;
            var animationObj = ArenaUtils.InitFromPool(animationPrefab, _player.transform.position, animationPrefab.rotation);
            SetFollow(animationObj.gameObject);
            ArenaUtils.PoolDespawn(animationObj, (float)duration.TotalSeconds);
        }

        /// <summary>
        /// Reuses the stored action when the id is already active, so a repeated activation creates
        /// no second animation.
        /// </summary>
        private void SetAbilityEffectAnimation(Effect effect, 
            out Action deactivation)
        {

            if (_effectDeactivations.ContainsKey(effect.Id))
            {
                deactivation = _effectDeactivations[effect.Id];
                return;
            }


            var animationObj = InstantiateAbilityEffectAnimation(effect.Id);
            var controller = animationObj.GetComponent<LocalAbility>();
            // Without a LocalAbility the object cannot be undone later, so it is destroyed at once
            // and null is stored for this id.
            if (controller == null)
            {
                Debug.LogError("not found controller in effect animation Obj, animation will be destroyed, effect id: " + effect.Id);
                UnityEngine.Object.Destroy(animationObj);
                deactivation = null;
                return;
            }
            controller.MarkAsBlank();
            controller.Init(effect, _player);
            // Parenting moves the animation with the ship when the controller's followPlayer flag
            // is set. SetFollow below covers objects that carry a FollowPlayer component instead.
            if (controller.followPlayer)
                animationObj.transform.parent = _player.transform;
            deactivation = controller.DestroyThis;
            SetFollow(animationObj);
        }

        /// <summary>
        /// Slow gets a plain animation with no LocalAbility. Its undo destroys that object
        /// directly.
        /// </summary>
        private Action SetSlow(Effect effect)
        {
            if (_effectDeactivations.ContainsKey(effect.Id))
                return _effectDeactivations[effect.Id];

            var animationObj = InstantiateAbilityEffectAnimation(effect.Id);
            SetFollow(animationObj);

            return () => UnityEngine.Object.Destroy(animationObj);
        }
        
        private void SetIconEffect(Effect effect)
        {
            if (_isCurrentPlayer)
                Share.GameScene.Gui.EffectsPanel.ActivateEffect(effect);
        }

        internal void ActivateEffect(Effect effect)
        {
            Action deactivation;
            switch (effect.Id)
            {
                case EffectId.ReduceEnergy:
                case EffectId.Freezing:
                case EffectId.TutorialDoubleDamage:
                case EffectId.DoubleDamage:
                case EffectId.SpeedBonus:
                case EffectId.StartInvul:
                case EffectId.Rage:
                case EffectId.RocketSlower:
                case EffectId.ImprInvul:
                case EffectId.Repair:
                case EffectId.PowerStrike:
                case EffectId.Shield:
                case EffectId.Invul:
                    SetAbilityEffectAnimation(effect, out deactivation);
                    SetIconEffect(effect);
                    break;

                case EffectId.Slow:
                    deactivation = SetSlow(effect);
                    SetIconEffect(effect);
                break;
                    
                case EffectId.ShadowFly:
                    SetIconEffect(effect);
                    // Hides the ship geometry for the whole effect; the stored action makes it
                    // visible again.
                    _player.GeometryController.SetVisible(false);;
                    deactivation = () => _player.GeometryController.SetVisible(true);
                break;

                case EffectId.AddHealth:
                case EffectId.NextCrit:
                    SetIconEffect(effect);
                    deactivation = null;
                break;

                case EffectId.ImprBurstOut:
                case EffectId.ImprChainLightning:
                case EffectId.ImprFirestorm:
                case EffectId.ImprMegaFireball:
                case EffectId.ImprFireball:
                    // These improved attacks all show the Slow animation for their own duration.
                    // Nothing is stored to undo it, because the pool despawns it on its own.
                    InstantiateAbilityEffectAnimation(EffectId.Slow, effect.Duration);
                    SetIconEffect(effect);
                    deactivation = null;
                break;

                // Silence only writes a log line and shows neither animation nor icon.
                case EffectId.Silence:
                    _player.Log("animation for impr rocket slower effect doesnt set");
                    deactivation = null;
                break;

                default:
                    deactivation = null;
                    break;
            }
            // The indexer overwrites any earlier entry and also stores null. That keeps the id
            // known, so RemoveEffect still finds it and drops it.
            _effectDeactivations[effect.Id] = deactivation;
        }

        internal void RemoveEffect(EffectId id)
        {
            Action deactivation;
            // Ids that were never activated are ignored. The entry is removed before its action
            // runs.
            if (_effectDeactivations.TryGetValue(id, out deactivation))
            {
                _effectDeactivations.Remove(id);
                if (deactivation != null)
                    deactivation();
            }
        }

        internal void DeactivateAllEffects()
        {
            foreach (var deactivation in _effectDeactivations.Values)
            {
                if (deactivation != null)
                    deactivation();
            }
            // The dictionary is cleared only after every action has run.
            _effectDeactivations.Clear();
        }

    }
}

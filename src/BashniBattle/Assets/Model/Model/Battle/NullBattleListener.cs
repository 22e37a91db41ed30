/*
 * Implements IBattleListener with members that all do nothing, so code that needs a listener can
 * be given one that ignores every battle event. Each member is an explicit interface
 * implementation, so it is reached only through an IBattleListener reference, not through the
 * class type. The private constructor leaves the static Instance field as the one object the class
 * itself creates.
 */
using System;
using System.Collections.Generic;
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;

namespace TorriRex.Model.Battle
{
    public class NullBattleListener : IBattleListener
    {
        /// <summary>
        /// Private, so outside code uses Instance rather than creating its own listeners.
        /// </summary>
        NullBattleListener(){}

        public static NullBattleListener Instance = new NullBattleListener();

        /// <summary>
        /// Every handler below has an empty body and returns at once, whatever arguments it is
        /// given.
        /// </summary>
        void IBattleListener.PlayerRespawned(PlayerInfo info, int @where, float hp, float mp, float ox, float oy)
        {
        }

        void IBattleListener.PlayerState(PlayerInfo info, ObjectState state)
        {
        }

        void IBattleListener.BotCreated(MobInfo info)
        {
        }

        void IBattleListener.BotState(MobInfo info, ObjectState state)
        {
        }

        void IBattleListener.Removed(ObjectId id)
        {
        }

        void IBattleListener.Shot(ShotInfo info)
        {
        }

        void IBattleListener.DamageApplied(HitInfo hit)
        {
        }

        void IBattleListener.BonusPicked(ObjectId actor, int index, Bonus bonus)
        {
        }

        void IBattleListener.BonusRecovered(int index)
        {
        }

        void IBattleListener.EffectAdded(ObjectId obj, Effect effect)
        {
        }

        void IBattleListener.EffectRemoved(ObjectId obj, EffectId effect)
        {
        }

        void IBattleListener.AbilityUsed(ObjectId obj, ShotInfo info)
        {
        }

        void IBattleListener.UseAbilityFailed(ObjectId objectId, AbilityId ability, int shellId)
        {
        }

        void IBattleListener.BarsChanged(ObjectId obj, float hp, float mp, BarsChangeReason reason)
        {
        }

        void IBattleListener.Moved(ObjectId battleShip, MoveType type)
        {
        }

        void IBattleListener.Positioned(ObjectPosition position)
        {
        }

        void IBattleListener.Died(ObjectId victim, ObjectId actor, DateTime respawnTime, TorriRex.Model.Types.Cost forceRespawnCost)
        {
        }

        void IBattleListener.Collision(ObjectId id1, ObjectId id2, float force)
        {
        }

        /// <summary>
        /// The hits list is never read here, so an empty or null list is accepted.
        /// </summary>
        void IBattleListener.Explosion(ObjectId playerId, int rocketId, ObjectId victim, DateTime time, IList<HitInfo> hits)
        {
        }

        void IBattleListener.ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos)
        {
        }

        void IBattleListener.BotStateChanged(ObjectId id, TowerState state)
        {
        }

        void IBattleListener.Finished()
        {
        }

        void IBattleListener.WeaponTypeChanged(ObjectId id, TorriRex.Model.Types.WeaponType weaponType)
        {
        }
    }
}

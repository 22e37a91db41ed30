/*
 * Records battle events as text. Each event method turns its call into one string of the form
 * IBattleEvents.Name[tag](arg1, arg2, ...) and adds it to a string collection supplied by the
 * caller. The bracketed tag comes from an ObjectId given at construction. It is written only when
 * that id is not Empty, so entries from loggers with different ids can be told apart in a shared
 * feed. The class keeps only the feed reference and that id, so the methods can be called in any
 * order. Entries reach the feed in the same order the methods are called.
 */
namespace TorriRex.Model.Battle.RPC
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using global::Common.Geometry;
    using global::Common.Nexus;
    using Config;
    using Types;
    /// <summary>
    /// The methods do not depend on each other, and none of them reads anything back from the feed.
    /// </summary>
    public sealed class BattleEventsLogger : IBattleEvents, IBattleListener
    {
        /// <summary>
        /// Stores the given collection by reference, so entries show up in the caller's own
        /// collection. A null feed is not rejected here; it only fails with a
        /// NullReferenceException when the first event is logged.
        /// </summary>
        public BattleEventsLogger(ICollection<string> feed, ObjectId id)
        {
            _feed = feed;
            _id = id;
        }

        /// <summary>
        /// Leaves _id at the default ObjectId value. Whether entries then carry a tag depends on
        /// what Empty reports for that default, which this class does not set.
        /// </summary>
        public BattleEventsLogger(ICollection<string> feed)
        {
            _feed = feed;
        }

        /// <summary>
        /// Forwards to the matching constructor. Every call returns a new instance, even for the
        /// same feed and id.
        /// </summary>
        public static BattleEventsLogger Instantiate(ICollection<string> feed, ObjectId id)
        {
            return new BattleEventsLogger(feed, id);
        }

        /// <summary>
        /// Untagged counterpart of the factory above, forwarding to the one-argument constructor.
        /// </summary>
        public static BattleEventsLogger Instantiate(ICollection<string> feed)
        {
            return new BattleEventsLogger(feed);
        }

        /// <summary>
        /// Arguments follow in declaration order, separated by ", ". With a non-Empty id, where 3,
        /// hp 100, mp 50, ox 0.5 and oy -1, the entry reads
        /// IBattleEvents.PlayerRespawned[&lt;id&gt;](&lt;info&gt;, 3, 100, 50, 0.5, -1). The int
        /// and float values go through StringBuilder's typed Append overloads, which format with
        /// the current culture, so a comma-decimal culture writes 0,5.
        /// </summary>
        public void PlayerRespawned(PlayerInfo info, int where, float hp, float mp, float ox, float oy)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.PlayerRespawned");
            // Every method repeats this same tag block, so changing the tag format means editing
            // each method.
            if (_id.Empty == false)
            {
                sb.Append("[");
                // The cast selects Append(object), which writes the boxed value's ToString()
                // result.
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            // Append(object) writes nothing for a null reference. If info were null, the entry
            // would start with "(, 3" with no error.
            sb.Append((object)info);
            sb.Append(", ");
            sb.Append(where);
            sb.Append(", ");
            sb.Append(hp);
            sb.Append(", ");
            sb.Append(mp);
            sb.Append(", ");
            sb.Append(ox);
            sb.Append(", ");
            sb.Append(oy);
            sb.Append(")");
            // The string is complete before Add is called, so each call contributes exactly one
            // finished entry.
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Two-argument form: with an untagged logger, the entry reads
        /// IBattleEvents.PlayerState(&lt;info&gt;, &lt;state&gt;), each part being that object's
        /// ToString().
        /// </summary>
        public void PlayerState(PlayerInfo info, ObjectState state)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.PlayerState");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)info);
            sb.Append(", ");
            sb.Append((object)state);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Single-argument form: the whole entry is the name, the optional tag and the info's
        /// ToString() in parentheses.
        /// </summary>
        public void BotCreated(MobInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BotCreated");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)info);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void BotState(MobInfo info, ObjectState state)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BotState");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)info);
            sb.Append(", ");
            sb.Append((object)state);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// The parameter id is the object that was removed and goes inside the parentheses. The
        /// bracketed tag still comes from the field _id, so one entry can show two different ids.
        /// </summary>
        public void Removed(ObjectId id)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Removed");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)id);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void Shot(ShotInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Shot");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)info);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void DamageApplied(HitInfo hit)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.DamageApplied");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)hit);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// index is written as a plain integer between the actor and the bonus text, for example
        /// (&lt;actor&gt;, 2, &lt;bonus&gt;).
        /// </summary>
        public void BonusPicked(ObjectId actor, int index, Bonus bonus)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BonusPicked");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)actor);
            sb.Append(", ");
            sb.Append(index);
            sb.Append(", ");
            sb.Append((object)bonus);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Only the integer index is logged. With a tag the entry reads
        /// IBattleEvents.BonusRecovered[&lt;id&gt;](4) for index 4.
        /// </summary>
        public void BonusRecovered(int index)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BonusRecovered");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append(index);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void EffectAdded(ObjectId obj, Effect effect)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.EffectAdded");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)obj);
            sb.Append(", ");
            sb.Append((object)effect);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void EffectRemoved(ObjectId obj, EffectId effect)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.EffectRemoved");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)obj);
            sb.Append(", ");
            sb.Append((object)effect);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void AbilityUsed(ObjectId obj, ShotInfo info)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.AbilityUsed");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)obj);
            sb.Append(", ");
            sb.Append((object)info);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// shellId is written as a raw integer after the ability's text.
        /// </summary>
        public void UseAbilityFailed(ObjectId obj, AbilityId ability, int shellId)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.UseAbilityFailed");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)obj);
            sb.Append(", ");
            sb.Append((object)ability);
            sb.Append(", ");
            sb.Append(shellId);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// The two floats use the current-culture numeric format, as in PlayerRespawned, and reason
        /// comes last through its ToString().
        /// </summary>
        public void BarsChanged(ObjectId obj, float hp, float mp, BarsChangeReason reason)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BarsChanged");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)obj);
            sb.Append(", ");
            sb.Append(hp);
            sb.Append(", ");
            sb.Append(mp);
            sb.Append(", ");
            sb.Append((object)reason);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// battleShip is logged through ObjectId's ToString, the same as every other ObjectId
        /// argument.
        /// </summary>
        public void Moved(ObjectId battleShip, MoveType type)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Moved");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)battleShip);
            sb.Append(", ");
            sb.Append((object)type);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void Positioned(ObjectPosition position)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Positioned");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)position);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Both DateTime and Cost go through Append(object). A DateTime then uses its parameterless
        /// ToString(), which formats in the current culture with no sub-second part and no
        /// time-zone marker.
        /// </summary>
        public void Died(ObjectId victim, ObjectId actor, DateTime respawnTime, Cost forceRespawnCost)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Died");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)victim);
            sb.Append(", ");
            sb.Append((object)actor);
            sb.Append(", ");
            sb.Append((object)respawnTime);
            sb.Append(", ");
            sb.Append((object)forceRespawnCost);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// force is a float, so it follows the same current-culture formatting as the other float
        /// arguments.
        /// </summary>
        public void Collision(ObjectId id1, ObjectId id2, float force)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Collision");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)id1);
            sb.Append(", ");
            sb.Append((object)id2);
            sb.Append(", ");
            sb.Append(force);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// hits is appended as an object, so the text is whatever its runtime type's ToString()
        /// returns. For a List&lt;HitInfo&gt; that is the type name, not the individual hits.
        /// </summary>
        public void Explosion(ObjectId playerId, int rocketId, ObjectId victim, DateTime time, IList<HitInfo> hits)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Explosion");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)playerId);
            sb.Append(", ");
            sb.Append(rocketId);
            sb.Append(", ");
            sb.Append((object)victim);
            sb.Append(", ");
            sb.Append((object)time);
            sb.Append(", ");
            sb.Append((object)hits);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// pos is written through Vector3Net's ToString(), after the player id and the integer
        /// shellId.
        /// </summary>
        public void ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.ShellExplosion");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)playerId);
            sb.Append(", ");
            sb.Append(shellId);
            sb.Append(", ");
            sb.Append((object)pos);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void BotStateChanged(ObjectId id, TowerState state)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BotStateChanged");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)id);
            sb.Append(", ");
            sb.Append((object)state);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Takes no arguments, so the entry ends in empty parentheses: IBattleEvents.Finished()
        /// untagged, or IBattleEvents.Finished[&lt;id&gt;]() when tagged.
        /// </summary>
        public void Finished()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.Finished");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        public void WeaponTypeChanged(ObjectId id, WeaponType weaponType)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.WeaponTypeChanged");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)id);
            sb.Append(", ");
            sb.Append((object)weaponType);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Arrays do not override ToString(), so this writes System.Byte[] regardless of the
        /// contents. A null array writes nothing, which gives IBattleEvents.InitialState().
        /// </summary>
        public void InitialState(Byte[] unavailableBonuses)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.InitialState");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)unavailableBonuses);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Both times use DateTime's default formatting, which shows whole seconds only. Two values
        /// less than a second apart can look identical in the entry.
        /// </summary>
        public void BattlePing(DateTime when, DateTime serverTime)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IBattleEvents.BattlePing");
            if (_id.Empty == false)
            {
                sb.Append("[");
                sb.Append((object)_id);
                sb.Append("]");
            }
            sb.Append("(");
            sb.Append((object)when);
            sb.Append(", ");
            sb.Append((object)serverTime);
            sb.Append(")");
            _feed.Add(sb.ToString());
        }

        /// <summary>
        /// Owned by the caller and only ever added to, never read or cleared here. Calls from
        /// several threads would reach this collection without any locking in this class.
        /// </summary>
        private ICollection<string> _feed;
        /// <summary>
        /// Set only by the id-taking constructor. It is read by every method's tag check and never
        /// changed after construction.
        /// </summary>
        private ObjectId _id;
    }
}

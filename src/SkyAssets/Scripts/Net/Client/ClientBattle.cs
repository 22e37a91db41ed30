/*
 * Client-side battle model that applies server battle events, received through IBattleListener, to
 * local ships and mobs, and then passes most of them on to Listener. Server timestamps go through
 * FixTime, which uses the pinger to convert them to local time before they are stored or
 * forwarded. Me is the ship whose id matches the current user and is set in CreateBattleShip. The
 * class also numbers outgoing shots, keeps the force-respawn cost of the local player and logs
 * ping samples.
 */
using System;
using System.Linq;
using System.Text;
using Client.Core;
using Client.Net;
using Common.Geometry;
using Common.Nexus;
using Common.Nexus.DebugLog;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Client.Net {
    public class ClientBattle : TorriRex.Model.Battle.Battle, IBugReporter, IBattleEvents, IBattleListener {
        private readonly ILogger _log;
        private readonly Mediator _mediator;
        /// <summary>
        /// Shot counter; NextShotId pre-increments it, so the first id is 1, and CountShots reports
        /// how many ids have been issued.
        /// </summary>
        private int _shotSerial;
        private Pinger _pinger;

        internal ClientBattle(Mediator mediator, BattleInfo info, Pinger pinger)
            : base(mediator.LogFactory, info)
        {
            _log = LogMaker.GetCurrentClassLogger(mediator.LogFactory);
            _mediator = mediator;
            _pinger = pinger;
        }

        public BattleShip Me { get; private set; }

        private TorriRex.Model.User User {
            get { return _mediator.User; }
        }

        #region IBattleListener

        /// <summary>
        /// Reuses an already registered ship if one exists; otherwise it creates and registers one
        /// before applying the respawn values.
        /// </summary>
        void IBattleListener.PlayerRespawned(PlayerInfo info, int where, float hp, float mp, float ox, float oy) {
            _log.Info("PlayerRespawned({0}, {1}, {2}, {3}, {4}, {5})", info, where, hp, mp, ox, oy);
            var ship = FindShip(info.Id);
            if(ship == null) {
                ship = CreateBattleShip(info);
                RegisterObject(ship);
            }
            ship.Respawned(where, hp, mp, ox, oy);
        }

        /// <summary>
        /// Creates and registers a new ship without looking up an existing one; the state's times
        /// are converted before Init uses them.
        /// </summary>
        void IBattleListener.PlayerState(PlayerInfo info, ObjectState state) {
            if(_log.IsDebugEnabled) {
                _log.Debug("PlayerState({0}, {1})", info, state);
            }
            FixTime(ref state);
            var ship = CreateBattleShip(info);
            RegisterObject(ship);
            ship.Init(state);
        }

        /// <summary>
        /// The time is converted even when the id is unknown; in that case the position is dropped.
        /// </summary>
        void IBattleListener.Positioned(ObjectPosition position) {
            if(_log.IsDebugEnabled) {
                _log.Debug("Positioned({0})", position);
            }
            var obj = FindObject(position.Id);
            position.Time = FixTime(position.Time);
            if(obj != null) {
                obj.ChangePosition(position, true);
            }
        }

        /// <summary>
        /// Unlike BotState, this path also notifies Listener.
        /// </summary>
        void IBattleListener.BotCreated(MobInfo info) {
            _log.Info("BotCreated({0})", info);
            var bot = new BattleMob(this, info);
            RegisterObject(bot);
            Listener.BotCreated(info);
        }

        void IBattleListener.BotState(MobInfo info, ObjectState state) {
            if(_log.IsDebugEnabled) {
                _log.Debug("BotState({0}, {1})", info, state);
            }
            var bot = new BattleMob(this, info);
            RegisterObject(bot);
            bot.Init(state);
        }

        /// <summary>
        /// Listener hears of the removal only when RemoveObject reports that an object was removed,
        /// so unknown ids raise no event.
        /// </summary>
        void IBattleListener.Removed(ObjectId id) {
            _log.Info("Removed({0})", id);
            if(RemoveObject(id)) {
                Listener.Removed(id);
            }
        }

        void IBattleListener.Moved(ObjectId id, MoveType type) {
            Listener.Moved(id, type);
        }

        /// <summary>
        /// Rockets of the local ship are skipped here because ClientBattleActions.Shot already
        /// created them when the shot was fired. Rockets of other actors are created and ticked
        /// once at the current time. If the actor is unknown, Listener is not notified and the hits
        /// are not applied.
        /// </summary>
        void IBattleListener.Shot(ShotInfo info) {
            if(_log.IsDebugEnabled) {
                _log.Debug("Shot({0})", info);
            }
            info.Time = FixTime(info.Time);
            var actor = FindObject(info.ActorId);
            if(actor != null) {
                if(Me == null || actor.Id != Me.Id) {
                    var rocket = actor.CreateRocket(info);
                    if(rocket != null) {
                        rocket.Tick(false, DateTime.UtcNow);
                    }
                }
                Listener.Shot(info);
                ApplyHits(info.Hits);
            }
        }

        /// <summary>
        /// Each converted effect is written back into hit.Effects, so Listener receives local start
        /// times. The damage amount is subtracted from hp and mp is left unchanged.
        /// </summary>
        void IBattleListener.DamageApplied(HitInfo hit) {
            _log.Debug("DamageApplied({0})", hit);
            var bob = FindObject(hit.Victim);
            if(bob != null) {
                if(hit.Effects != null) {
                    for(int i = 0; i != hit.Effects.Count; ++i) {
                        var effect = hit.Effects[i];
                        effect.StartTime = FixTime(effect.StartTime);
                        hit.Effects[i] = effect;
                        bob.Effects.Add(effect, true);
                    }
                }
                bob.AddBars(-hit.Damage.Amount, 0, BarsChangeReason.Damage);
                Listener.DamageApplied(hit);
            }
        }

        void IBattleListener.BonusPicked(ObjectId id, int index, Bonus bonus) {
            Listener.BonusPicked(id, index, bonus);
        }

        void IBattleListener.BonusRecovered(int index) {
            Bonuses.Recovered(index);
            Listener.BonusRecovered(index);
        }

        /// <summary>
        /// Events for the current user are ignored entirely, because ClientBattleActions.UseAbility
        /// has already applied and reported that ability locally.
        /// </summary>
        void IBattleListener.AbilityUsed(ObjectId id, ShotInfo info) {
            if(_log.IsDebugEnabled) {
                _log.Debug("AbilityUsed({0}, {1})", id, info);
            }
            if(id != User.Id) {
                info.Time = FixTime(info.Time);
                var ship = FindShip(id);
                if(ship != null) {
                    ship.AbilityUsed(info);
                    var shot = ship.CreateShot(info);
                    if(shot != null) {
                        shot.Tick(false, DateTime.UtcNow);
                    }
                }
                ApplyHits(info.Hits);
                Listener.AbilityUsed(id, info);
            }
        }

        void IBattleListener.UseAbilityFailed(ObjectId id, AbilityId ability, int shellId)
        {
            var ship = FindShip(id);
            if(ship != null) {
                ship.UseAbilityFailed(ability, shellId);
            }
            Listener.UseAbilityFailed(id, ability, shellId);
        }

        void IBattleListener.BarsChanged(ObjectId id, float deltaHp, float deltaMp, BarsChangeReason reason) {
            var obj = FindObject(id);
            if(obj != null) {
                obj.AddBars(deltaHp, deltaMp, reason);
            }
        }

        void IBattleListener.EffectAdded(ObjectId id, Effect effect) {
            if(_log.IsDebugEnabled) {
                _log.Debug("EffectAdded({0}, {1})", id, effect);
            }
            effect.StartTime = FixTime(effect.StartTime);
            var obj = FindObject(id);
            if(obj != null) {
                obj.Effects.Add(effect, true);
            }
        }

        void IBattleListener.EffectRemoved(ObjectId id, EffectId effectId) {
            _log.Info("EffectRemoved({0}, {1})", id, effectId);
            var obj = FindObject(id);
            if(obj != null) {
                obj.Effects.Remove(effectId);
            }
        }

        /// <summary>
        /// The ship's RespawnTime is stored in local time, which RespawnDelay relies on.
        /// ForceRespawnCost changes only when the victim is the current user.
        /// </summary>
        void IBattleListener.Died(ObjectId victimId, ObjectId actorId, DateTime respawnTime, Cost forceRespawnCost) {
            var obj = FindObject(victimId);
            var ship = obj as BattleShip;
            if(ship != null) {
                ship.RespawnTime = FixTime(respawnTime);
            }
            Listener.Died(victimId, actorId, respawnTime, forceRespawnCost);
            if(victimId == User.Id) {
                ForceRespawnCost = forceRespawnCost;
            }
        }

        void IBattleListener.Collision(ObjectId id1, ObjectId id2, float force) {
            Listener.Collision(id1, id2, force);
        }

        /// <summary>
        /// A rocketId of 0 removes no shot. The hits are still applied and Listener receives the
        /// converted time.
        /// </summary>
        void IBattleListener.Explosion(ObjectId objectId, int rocketId, ObjectId victim, DateTime time, System.Collections.Generic.IList<HitInfo> hits) {
            var obj = FindObject(objectId);
            if(obj != null && rocketId != 0) {
                obj.RemoveShot(rocketId);
            }
            ApplyHits(hits);
            Listener.Explosion(objectId, rocketId, victim, FixTime(time), hits);
        }

        void IBattleListener.ShellExplosion(ObjectId playerId, int shellId, Vector3Net pos) {
            Listener.ShellExplosion(playerId, shellId, pos);
        }

        void IBattleListener.BotStateChanged(ObjectId id, TowerState state) {
            _log.Debug("BotStateChanged({0}, {1})", id, state);
            var bot = FindObject(id) as BattleMob;
            if(bot != null) {
                bot.ChangeState(state);
            }
        }

        void IBattleListener.Finished() {
            _log.Info("Finished()");
            Listener.Finished();
        }

        void IBattleListener.WeaponTypeChanged(ObjectId id, WeaponType weaponType) {
            _log.Info("WeaponTypeChanged({0}, {1})", id, weaponType);
            var ship = FindShip(id);
            if(ship != null) {
                ship.Ship.WeaponType = weaponType;
            }
            Listener.WeaponTypeChanged(id, weaponType);
        }

        #endregion

        #region IBattle

        public int CountShots {
            get { return _shotSerial; }
        }

        public Cost ForceRespawnCost { get; private set; }

        /// <summary>
        /// Time left until Me respawns, clamped at zero. A respawn time 3 s ahead gives 3 s, a past
        /// one gives zero, and zero is also returned while Me is null.
        /// </summary>
        public TimeSpan RespawnDelay {
            get {
                var delay = TimeSpan.Zero;
                if(Me != null) {
                    delay = Me.RespawnTime - DateTime.UtcNow;
                    if(delay < TimeSpan.Zero) {
                        delay = TimeSpan.Zero;
                    }
                }
                return delay;
            }
        }

        #endregion

        #region IBattleEvents

        void IBattleEvents.InitialState(byte[] unavailableBonuses) {
            Bonuses.ApplyUnavailable(unavailableBonuses);
        }

        /// <summary>
        /// Accumulates ping samples between flushes; _counter counts the samples since the last
        /// flush.
        /// </summary>
        private StringBuilder _pingbuf = new StringBuilder();
        private int _counter;

        /// <summary>
        /// Appends "(leg1,leg2,total)" in milliseconds: send to server stamp, server stamp to
        /// receipt, and the round trip. For example, sent at t, stamped at t+40 and received at
        /// t+90 gives "(40,50,90)". The buffer is logged and cleared after more than 50 samples, or
        /// at once when a round trip exceeds 100 ms.
        /// </summary>
        void IBattleEvents.BattlePing(DateTime when, DateTime serverTime) {
            var time = DateTime.UtcNow;
            var total = (int)((time - when).TotalMilliseconds);
            _pingbuf.Append("(")
                .Append((int)((serverTime - when).TotalMilliseconds)).Append(",")
                .Append((int)((time - serverTime).TotalMilliseconds)).Append(",")
                .Append(total)
                .Append(")");
            ++_counter;
            if(_counter > 50 || total > 100) {
                DebugLog.Log.Info("(leg1, leg2, total): {0}", _pingbuf);
                _pingbuf = new StringBuilder();
                _counter = 0;
            }
        }

        void IBugReporter.Report(string message) {
            _log.Warn(message);
        }

        #endregion

        /// <summary>
        /// Creates a mob locally with a generated id and no master, and registers it without
        /// notifying Listener. Only TutorialHelicopter gets a damage value, 2 of cannon type.
        /// </summary>
        public BattleMob AddPrecreatedBot(BotType botType, Vector3Net pos)
        {
            var info = new MobInfo {
                Id = GenerateBotId(),
                MasterId = ObjectId.None,
                Type = botType,
            };
            if(botType == BotType.TutorialHelicopter) {
                info.Damage = new Damage(2, DamageType.Cannon, false);
            }
            var bot = new BattleMob(this, info);
            RegisterObject(bot);

            return bot;
        }

        public int NextShotId() {
            return ++_shotSerial;
        }

        /// <summary>
        /// Does not register the ship; callers must call RegisterObject. A ship with the user's id
        /// gets passive effects as of now and replaces Me.
        /// </summary>
        internal BattleShip CreateBattleShip(PlayerInfo info) {
            var ship = new BattleShip(this, info, this);
            if(ship.Id == User.Id) {
                AddPassiveEffects(ship, DateTime.UtcNow);
                Me = ship;
            }
            return ship;
        }

        /// <summary>
        /// Converts a server timestamp to local time using the offset known to the pinger.
        /// </summary>
        private DateTime FixTime(DateTime time) {
            return ServerDeltaProviderUtils.ServerToLocal(_pinger, time);
        }

        /// <summary>
        /// Select is deferred, so the effect start times are converted each time state.Effects is
        /// enumerated, not here.
        /// </summary>
        private void FixTime(ref ObjectState state) {
            state.Position.Time = FixTime(state.Position.Time);
            state.Effects = state.Effects.Select(effect => {
                effect.StartTime = FixTime(effect.StartTime);
                return effect;
            });
        }

        /// <summary>
        /// Goes through the explicit IBattleListener implementation of DamageApplied, which is why
        /// this is cast to the interface. A null list is ignored.
        /// </summary>
        private void ApplyHits(System.Collections.Generic.IEnumerable<HitInfo> hits) {
            if(hits != null) {
                IBattleListener listener = this;
                foreach(var hit in hits) {
                    listener.DamageApplied(hit);
                }
            }
        }
    }
}

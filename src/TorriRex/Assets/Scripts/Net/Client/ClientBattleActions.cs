/*
 * Wraps another IBattleActions for the local player's outgoing actions. Shots and abilities are
 * first applied to Me locally using the caller's time, then the time is converted with _fixTime
 * and the call is forwarded to _impl. The other actions pass through unchanged, except Position,
 * whose time is also converted.
 */
using System;
using Common.Geometry;
using Common.Nexus;
using TorriRex.Model.Battle;
using TorriRex.Model.Types;

namespace TorriRex.Client.Net {
    public class ClientBattleActions : IBattleActions {

        private readonly ClientBattle _battle;
        private readonly IBattleActions _impl;
        /// <summary>
        /// Conversion supplied by the creator and applied to every outgoing timestamp.
        /// </summary>
        private readonly Func<DateTime, DateTime> _fixTime;

        public ClientBattleActions(ClientBattle battle, IBattleActions impl, Func<DateTime, DateTime> fixTime) {
            _battle = battle;
            _impl = impl;
            _fixTime = fixTime;
        }

        /// <summary>
        /// Requires _battle.Me to be non-null. The cooldown and the local rocket use the
        /// unconverted time, so conversion must come after them; shots by other actors are only
        /// forwarded.
        /// </summary>
        public void Shot(ShotInfo info) {
            var ship = _battle.Me;
            if(info.ActorId == ship.Id) {
                ship.SetWeaponCooldownState(info.WeaponType, info.Time);
                var rocket = ship.CreateRocket(info);
                if(rocket != null) {
                    rocket.Tick(false, info.Time);
                }
            }
            info.Time = FixTime(info.Time);
            _impl.Shot(info);
        }

        public void Hit(HitInfo hitInfo) {
            _impl.Hit(hitInfo);
        }

        /// <summary>
        /// When the ability is not Ready, nothing is applied locally or sent. Listener is notified
        /// here because ClientBattle ignores the server's AbilityUsed event for the local user.
        /// </summary>
        public void UseAbility(ShotInfo info) {
            var ship = _battle.Me;
            if(ship.AbilityState(info.AbilityId, info.Time) == AbilityState.Ready) {
                _battle.Listener.AbilityUsed(ship.Id, info);
                ship.AbilityUsed(info);
                var shot = ship.CreateShot(info);
                if(shot != null) {
                    shot.Tick(false, info.Time);
                }
                info.Time = FixTime(info.Time);
                _impl.UseAbility(info);
            }
        }

        public void AbilityHit(HitInfo info) {
            _impl.AbilityHit(info);
        }

        public void Position(ObjectPosition position) {
            position.Time = FixTime(position.Time);
            _impl.Position(position);
        }

        public void Move(MoveType type) {
            _impl.Move(type);
        }

        public void Collision(ObjectId anotherPlayerId, float force) {
            _impl.Collision(anotherPlayerId, force);
        }

        public void ShellExplosion(int shellId, Vector3Net pos) {
            _impl.ShellExplosion(shellId, pos);
        }

        public void ConsumeMp(float mp, BarsChangeReason reason) {
            _impl.ConsumeMp(mp, reason);
        }

        public void BotChangeState(ObjectId id, TowerState state) {
            _impl.BotChangeState(id, state);
        }

        public void ChangeWeaponType(WeaponType weaponType) {
            _impl.ChangeWeaponType(weaponType);
        }

        private DateTime FixTime(DateTime input) {
            return _fixTime(input);
        }

    }
}

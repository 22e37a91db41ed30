/*
 * Serializes battle records and fans out IBattleActions calls. BattleActionsIo writes each record
 * field by field, with nested writers: a shot carries an array of hits, and each hit carries its
 * damage and a list of effects. BattleActionsTee forwards each IBattleActions call to two
 * implementations in a fixed order.
 */
namespace TorriRex.Model.Battle.RPC {
    using TorriRex.Common.Net;
    using TorriRex.Model;
    using TorriRex.Model.Config;
    using System;
    using TorriRex.Model.Types;
    using System.Collections.Generic;
    using global::Common.Nexus;
    using global::Common.Geometry;
    
    public sealed class BattleActionsIo {
        public static void WriteVector3Net(ByteWriter data, Vector3Net value) {
            Vector3NetUtils.WriteVector3Net(data, value);
        }
        /// <summary>
        /// Damage layout is Amount as a float, Type as its integer value, then IsCrit as a bool. A
        /// reader must take the fields in this order.
        /// </summary>
        public static void WriteDamage(ByteWriter data, Damage value) {
            data.WriteFloat(value.Amount);
            data.Write7BitEncodedInt(((Int32)(value.Type)));
            data.WriteBool(value.IsCrit);
        }
        /// <summary>
        /// Effect layout is Id as an integer, Amount as a float, StartTime, then Duration.
        /// </summary>
        public static void WriteEffect(ByteWriter data, Effect value) {
            data.Write7BitEncodedInt(((Int32)(value.Id)));
            data.WriteFloat(value.Amount);
            ByteWriterUtils.WriteDateTime(data, value.StartTime);
            ByteWriterUtils.WriteTimeSpan(data, value.Duration);
        }
        /// <summary>
        /// Writes the fixed fields first, with WriteDamage inline after Distance, and the
        /// variable-length Effects list last, so the size of a hit depends on how many effects it
        /// has.
        /// </summary>
        public static void WriteHitInfo(ByteWriter data, HitInfo value) {
            data.Write7BitEncodedInt(((Int32)(value.AbilityId)));
            ObjectIdUtils.WriteObjectId(data, value.Actor);
            ObjectIdUtils.WriteObjectId(data, value.Victim);
            data.Write7BitEncodedInt(value.ShootId);
            data.WriteFloat(value.Distance);
            WriteDamage(data, value.Damage);
            data.WriteList(value.Effects, new Action<ByteWriter, Effect>(WriteEffect));
        }
        /// <summary>
        /// TargetPos goes through WriteNullable, so a shot with no target position can still be
        /// written. Hits is cast to IList&lt;HitInfo&gt; for WriteArray, and each element is
        /// written by WriteHitInfo, including its nested effects.
        /// </summary>
        public static void WriteShotInfo(ByteWriter data, ShotInfo value) {
            ObjectIdUtils.WriteObjectId(data, value.ActorId);
            data.Write7BitEncodedInt(((Int32)(value.AbilityId)));
            data.Write7BitEncodedInt(((Int32)(value.WeaponType)));
            data.Write7BitEncodedInt(value.Level);
            QuaternionNetUtils.WriteQuaternionNet(data, value.GunRotation);
            ObjectIdUtils.WriteObjectId(data, value.Target);
            ByteWriterUtils.WriteNullable(data, value.TargetPos, new Action<ByteWriter, Vector3Net>(WriteVector3Net));
            data.Write7BitEncodedInt(value.Id);
            data.WriteFloat(value.Param);
            ByteWriterUtils.WriteDateTime(data, value.Time);
            data.WriteArray((IList<HitInfo>)value.Hits, new Action<ByteWriter, HitInfo>(WriteHitInfo));
        }
        /// <summary>
        /// Writes Id, Position, Rotation and GunRotation, then Time. Both rotations use the same
        /// quaternion writer, so only their order tells them apart.
        /// </summary>
        public static void WriteObjectPosition(ByteWriter data, ObjectPosition value) {
            ObjectIdUtils.WriteObjectId(data, value.Id);
            Vector3NetUtils.WriteVector3Net(data, value.Position);
            QuaternionNetUtils.WriteQuaternionNet(data, value.Rotation);
            QuaternionNetUtils.WriteQuaternionNet(data, value.GunRotation);
            ByteWriterUtils.WriteDateTime(data, value.Time);
        }
    }
    
    /// <summary>
    /// Forwards each IBattleActions call to pipe1 and then pipe2 with the same arguments. If pipe1
    /// throws, pipe2 does not receive that call.
    /// </summary>
    public sealed class BattleActionsTee : IBattleActions {
        private IBattleActions _pipe1;
        private IBattleActions _pipe2;
        public BattleActionsTee(IBattleActions pipe1, IBattleActions pipe2) {
            _pipe1 = pipe1;
            _pipe2 = pipe2;
        }
        public static BattleActionsTee Instantiate(IBattleActions pipe1, IBattleActions pipe2) {
            return new BattleActionsTee(pipe1, pipe2);
        }
        public void Shot(ShotInfo info) {
            _pipe1.Shot(info);
            _pipe2.Shot(info);
        }
        public void Hit(HitInfo hitInfo) {
            _pipe1.Hit(hitInfo);
            _pipe2.Hit(hitInfo);
        }
        public void UseAbility(ShotInfo info) {
            _pipe1.UseAbility(info);
            _pipe2.UseAbility(info);
        }
        public void AbilityHit(HitInfo info) {
            _pipe1.AbilityHit(info);
            _pipe2.AbilityHit(info);
        }
        public void Position(ObjectPosition position) {
            _pipe1.Position(position);
            _pipe2.Position(position);
        }
        public void Move(MoveType type) {
            _pipe1.Move(type);
            _pipe2.Move(type);
        }
        public void Collision(ObjectId anotherPlayerId, float force) {
            _pipe1.Collision(anotherPlayerId, force);
            _pipe2.Collision(anotherPlayerId, force);
        }
        public void ShellExplosion(int shellId, Vector3Net pos) {
            _pipe1.ShellExplosion(shellId, pos);
            _pipe2.ShellExplosion(shellId, pos);
        }
        public void ConsumeMp(float mp, BarsChangeReason reason) {
            _pipe1.ConsumeMp(mp, reason);
            _pipe2.ConsumeMp(mp, reason);
        }
        public void BotChangeState(ObjectId id, TowerState state) {
            _pipe1.BotChangeState(id, state);
            _pipe2.BotChangeState(id, state);
        }
        public void ChangeWeaponType(TorriRex.Model.Types.WeaponType weaponType) {
            _pipe1.ChangeWeaponType(weaponType);
            _pipe2.ChangeWeaponType(weaponType);
        }
    }
}

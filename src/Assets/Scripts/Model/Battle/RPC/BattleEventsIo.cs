/*
 * Decodes battle data structures from a ByteReader, with one static reader per type, each building
 * a fresh object and filling its fields in a fixed order. Composite readers call the smaller ones.
 * ReadShotInfo reads an array of hits through ReadHitInfo, which reads a Damage through ReadDamage
 * and a list of effects through ReadEffect. ReadObjectState begins with a full ReadObjectPosition.
 * Reads are positional, so reading one field out of order misaligns every value after it.
 */
using System;

namespace TorriRex.Model.Battle.RPC
{
	using global::Common.Nexus;
	using global::Common.Geometry;
	using Config;
	using Types;
	using TorriRex.Common.Net;

	public sealed class BattleEventsIo
	{
		public static ObjectPosition ReadObjectPosition(ByteReader data)
		{
			var obj = new ObjectPosition();
			obj.Id = ObjectIdUtils.ReadObjectId(data);
			obj.Position = Vector3NetUtils.ReadVector3Net(data);
			obj.Rotation = QuaternionNetUtils.ReadQuaternionNet(data);
			obj.GunRotation = QuaternionNetUtils.ReadQuaternionNet(data);
			obj.Time = ByteReaderUtils.ReadDateTime(data);
			return obj;
		}

		public static Effect ReadEffect(ByteReader data)
		{
			var obj = new Effect();
			obj.Id = (EffectId)data.Read7BitEncodedInt();
			obj.Amount = ByteReaderUtils.ReadFloat(data);
			obj.StartTime = ByteReaderUtils.ReadDateTime(data);
			obj.Duration = ByteReaderUtils.ReadTimeSpan(data);
			return obj;
		}

		public static ObjectState ReadObjectState(ByteReader data)
		{
			var obj = new ObjectState();
			obj.Position = ReadObjectPosition(data);
			obj.Hp = ByteReaderUtils.ReadFloat(data);
			obj.Mp = ByteReaderUtils.ReadFloat(data);
			// The collection readers differ per field: Enumerable here, List in ReadHitInfo, Array
			// in ReadShotInfo. Swapping one changes the collection type that is produced.
			obj.Effects = ByteReaderUtils.ReadEnumerable<Effect>(data, ReadEffect);
			return obj;
		}

		public static Damage ReadDamage(ByteReader data)
		{
			var obj = new Damage();
			obj.Amount = ByteReaderUtils.ReadFloat(data);
			// The cast through byte keeps only the low 8 bits of the decoded int, so DamageType
			// values must lie in 0–255; a sent value of 300 would arrive as 44.
			obj.Type = (DamageType)(byte)data.Read7BitEncodedInt();
			obj.IsCrit = ByteReaderUtils.ReadBool(data);
			return obj;
		}

		public static MobInfo ReadMobInfo(ByteReader data)
		{
			var obj = new MobInfo();
			obj.Id = ObjectIdUtils.ReadObjectId(data);
			obj.MasterId = ObjectIdUtils.ReadObjectId(data);
			obj.Type = (BotType)data.Read7BitEncodedInt();
			obj.CreationPos = Vector3NetUtils.ReadVector3Net(data);
			// This is the read side of the (byte) cast in BattleActionsProxy.BotChangeState;
			// TowerState travels as a byte-sized 7-bit int.
			obj.State = (TowerState)(byte)data.Read7BitEncodedInt();
			// MaxHp is an integer on the wire, while ObjectState's Hp is read as a float.
			obj.MaxHp = data.Read7BitEncodedInt();
			obj.Damage = ReadDamage(data);
			return obj;
		}

		/// <summary>
		/// A thin forwarder that gives ReadShotInfo's ReadNullable call a reader defined in this
		/// class, shaped like the other readers.
		/// </summary>
		public static Vector3Net ReadVector3Net(ByteReader data)
		{
			return Vector3NetUtils.ReadVector3Net(data);
		}

		public static HitInfo ReadHitInfo(ByteReader data)
		{
			var obj = new HitInfo();
			obj.AbilityId = (AbilityId)data.Read7BitEncodedInt();
			obj.Actor = ObjectIdUtils.ReadObjectId(data);
			obj.Victim = ObjectIdUtils.ReadObjectId(data);
			obj.ShootId = data.Read7BitEncodedInt();
			obj.Distance = ByteReaderUtils.ReadFloat(data);
			obj.Damage = ReadDamage(data);
			obj.Effects = ByteReaderUtils.ReadList<Effect>(data, ReadEffect);
			return obj;
		}

		public static ShotInfo ReadShotInfo(ByteReader data)
		{
			var obj = new ShotInfo();
			obj.ActorId = ObjectIdUtils.ReadObjectId(data);
			obj.AbilityId = (AbilityId)data.Read7BitEncodedInt();
			obj.WeaponType = (WeaponType)data.Read7BitEncodedInt();
			obj.Level = data.Read7BitEncodedInt();
			obj.GunRotation = QuaternionNetUtils.ReadQuaternionNet(data);
			obj.Target = ObjectIdUtils.ReadObjectId(data);
			obj.TargetPos = ByteReaderUtils.ReadNullable<Vector3Net>(data, ReadVector3Net);
			obj.Id = data.Read7BitEncodedInt();
			obj.Param = ByteReaderUtils.ReadFloat(data);
			obj.Time = ByteReaderUtils.ReadDateTime(data);
			// Each hit is a full HitInfo with its own Damage and effect list, so a shot's payload
			// grows with the number of hits and with the effects on each hit.
			obj.Hits = ByteReaderUtils.ReadArray<HitInfo>(data, ReadHitInfo);
			return obj;
		}

		public static Bonus ReadBonus(ByteReader data)
		{
			var obj = new Bonus();
			obj.Type = (BonusType)data.Read7BitEncodedInt();
			obj.Position = Vector3NetUtils.ReadVector3Net(data);
			return obj;
		}
	} // class BattleEventsIo
} // namespace TorriRex.Model.Battle.RPC

/*
 * Decodes room and battle payloads from a ByteReader into model objects, reading each field in a
 * fixed sequence, so the order of the assignments is the wire format and reordering them breaks
 * decoding. Composite records build on simpler ones: GameStatistic reads an array of
 * BattleStatsShort entries through ByteReaderUtils.ReadArray, and RoomInfo reads an array of
 * RoomMemberInfo the same way. Every reader is static, and the instance constructor holds no
 * state.
 */
using TorriRex.Model;
using TorriRex.Model.Battle;
using TorriRex.Model.Config;
using Common.Nexus;

namespace TorriRex.Common.Net.RPC {
public sealed class RoomEventsIo
{
    
 public RoomEventsIo() 
 {
 }

public static JoinRoomData ReadJoinRoomData(ByteReader data)
{
	return new JoinRoomData() {
	Id = ObjectIdUtils.ReadObjectId(data),
	Scene = (GameScene)((byte)data.Read7BitEncodedInt()),
	EndTime = ByteReaderUtils.ReadDateTime(data),
	CurrentState = (CombatState)data.Read7BitEncodedInt(),

	};

}

public static BattleStatsShort ReadBattleStatsShort(ByteReader data)
{
	return new BattleStatsShort() {
	KillCount = data.Read7BitEncodedInt(),
	DeathCount = data.Read7BitEncodedInt(),
	DamageDealt = ByteReaderUtils.ReadFloat(data),
	Id = ObjectIdUtils.ReadObjectId(data),
	Ship = (ShipId)data.Read7BitEncodedInt(),
	Nick = data.ReadString(),
	MoneyEarned = data.Read7BitEncodedInt(),
	StarsEarned = data.Read7BitEncodedInt(),
	CanChangeRoom = ByteReaderUtils.ReadBool(data),

	};

}
/// <summary>
/// Fills an existing instance in the same field order as the allocating overload above, and the two
/// orders must stay identical.
/// </summary>
public static void ReadBattleStatsShort(ByteReader data, BattleStatsShort result)
{
	result.KillCount = data.Read7BitEncodedInt();
	result.DeathCount = data.Read7BitEncodedInt();
	result.DamageDealt = ByteReaderUtils.ReadFloat(data);
	result.Id = ObjectIdUtils.ReadObjectId(data);
	result.Ship = (ShipId)data.Read7BitEncodedInt();
	result.Nick = data.ReadString();
	result.MoneyEarned = data.Read7BitEncodedInt();
	result.StarsEarned = data.Read7BitEncodedInt();
	result.CanChangeRoom = ByteReaderUtils.ReadBool(data);

}

/// <summary>
/// The player array comes first and the end time second, so the reader is positioned after the last
/// player entry when StateEndTime is read.
/// </summary>
public static GameStatistic ReadGameStatistic(ByteReader data)
{
	return new GameStatistic() {
	PlayersStat = ByteReaderUtils.ReadArray<BattleStatsShort>(data, ReadBattleStatsShort),
	StateEndTime = ByteReaderUtils.ReadDateTime(data),

	};

}

public static RoomMemberInfo ReadRoomMemberInfo(ByteReader data)
{
	return new RoomMemberInfo() {
	Rating = data.Read7BitEncodedInt(),
	Ship = (ShipId)data.Read7BitEncodedInt(),

	};

}

public static RoomInfo ReadRoomInfo(ByteReader data)
{
	return new RoomInfo() {
	Members = ByteReaderUtils.ReadArray<RoomMemberInfo>(data, ReadRoomMemberInfo),

	};

}


}
}

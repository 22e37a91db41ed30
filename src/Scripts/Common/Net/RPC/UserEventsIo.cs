/*
 * Static readers that decode user-event records from a ByteReader and adapt single values to the
 * element-reader shape used by ByteReaderUtils.ReadArray.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
namespace TorriRex.Common.Net.RPC
{
	public sealed class UserEventsIo
	{
		public UserEventsIo(
			)
		{}

		public static RewardElement ReadRewardElement(ByteReader data)
		{
			return new RewardElement() {
				Type = (RewardElementType)data.Read7BitEncodedInt(),
				Count = data.Read7BitEncodedInt()
			}
			;
		}
		/// <summary>
		/// Reads the ship id, then a counted array of elements, each one a type followed by a
		/// count.
		/// </summary>
		public static Reward ReadReward(ByteReader data)
		{
			return new Reward() {
				ShipId = (ShipId)data.Read7BitEncodedInt(),
				Rewards = ByteReaderUtils.ReadArray<RewardElement>(data,ReadRewardElement)
			}
			;
		}
		public static GameScene ReadGameScene(ByteReader data)
		{
			return (GameScene)data.Read7BitEncodedInt();
		}
		public static bool ReadBoolean(ByteReader data)
		{
			return ByteReaderUtils.ReadBool(data);
		}
	}
}

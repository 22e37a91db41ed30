/*
 * Registers a write and read handler per user block with the block serializer, passing this
 * format's signature and version. Writers always emit the current layout. Readers receive the
 * version the block was stored with and branch on it to skip or read fields from older layouts, so
 * read order must match write order. One handler pair serves a whole range of ship blocks, and the
 * block number identifies the ship. The supplied time fixer is passed to the daily bonus reader.
 */
using System;
using Common.Nexus;
using Common.Nexus.LogServer;
using Common.Objects;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;

namespace TorriRex.Model
{
	public class UserSerialization : BlockSerialization<User, UserBlock>
	{
		private const int Signature = 1768620964;
		private const int Version = 12;
		
		private readonly Func<DateTime, DateTime> _fixTime;
		
		public UserSerialization(LogMaker.Factory logFactory, Func<DateTime, DateTime> fixTime) : base(logFactory, Signature, Version, true)
		{
			_fixTime = fixTime;
			
			BlockHandler(UserBlock.Info, WriteInfo, ReadInfo);
			BlockHandler(UserBlock.GamePlay, WriteGamePlay, ReadGamePlay);
			BlockHandler(UserBlock.Wallet, WriteWallet, ReadWallet);
			BlockHandler(UserBlock.Chat, WriteChat, ReadChat);
			BlockHandler(UserBlock.Achieves, WriteAchieves, ReadAchieves);
			// The ship handlers cover every block from ShipFirst to ShipLast.
			BlockHandlers(UserBlock.ShipFirst, UserBlock.ShipLast, WriteShip, ReadShip);
		}

		// CSharpFileForm ignore start
		
		private static void ReadInfo(User user, int block, int version, ByteReader reader)
		{
			user.NickName = reader.ReadString();
			// Blocks older than version 5 store an extra number between nickname and rank. It is
			// read and dropped to keep the stream aligned.
			if (version < 5) reader.Read7BitEncodedInt();
			user.Rank = reader.Read7BitEncodedInt();
		}
		
		private static bool WriteInfo(User user, int block, ByteWriter writer)
		{
			writer.WriteString(user.NickName);
			writer.Write7BitEncodedInt(user.Rank);
			return true;
		}
		
		private void ReadGamePlay(User user, int block, int version, ByteReader reader)
		{
			user.PremiumEnd = reader.ReadDateTime();
			user.CurrentShipId = (ShipId)reader.Read7BitEncodedInt();
			user.TutorialStage = (TutorialState)reader.Read7BitEncodedInt();
			user.Ships.ShipSlotsCount = reader.Read7BitEncodedInt();
			
			// Only version 2 stored an extra int array here, so it is skipped. Journal data exists
			// from version 3, the daily bonus from version 4 and the login removal list from
			// version 11. Older blocks leave those fields as they were.
			if (version == 2)
			{
				reader.ReadArray(r => r.Read7BitEncodedInt());
			}
			
			if (version >= 3)
			{
				user.Journal.Read(version, reader);
			}
			
			if (version >= 4)
			{
				user.DailyBonus.Read(reader, version, _fixTime);
			}
			
			if (version >= 11)
				reader.ReadInt64SWithLen(user.EventsToRemoveOnLogin);
		}
		
		private static bool WriteGamePlay(User user, int block, ByteWriter writer)
		{
			writer.WriteDateTime(user.PremiumEnd);
			writer.Write7BitEncodedInt((int)user.CurrentShipId);
			writer.Write7BitEncodedInt((int)user.TutorialStage);
			writer.Write7BitEncodedInt(user.Ships.ShipSlotsCount);
			
			user.Journal.Write(writer);
			user.DailyBonus.Write(writer);
			
			writer.WriteInt64SWithLen(user.EventsToRemoveOnLogin);
			
			return true;
		}
		
		private void ReadWallet(User user, int block, int version, ByteReader reader)
		{
			user.Wallet.SetMoney(CostUtils.ReadCost(reader));
			// Before version 6 a second Cost followed, which is read and discarded. Payments exist
			// from version 7. Older blocks keep the wallet's current payment list.
			if (version < 6)
			{
				CostUtils.ReadCost(reader);
			}

			if (version >= 7)
			{
				var payments = reader.ReadEnumerable(PaymentIo.ReadPayment);
				user.Wallet.SetPayments(payments);
			}
		}
		
		private bool WriteWallet(User user, int block, ByteWriter writer)
		{
			writer.WriteCost(user.Wallet.Money);
			writer.WriteEnumerable(user.Wallet.Payments, PaymentIo.WritePayment);
			return true;
		}
		
		private static void ReadChat(User user, int block, int version, ByteReader reader)
		{
			// Chat receives whether the stored block predates the current Version.
			user.Chat.Load(version < Version, reader);
		}
		
		private static bool WriteChat(User user, int block, ByteWriter writer)
		{
			user.Chat.Save(writer);
			return true;
		}
		
		private static void ReadAchieves(User user, int block, int version, ByteReader reader)
		{
			user.Achieves.Read(reader);
		}
		
		private static bool WriteAchieves(User user, int block, ByteWriter writer)
		{
			user.Achieves.Write(writer);
			return true;
		}
		
		private static void ReadShip(User user, int block, int version, ByteReader reader)
		{
			// The ship id is the offset from ShipFirst: block ShipFirst + 2 is ship 2.
			var shipId = (ShipId)(block - (int)UserBlock.ShipFirst);
			user.Ships[shipId] = ShipUtils.ReadShip(reader);
		}
		
		private static bool WriteShip(User user, int block, ByteWriter writer)
		{
			var shipId = (ShipId)(block - (int)UserBlock.ShipFirst);
			var ship = user.Ships[shipId];
			// An empty ship slot writes nothing and returns false.
			if (ship != null)
			{
				ShipUtils.WriteShip(writer, ship);
				return true;
			}
			else
				return false;
		}
		
		// CSharpFileForm ignore end
	}
}

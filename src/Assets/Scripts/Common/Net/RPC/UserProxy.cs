/*
 * Turns each IUser call into a remote invocation. A method gets a writer from ThisThread.Writer()
 * and serializes its arguments in declaration order. It then hands the writer to the invoker with
 * a per-method code, the constant 4, and the target id. The codes run from 1 to 29 in the order
 * the methods are declared. The receiving side must decode each code with the same argument
 * layout, so reordering methods, codes or writes changes the wire format.
 */
using System;
using Common.Net;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TorriRex.Model.Protocol;

namespace TorriRex.Common.Net.RPC {
	public sealed class UserProxy : IUserBase, IUser {
		/// <summary>
		/// Receives every call. The proxy keeps no other state and returns nothing from any method.
		/// </summary>
		private IVoidInvoker _invoker;
		/// <summary>
		/// Passed unchanged with every invocation.
		/// </summary>
		private ObjectId _id;

		public UserProxy (IVoidInvoker invoker, ObjectId id) {
			_invoker = invoker;
			_id = id;
		}

		/// <summary>
		/// Factory wrapper over the constructor.
		/// </summary>
		public static UserProxy Instantiate (IVoidInvoker invoker, ObjectId id) {
			return new UserProxy(invoker, id);
		}

		/// <summary>
		/// Every method follows the same steps: fetch the writer, write the arguments, then invoke
		/// with its own code, here 1.
		/// </summary>
		public void EnterChat (int room) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(room);
			_invoker.Invoke(1, 4, _id, writer);
		}

		/// <summary>
		/// ObjectId and DateTime use dedicated writer methods, so their byte layout is set by those
		/// methods.
		/// </summary>
		public void Mute (ObjectId victim, DateTime expires) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteObjectId(victim);
			writer.WriteDateTime(expires);
			_invoker.Invoke(2, 4, _id, writer);
		}

		public void SendComplaint (int command, ObjectId victim) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(command);
			writer.WriteObjectId(victim);
			_invoker.Invoke(3, 4, _id, writer);
		}

		/// <summary>
		/// NotificationData goes out through its own writer method as a single value.
		/// </summary>
		public void SetupNotification (NotificationData data) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteNotificationData(data);
			_invoker.Invoke(4, 4, _id, writer);
		}

		/// <summary>
		/// The enum goes first as an int, then the receipt string; the reader must take them in
		/// that order.
		/// </summary>
		public void Purchase (UserCredentialsType type, string receipt) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)type);
			writer.WriteString(receipt);
			_invoker.Invoke(5, 4, _id, writer);
		}

		/// <summary>
		/// Sends code 6 without writing any argument.
		/// </summary>
		public void RequestAchieves () {
			ByteWriter writer = ThisThread.Writer();
			_invoker.Invoke(6, 4, _id, writer);
		}

		public void GiveAchieveReward (AchieveId id) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)id);
			_invoker.Invoke(7, 4, _id, writer);
		}

		public void Login (DateTime localTime) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteDateTime(localTime);
			_invoker.Invoke(8, 4, _id, writer);
		}

		/// <summary>
		/// Writes three fields in order: the ship as an int, then the DateTime, then the TimeSpan.
		/// </summary>
		public void BuyRepair (ShipId shipId, DateTime when, TimeSpan serverDelta) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			writer.WriteDateTime(when);
			writer.WriteTimeSpan(serverDelta);
			_invoker.Invoke(9, 4, _id, writer);
		}

		public void BuyPremium (PremiumOffer offerType) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)offerType);
			_invoker.Invoke(10, 4, _id, writer);
		}

		/// <summary>
		/// The bool follows the ship int; the code is 11.
		/// </summary>
		public void BuyNewShip (ShipId shipId, bool buyForGold) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			writer.WriteBool(buyForGold);
			_invoker.Invoke(11, 4, _id, writer);
		}

		public void UpgradeAbility (ShipId shipId, AbilityId ability, bool buyForGold) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			writer.Write7BitEncodedInt((int)ability);
			writer.WriteBool(buyForGold);
			_invoker.Invoke(12, 4, _id, writer);
		}

		public void SaveHotKey (ShipId shipId, int entryId, short key) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			writer.Write7BitEncodedInt(entryId);
			// key uses WriteInt16, not the 7-bit form used for entryId just before it.
			writer.WriteInt16(key);
			_invoker.Invoke(13, 4, _id, writer);
		}

		public void ChangeNick (string newNick) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteString(newNick);
			_invoker.Invoke(14, 4, _id, writer);
		}

		public void ChangeWeaponType (WeaponType weaponType) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)weaponType);
			_invoker.Invoke(15, 4, _id, writer);
		}

		public void ChangeCurrentShip (ShipId shipId) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			_invoker.Invoke(16, 4, _id, writer);
		}

		public void UpgradeShip (ShipParameterType parameterType, ShipId shipId, bool buyForGold, int clientMoney) {
			ByteWriter writer = ThisThread.Writer();
			// If the enum holds values above 255, the byte cast keeps only the low eight bits, so
			// 258 would go out as 2.
			writer.Write7BitEncodedInt((int)(byte)parameterType);
			writer.Write7BitEncodedInt((int)shipId);
			writer.WriteBool(buyForGold);
			writer.Write7BitEncodedInt(clientMoney);
			_invoker.Invoke(17, 4, _id, writer);
		}

		/// <summary>
		/// Writes the ship, then the two abilities in the order given; the code is 18.
		/// </summary>
		public void ChangeAbilitiesOrder (ShipId shipId, AbilityId abil1, AbilityId abil2) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			writer.Write7BitEncodedInt((int)abil1);
			writer.Write7BitEncodedInt((int)abil2);
			_invoker.Invoke(18, 4, _id, writer);
		}

		public void BuyShipSlot () {
			ByteWriter writer = ThisThread.Writer();
			_invoker.Invoke(19, 4, _id, writer);
		}

		public void SellShip (ShipId shipId) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)shipId);
			_invoker.Invoke(20, 4, _id, writer);
		}

		public void ResetClient (string login) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteString(login);
			_invoker.Invoke(21, 4, _id, writer);
		}

		public void CompleteTutorialStage (TutorialState newState) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)newState);
			_invoker.Invoke(22, 4, _id, writer);
		}

		public void GiveReward (RewardReason reason, int param) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt((int)reason);
			writer.Write7BitEncodedInt(param);
			_invoker.Invoke(23, 4, _id, writer);
		}

		public void RequestForFriendsInGame (int[] friendIds) {
			ByteWriter writer = ThisThread.Writer();
			// The whole array is handed to a single writer call; the code is 24.
			writer.WriteInt32SWithLen(friendIds);
			_invoker.Invoke(24, 4, _id, writer);
		}

		public void RewindTutorial () {
			ByteWriter writer = ThisThread.Writer();
			_invoker.Invoke(25, 4, _id, writer);
		}

		public void GiveDailyBonus (int dayNowOnClient, int daysOnClient, int friends) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(dayNowOnClient);
			writer.Write7BitEncodedInt(daysOnClient);
			writer.Write7BitEncodedInt(friends);
			_invoker.Invoke(26, 4, _id, writer);
		}

		public void DetailedTutorialStage (int stage, byte platform) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(stage);
			// platform is written as one byte here, while Fps sends its platform as a 7-bit int.
			writer.WriteUInt8(platform);
			_invoker.Invoke(27, 4, _id, writer);
		}

		/// <summary>
		/// Writes two strings back to back, condition first.
		/// </summary>
		public void UserErr (string condition, string stackTrace) {
			ByteWriter writer = ThisThread.Writer();
			writer.WriteString(condition);
			writer.WriteString(stackTrace);
			_invoker.Invoke(28, 4, _id, writer);
		}

		/// <summary>
		/// Uses the last code, 29, and sends both values as 7-bit ints.
		/// </summary>
		public void Fps (int averageFps, int platform) {
			ByteWriter writer = ThisThread.Writer();
			writer.Write7BitEncodedInt(averageFps);
			writer.Write7BitEncodedInt(platform);
			_invoker.Invoke(29, 4, _id, writer);
		}
	}
}

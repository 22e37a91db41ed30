/*
 * Turns numbered user-event commands from a byte stream into calls on an IUserEvents
 * implementation. ObjectCommand looks up the command number in a static handler table. The
 * matching handler decodes its arguments in wire order, calls the implementation, and tells the
 * IReplyWaiter whether it succeeded. Exceptions of type InvokationException pass their result code
 * to the waiter; any other exception is reported as Unexpected. UserEventsIo and PaymentIo supply
 * the element and record readers the handlers use.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
namespace TorriRex.Common.Net.RPC
{
	public sealed class UserEventsHandler : ICommandHandler
	{
		private IUserEvents _impl;
		private ILogger _log;
		public UserEventsHandler(
			IUserEvents impl,
			ILogger log)
		{
			_impl = impl;
			_log = log;
		}
		/// <summary>
		/// Built once at type initialization and shared by every instance; indexed by command
		/// number.
		/// </summary>
		private static RouterType[] RoutingTable = CreateRouting();

		public static UserEventsHandler Instantiate(
			IUserEvents impl,
			ILogger log)
		{
			return new UserEventsHandler(
				impl:impl,
				log:log);
		}
		/// <summary>
		/// The whole payload is one Reward record, decoded by UserEventsIo.ReadReward.
		/// </summary>
		private static void AfterBattleReward(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var reward = UserEventsIo.ReadReward(
					data:data__);
				impl__.AfterBattleReward(
					reward:reward);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("AfterBattleReward failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "AfterBattleReward failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void RequestAchievesReply(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// The payload is passed on as a ByteView without further decoding here.
				var data = ByteViewUtils.ReadByteView(
					data__);
				impl__.RequestAchievesReply(
					data:data);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("RequestAchievesReply failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "RequestAchievesReply failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void LoginReply(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Two DateTimes and then a ByteView, read in that order; the sender must write
				// them in the same order.
				var localTime = ByteReaderUtils.ReadDateTime(
					data__);
				var serverTime = ByteReaderUtils.ReadDateTime(
					data__);
				var data = ByteViewUtils.ReadByteView(
					data__);
				impl__.LoginReply(
					localTime:localTime,
					serverTime:serverTime,
					data:data);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("LoginReply failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "LoginReply failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void UpdateUser(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var data = ByteViewUtils.ReadByteView(
					data__);
				impl__.UpdateUser(
					data:data);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("UpdateUser failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "UpdateUser failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void RequestForFriendsInGameReply(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Each array is read with its own count, so the three lengths come from the stream
				// independently of one another.
				var friendIds = ByteReaderUtils.ReadInt32SWithLen(
					data__);
				var scenes = ByteReaderUtils.ReadArray<GameScene>(
					data__,read:UserEventsIo.ReadGameScene);
				// ReadBoolean adapts ByteReaderUtils.ReadBool to the element-reader shape
				// ReadArray expects.
				var friendInPrivateRooms = ByteReaderUtils.ReadArray<bool>(
					data__,read:UserEventsIo.ReadBoolean);
				impl__.RequestForFriendsInGameReply(
					friendIds:friendIds,
					scenes:scenes,
					friendInPrivateRooms:friendInPrivateRooms);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("RequestForFriendsInGameReply failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "RequestForFriendsInGameReply failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void AchieveLevel(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Enum id first, then the level, both 7-bit encoded; the cast keeps whatever
				// number arrived.
				var id = (AchieveId)data__.Read7BitEncodedInt();
				var level = data__.Read7BitEncodedInt();
				impl__.AchieveLevel(
					id:id,
					level:level);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("AchieveLevel failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "AchieveLevel failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void ConfigItem(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Id then ByteView; the view's contents are left for the implementation to
				// interpret.
				var id = (ConfigItemId)data__.Read7BitEncodedInt();
				var view = ByteViewUtils.ReadByteView(
					data__);
				impl__.ConfigItem(
					id:id,
					view:view);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("ConfigItem failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "ConfigItem failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void Payment(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Decoding of the whole record is delegated to PaymentIo.
				var payment = PaymentIo.ReadPayment(
					data__);
				impl__.Payment(
					payment:payment);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("Payment failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "Payment failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void IncJournalCounter(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Counter id then value, both 7-bit encoded.
				var id = (UserJournalCounter)data__.Read7BitEncodedInt();
				var value = data__.Read7BitEncodedInt();
				impl__.IncJournalCounter(
					id:id,
					value:value);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("IncJournalCounter failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "IncJournalCounter failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void PurchaseProcessed(IUserEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// The payload is a single string.
				var order = data__.ReadString();
				impl__.PurchaseProcessed(
					order:order);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("PurchaseProcessed failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "PurchaseProcessed failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		/// <summary>
		/// Position equals command number. Slot 0 is null, so numbering starts at 1, and for
		/// example command 8 maps to Payment. Reordering renumbers later commands.
		/// </summary>
		private static RouterType[] CreateRouting()
		{
			return new RouterType[] {
				null,
				AfterBattleReward,
				RequestAchievesReply,
				LoginReply,
				UpdateUser,
				RequestForFriendsInGameReply,
				AchieveLevel,
				ConfigItem,
				Payment,
				IncJournalCounter,
				PurchaseProcessed
			}
			;
		}
		public delegate void RouterType(IUserEvents iface, ILogger log, IReplyWaiter waiter, ByteReader data);
		public void ObjectCommand(IReplyWaiter waiter, int command, ByteReader data)
		{
			// The table has 11 slots. Command 11 or above, any negative number, and command 0
			// (null slot) are all rejected with Unexpected.
			if (command < 0 || command >= RoutingTable.Length || RoutingTable[command] == null) {
				_log.Info("IUserEvents unknown command: {0}", command);
				waiter.Failed(InvokationResult.Unexpected, "Unknown command");
				return;
			}
			// Success and failure reporting happen inside the handler.
			RoutingTable[command](_impl, _log, waiter, data);
		}
	}
}

/*
 * Decodes incoming room-event commands from a byte stream and forwards each one to an IRoomEvents
 * implementation. ObjectCommand uses the command number as an index into a static table of
 * handlers, so the table order is the wire numbering. Each handler reads its arguments from the
 * ByteReader in a fixed order, then calls the implementation. It then reports to the IReplyWaiter:
 * Processed on success, Failed on any exception. The table is built once per type and shared by
 * all instances; only the implementation and logger differ per instance.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
namespace TorriRex.Common.Net.RPC
{
	public sealed class RoomEventsHandler : ICommandHandler
	{
		/// <summary>
		/// Target of every decoded call; the static handlers receive it as an argument rather than
		/// reading this field.
		/// </summary>
		private IRoomEvents _impl;
		private ILogger _log;
		public RoomEventsHandler(
			IRoomEvents impl,
			ILogger log)
		{
			_impl = impl;
			_log = log;
		}
		/// <summary>
		/// Static, so it is built once at type initialization and shared by every handler instance.
		/// </summary>
		private static RouterType[] RoutingTable = CreateRouting();

		/// <summary>
		/// Named-argument factory that only wraps the constructor.
		/// </summary>
		public static RoomEventsHandler Instantiate(
			IRoomEvents impl,
			ILogger log)
		{
			return new RoomEventsHandler(
				impl:impl,
				log:log);
		}
		/// <summary>
		/// Shape shared by every handler below: decode arguments, call the implementation, then
		/// Processed. Decode failures and implementation exceptions both land in the catch blocks,
		/// so the waiter gets exactly one outcome per command.
		/// </summary>
		private static void ChangeRoomReply(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Same payload layout as JoinRoomReply; both decode one JoinRoomData.
				var joinData = RoomEventsIo.ReadJoinRoomData(
					data:data__);
				impl__.ChangeRoomReply(
					joinData:joinData);
				// Reached only when both decoding and the implementation call returned without
				// throwing.
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				// An InvokationException carries its own result code, which is passed through to
				// the waiter unchanged and logged only at Info level.
				log__.Info("ChangeRoomReply failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				// Any other exception is logged as an error and reported with the generic
				// Unexpected result, hiding its message from the waiter.
				log__.Error(ex, "ChangeRoomReply failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void JoinRoomReply(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var joinData = RoomEventsIo.ReadJoinRoomData(
					data:data__);
				impl__.JoinRoomReply(
					joinData:joinData);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("JoinRoomReply failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "JoinRoomReply failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void FightCancelled(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// This command carries no arguments, so data__ is left unread.
				impl__.FightCancelled();
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("FightCancelled failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "FightCancelled failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void GameStats(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var stat = RoomEventsIo.ReadGameStatistic(
					data:data__);
				// The flag follows the statistic in the stream; swapping these reads would
				// misparse both values.
				var needCommit = ByteReaderUtils.ReadBool(
					data__);
				impl__.GameStats(
					stat:stat,
					needCommit:needCommit);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("GameStats failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "GameStats failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void Summary(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Same statistic layout as GameStats, but without the trailing flag.
				var stat = RoomEventsIo.ReadGameStatistic(
					data:data__);
				impl__.Summary(
					stat:stat);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("Summary failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "Summary failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void StartNewDeathmatchGame(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var time = ByteReaderUtils.ReadDateTime(
					data__);
				impl__.StartNewDeathmatchGame(
					time:time);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("StartNewDeathmatchGame failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "StartNewDeathmatchGame failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void Removed(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				impl__.Removed();
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("Removed failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "Removed failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void SetBreaking(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				var id = ObjectIdUtils.ReadObjectId(
					data__);
				// The enum cast keeps whatever number arrived in the stream.
				var ship = (ShipId)data__.Read7BitEncodedInt();
				var comeTime = ByteReaderUtils.ReadDateTime(
					data__);
				impl__.SetBreaking(
					id:id,
					ship:ship,
					comeTime:comeTime);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("SetBreaking failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "SetBreaking failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void RoomProgress(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// A 7-bit encoded count first, then a TimeSpan; the reads must keep this order.
				var progress = data__.Read7BitEncodedInt();
				var roomTime = ByteReaderUtils.ReadTimeSpan(
					data__);
				impl__.RoomProgress(
					progress:progress,
					roomTime:roomTime);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("RoomProgress failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "RoomProgress failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void RoomsCombined(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// ReadRoomInfo is applied once for each element the stream announces.
				var _rooms = ByteReaderUtils.ReadEnumerable<RoomInfo>(
					data__,read:RoomEventsIo.ReadRoomInfo);
				impl__.RoomsCombined(
					_rooms:_rooms);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("RoomsCombined failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "RoomsCombined failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void NoFightingBeforeRestart(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				impl__.NoFightingBeforeRestart();
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("NoFightingBeforeRestart failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "NoFightingBeforeRestart failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		private static void Pong(IRoomEvents impl__, ILogger log__, IReplyWaiter waiter__, ByteReader data__)
		{
			try {
				// Reads the index first, then two DateTimes in this order.
				var index = data__.Read7BitEncodedInt();
				var time = ByteReaderUtils.ReadDateTime(
					data__);
				var bounceTime = ByteReaderUtils.ReadDateTime(
					data__);
				impl__.Pong(
					index:index,
					time:time,
					bounceTime:bounceTime);
				waiter__.Processed();
			}
			catch (InvokationException ex) {
				log__.Info("Pong failed: {0}", ex);
				waiter__.Failed(ex.Result, ex.Message);
			}
			catch (Exception ex) {
				log__.Error(ex, "Pong failure");
				waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
			}
		}
		/// <summary>
		/// The array position is the command number. Slot 0 is null, so command 0 is rejected, and
		/// for example command 8 reaches SetBreaking. Inserting or reordering entries renumbers
		/// every later command.
		/// </summary>
		private static RouterType[] CreateRouting()
		{
			return new RouterType[] {
				null,
				ChangeRoomReply,
				JoinRoomReply,
				FightCancelled,
				GameStats,
				Summary,
				StartNewDeathmatchGame,
				Removed,
				SetBreaking,
				RoomProgress,
				RoomsCombined,
				NoFightingBeforeRestart,
				Pong
			}
			;
		}
		/// <summary>
		/// The one signature every table entry shares. The implementation is passed in explicitly
		/// because the handlers are static.
		/// </summary>
		public delegate void RouterType(IRoomEvents iface, ILogger log, IReplyWaiter waiter, ByteReader data);
		public void ObjectCommand(IReplyWaiter waiter, int command, ByteReader data)
		{
			// Rejects negative numbers, numbers past the table, and null slots. With 13 entries,
			// command 13 fails the length test and command 0 hits the null slot.
			if (command < 0 || command >= RoutingTable.Length || RoutingTable[command] == null) {
				_log.Info("IRoomEvents unknown command: {0}", command);
				waiter.Failed(InvokationResult.Unexpected, "Unknown command");
				return;
			}
			// The chosen handler alone reports to the waiter, so nothing further happens here.
			RoutingTable[command](_impl, _log, waiter, data);
		}
	}
}

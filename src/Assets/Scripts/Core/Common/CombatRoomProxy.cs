/*
 * Turns ICombatRoom calls into RPC invocations and duplicates them. CombatRoomProxy serializes
 * each call's arguments into the writer from ThisThread and passes the method number, channel type
 * 3 and the target object id to an IVoidInvoker. CombatRoomTee forwards each call to two
 * implementations, the first and then the second.
 */
using System;

using Common.Net;
using Common.Nexus;
using TorriRex.Model.Types;
using TorriRex.Model;

namespace TorriRex.Common.Net.RPC {
	public sealed class CombatRoomProxy : TorriRex.Common.Net.RPC.ICombatRoom {
		public CombatRoomProxy(IVoidInvoker invoker, ObjectId id) {
			_invoker = invoker;
			_id = id;
		}

		public static CombatRoomProxy Instantiate
			(IVoidInvoker invoker, ObjectId id) {
			return new CombatRoomProxy(invoker, id);
		}

		public void Ready() {
			// Ready, Exit and GameStats write no arguments, so only the method number, channel
			// type and id identify the call.
			var data__ = ThisThread.Writer();
			_invoker.Invoke(Method.Ready, Channel.TypeId, _id, data__);
		}

		public void Exit() {
			var data__ = ThisThread.Writer();
			_invoker.Invoke(Method.Exit, Channel.TypeId, _id, data__);
		}

		public void GameStats() {
			var data__ = ThisThread.Writer();
			_invoker.Invoke(Method.GameStats, Channel.TypeId, _id, data__);
		}

		public void ForceRespawn(TorriRex.Model.Types.Cost cost) {
			var data__ = ThisThread.Writer();
			// The argument layout must match what the receiving side reads: here it is the cost
			// alone, encoded by CostUtils.
			CostUtils.WriteCost(data__, cost);
			_invoker.Invoke(Method.ForceRespawn, Channel.TypeId,
				_id, data__);
		}

		public void Ping(int serial, DateTime sent) {
			var data__ = ThisThread.Writer();
			// The serial goes first as a 7-bit varint, then the timestamp; swapping the two would
			// break decoding at the other end.
			data__.Write7BitEncodedInt(serial);
			ByteWriterUtils.WriteDateTime(data__, sent);
			_invoker.Invoke(Method.Ping, Channel.TypeId, _id, data__);
		}

		IVoidInvoker _invoker;
		ObjectId _id;

		public static class Channel {
			public const int TypeId = 3;
		}

		/// <summary>
		/// These numbers are the method ids on the wire, so changing one breaks agreement with
		/// whatever decodes channel type 3.
		/// </summary>
		public static class Method {
			public const int Ready = 1;
			public const int Exit = 2;
			public const int GameStats = 3;
			public const int ForceRespawn = 4;
			public const int Ping = 5;
		}
	}

	public sealed class CombatRoomIo {
		public CombatRoomIo() {
		}
	}

	public sealed class CombatRoomTee : TorriRex.Common.Net.RPC.ICombatRoom {
		public CombatRoomTee(ICombatRoom pipe1, ICombatRoom pipe2) {
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}

		public static CombatRoomTee Instantiate(ICombatRoom pipe1,
				ICombatRoom pipe2) {
			return new CombatRoomTee(pipe1, pipe2);
		}

		public void Ready() {
			_pipe1.Ready();
			_pipe2.Ready();
		}

		public void Exit() {
			_pipe1.Exit();
			_pipe2.Exit();
		}

		public void GameStats() {
			_pipe1.GameStats();
			_pipe2.GameStats();
		}

		public void ForceRespawn(TorriRex.Model.Types.Cost cost) {
			_pipe1.ForceRespawn(cost);
			_pipe2.ForceRespawn(cost);
		}

		public void Ping(int serial, DateTime sent) {
			_pipe1.Ping(serial, sent);
			_pipe2.Ping(serial, sent);
		}

		ICombatRoom _pipe1;
		ICombatRoom _pipe2;
	}
}

/*
 * Carries chat traffic in both directions over the RPC layer. ChatEventsHandler decodes incoming
 * chat event commands from a ByteReader, routes each one by command number to an IChatEvents
 * implementation, and reports success or failure through the IReplyWaiter. ChatProxy goes the
 * other way: it encodes an IChat call into a writer and passes it to an IVoidInvoker with the chat
 * channel type id and the target object id. ChatTee sends one IChat call to two implementations in
 * turn.
 */
using System;
using Common.Nexus;
using Model.Messages;
using TorriRex.Model.Users;

namespace Common.Net.RPC {
	// ChatEvents --------------------------------------------------------------
	public interface IChatEvents {
		void Options(int chatId__);
		void Message(StoredMessage message__);
		void Muted(ObjectId userId__, DateTime until__,
			ObjectId operatorId__);
		void ComplaintReply(int complaintId__,
			ComplaintReply result__);
	}

	public sealed class ChatEventsHandler : ICommandHandler {
		public ChatEventsHandler(IChatEvents impl, ILogger log) {
			_impl = impl;
			_log = log;
		}

		public static ChatEventsHandler Instantiate(IChatEvents impl,
				ILogger log) {
			return new ChatEventsHandler(impl, log);
		}

		public delegate void RouterType(IChatEvents iface,
			ILogger log, IReplyWaiter waiter, ByteReader data);

		/// <summary>
		/// The table is indexed by command number and built once by CreateRouting when the class is
		/// first used, so the order of its entries fixes the numbering on the wire.
		/// </summary>
		static RouterType[] RoutingTable = CreateRouting();

		/// <summary>
		/// Each router decodes its arguments in the exact order the sender wrote them, calls the
		/// implementation, and reports Processed(null) only after that call returns. An
		/// InvokationException keeps its own result code and message in the reply, while any other
		/// exception is logged as an error and reported as Unexpected with a fixed text.
		/// </summary>
		static void Options(IChatEvents impl__, ILogger log__,
				IReplyWaiter waiter__, ByteReader data__) {
			try {
				var chatId = data__.Read7BitEncodedInt();
				impl__.Options(chatId);
				waiter__.Processed(null);
			} catch (InvokationException e) {
				log__.Info("Options failed: {0}", e);
				waiter__.Failed(e.Result, e.Message);
			} catch (Exception e) {
				log__.Error(e, "Options failure");
				waiter__.Failed(InvokationResult.Unexpected,
					"Unexpected exception");
			}
		}

		static void Message(IChatEvents impl__, ILogger log__,
				IReplyWaiter waiter__, ByteReader data__) {
			try {
				var message = StoredMessageIo.ReadStoredMessage(data__);
				impl__.Message(message);
				waiter__.Processed(null);
			} catch (InvokationException e) {
				log__.Info("Message failed: {0}", e);
				waiter__.Failed(e.Result, e.Message);
			} catch (Exception e) {
				log__.Error(e, "Message failure");
				waiter__.Failed(InvokationResult.Unexpected,
					"Unexpected exception");
			}
		}

		static void Muted(IChatEvents impl__, ILogger log__,
				IReplyWaiter waiter__, ByteReader data__) {
			try {
				// The three fields come in a fixed order: muted user id, end time, then operator
				// id. Reading them in any other order would shift every later field.
				var userId = ObjectIdUtils.ReadObjectId(data__);
				var until = ByteReaderUtils.ReadDateTime(data__);
				var operatorId = ObjectIdUtils.ReadObjectId(data__);
				impl__.Muted(userId, until, operatorId);
				waiter__.Processed(null);
			} catch (InvokationException e) {
				log__.Info("Muted failed: {0}", e);
				waiter__.Failed(e.Result, e.Message);
			} catch (Exception e) {
				log__.Error(e, "Muted failure");
				waiter__.Failed(InvokationResult.Unexpected,
					"Unexpected exception");
			}
		}

		static void ComplaintReply(IChatEvents impl__, ILogger log__,
				IReplyWaiter waiter__, ByteReader data__) {
			try {
				var complaintId = data__.Read7BitEncodedInt();
				var result = (ComplaintReply)data__.Read7BitEncodedInt();
				impl__.ComplaintReply(complaintId, result);
				waiter__.Processed(null);
			} catch (InvokationException e) {
				log__.Info("ComplaintReply failed: {0}", e);
				waiter__.Failed(e.Result, e.Message);
			} catch (Exception e) {
				log__.Error(e, "ComplaintReply failure");
				waiter__.Failed(InvokationResult.Unexpected,
					"Unexpected exception");
			}
		}

		static RouterType[] CreateRouting() {
			// Slot 0 is null, so command 0 is rejected as unknown. Commands 1 to 4 reach Options,
			// Message, Muted and ComplaintReply, so inserting an entry renumbers every entry after
			// it.
			return new RouterType[] {
				null,
				Options,
				Message,
				Muted,
				ComplaintReply,
			};
		}

		public void ObjectCommand(IReplyWaiter waiter, int command,
				ByteReader data) {
			// Negative numbers, numbers past the end of the table and null slots are all rejected
			// the same way. For example, command 5 against this five-slot table fails as
			// Unexpected without reading any data.
			if (command < 0 || command >= RoutingTable.Length
					|| RoutingTable[command] == null) {
				_log.Info("Unknown command: {0}", command);
				waiter.Failed(InvokationResult.Unexpected,
					"Unknown command");
				return;
			}
			RoutingTable[command](_impl, _log, waiter, data);
		}

		IChatEvents _impl;
		ILogger _log;
	}

	// Chat --------------------------------------------------------------------
	public interface IChat {
		void Message(string text__);
	}

	public sealed class ChatProxy : IChat {
		public ChatProxy(IVoidInvoker invoker, ObjectId id) {
			_invoker = invoker;
			_id = id;
		}

		public static ChatProxy Instantiate(IVoidInvoker invoker, ObjectId id) {
			return new ChatProxy(invoker, id);
		}

		public void Message(string text) {
			// Serializes the single string argument, then sends it as method 1 on channel type 5,
			// addressed to _id.
			var data__ = ThisThread.Writer();
			data__.WriteString(text);
			_invoker.Invoke(Method.Message, Channel.TypeId, _id, data__);
		}

		IVoidInvoker _invoker;
		ObjectId _id;

		public static class Channel {
			public const int TypeId = 5;
		}

		public static class Method {
			public const int Message = 1;
		}
	}

	public sealed class ChatIo {
		public ChatIo() {
		}
	}

	public sealed class ChatTee : IChat {
		public ChatTee(IChat pipe1, IChat pipe2) {
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}

		public static ChatTee Instantiate(IChat pipe1, IChat pipe2) {
			return new ChatTee(pipe1, pipe2);
		}

		public void Message(string text) {
			// Calls pipe1 before pipe2; if pipe1 throws, pipe2 is not called.
			_pipe1.Message(text);
			_pipe2.Message(text);
		}

		IChat _pipe1;
		IChat _pipe2;
	}
}

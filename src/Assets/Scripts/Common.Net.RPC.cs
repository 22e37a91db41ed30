/*
 * Carries authentication calls in both directions over the RPC layer. AuthenticationProxy
 * serializes each outgoing IAuthentication call into the writer from ThisThread.Writer() and sends
 * it through an IVoidInvoker under interface number 8. AuthenticationEventsHandler decodes each
 * incoming IAuthenticationEvents command: it picks a static router by command number, reads the
 * arguments with ByteReader helpers and calls the implementation. The Tee classes send each call
 * to two implementations of the same interface, and the Logger classes turn each call into one
 * line of text in a collection the caller owns. The order in which a command's arguments are
 * written is its wire format, so whatever reads that command must take the same fields in the same
 * order.
 */
namespace Common.Net.RPC {
    using System;
    using System.Collections.Generic;
    using Common.Nexus;
    
    /// <summary>
    /// Wraps the shared ByteReader helpers as methods so they can be passed as Func element readers
    /// to ByteReaderUtils.ReadList and ReadKeyValuePair in the handler below.
    /// </summary>
    public sealed class AuthenticationEventsIo {
        public static ObjectId ReadObjectId(ByteReader data) {
            return ObjectIdUtils.ReadObjectId(data);
        }
        public static String ReadString(ByteReader data) {
            return (data.ReadString());
        }
        /// <summary>
        /// Decodes one friend entry by giving ReadKeyValuePair the string reader for the key and
        /// the ObjectId reader for the value; the Friends router reads a list of these.
        /// </summary>
        public static KeyValuePair<String, ObjectId> ReadKeyValuePairStringObjectId(ByteReader data) {
            return (ByteReaderUtils.ReadKeyValuePair(data, new Func<ByteReader, String>(ReadString), new Func<ByteReader, ObjectId>(ReadObjectId)));
        }
    }
    
    /// <summary>
    /// Forwards every IAuthenticationEvents call to two targets with the same arguments, pipe1
    /// first. If pipe1 throws, the exception propagates and pipe2 does not receive that event.
    /// </summary>
    public sealed class AuthenticationEventsTee : IAuthenticationEvents {
        private IAuthenticationEvents _pipe1;
        private IAuthenticationEvents _pipe2;
        public AuthenticationEventsTee(IAuthenticationEvents pipe1, IAuthenticationEvents pipe2) {
            _pipe1 = pipe1;
            _pipe2 = pipe2;
        }
        public static AuthenticationEventsTee Instantiate(IAuthenticationEvents pipe1, IAuthenticationEvents pipe2) {
            return new AuthenticationEventsTee(pipe1, pipe2);
        }
        public void LinkCode(System.Byte[] code, System.DateTime expires) {
            _pipe1.LinkCode(code, expires);
            _pipe2.LinkCode(code, expires);
        }
        public void OtherIds(IList<ObjectId> ids) {
            _pipe1.OtherIds(ids);
            _pipe2.OtherIds(ids);
        }
        public void Switched(ObjectId id, System.Byte[] token) {
            _pipe1.Switched(id, token);
            _pipe2.Switched(id, token);
        }
        public void Friends(int command, IList<KeyValuePair<String, ObjectId>> friends) {
            _pipe1.Friends(command, friends);
            _pipe2.Friends(command, friends);
        }
        public void SwitchFailed(ObjectId id) {
            _pipe1.SwitchFailed(id);
            _pipe2.SwitchFailed(id);
        }
    }
    
    /// <summary>
    /// Records each IAuthenticationEvents call as one string in _feed, shaped
    /// Interface.Method[id](args). The [id] part appears only when _id is not Empty, so with id X a
    /// call to SwitchFailed(Y) adds "IAuthenticationEvents.SwitchFailed[X](Y)", where X and Y are
    /// the ObjectId text forms.
    /// </summary>
    public sealed class AuthenticationEventsLogger : IAuthenticationEvents {
        private ICollection<String> _feed;
        private ObjectId _id;
        public AuthenticationEventsLogger(ICollection<String> feed, ObjectId id) {
            _feed = feed;
            _id = id;
        }
        /// <summary>
        /// Leaves _id at its default value, so whether the bracketed id is written then depends on
        /// what that default reports for Empty.
        /// </summary>
        public AuthenticationEventsLogger(ICollection<String> feed) {
            _feed = feed;
        }
        public static AuthenticationEventsLogger Instantiate(ICollection<String> feed, ObjectId id) {
            return new AuthenticationEventsLogger(feed, id);
        }
        public static AuthenticationEventsLogger Instantiate(ICollection<String> feed) {
            return new AuthenticationEventsLogger(feed);
        }
        public void LinkCode(System.Byte[] code, System.DateTime expires) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthenticationEvents.LinkCode");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            // Arrays go through Append(object), which writes their ToString() text, so a byte[]
            // shows up as its type name rather than its bytes. The same holds for token in
            // Switched.
            builder.Append((object)code);
            builder.Append(", ");
            builder.Append((object)expires);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void OtherIds(IList<ObjectId> ids) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthenticationEvents.OtherIds");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)ids);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void Switched(ObjectId id, System.Byte[] token) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthenticationEvents.Switched");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)id);
            builder.Append(", ");
            builder.Append((object)token);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void Friends(int command, IList<KeyValuePair<String, ObjectId>> friends) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthenticationEvents.Friends");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            // command uses the int overload of Append, so it is written as a decimal number.
            builder.Append(command);
            builder.Append(", ");
            builder.Append((object)friends);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void SwitchFailed(ObjectId id) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthenticationEvents.SwitchFailed");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)id);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
    }
    
    /// <summary>
    /// Decodes incoming IAuthenticationEvents commands. ObjectCommand picks a static router by
    /// command number, and the router reads that command's arguments from the ByteReader, calls
    /// _impl and then reports to the IReplyWaiter, with Processed on success or Failed when reading
    /// or the implementation throws.
    /// </summary>
    public sealed class AuthenticationEventsHandler : ICommandHandler {
        private IAuthenticationEvents _impl;
        private Common.Nexus.ILogger _log;
        public AuthenticationEventsHandler(IAuthenticationEvents impl, Common.Nexus.ILogger log) {
            _impl = impl;
            _log = log;
        }
        public static AuthenticationEventsHandler Instantiate(IAuthenticationEvents impl, Common.Nexus.ILogger log) {
            return new AuthenticationEventsHandler(impl, log);
        }
        /// <summary>
        /// Signature shared by every router. The implementation and the logger are passed in
        /// because the routers are static and serve all handler instances.
        /// </summary>
        public delegate void RouterType(IAuthenticationEvents iface, Common.Nexus.ILogger log, IReplyWaiter waiter, Common.Nexus.ByteReader data);
        /// <summary>
        /// Reads code as a length-prefixed byte array, then expires. Processed(null) is sent only
        /// after _impl.LinkCode returns without throwing.
        /// </summary>
        private static void LinkCode(IAuthenticationEvents impl__, Common.Nexus.ILogger log__, IReplyWaiter waiter__, Common.Nexus.ByteReader data__) {
            try {
                System.Byte[] code = ByteReaderUtils.ReadBytesWithLen(data__);
                System.DateTime expires = ByteReaderUtils.ReadDateTime(data__);
                impl__.LinkCode(code, expires);
                waiter__.Processed(null);
            } catch(InvokationException e1__) {
                log__.Info("LinkCode failed: {0}", e1__);
                waiter__.Failed(e1__.Result, e1__.Message);
            } catch(System.Exception e2__) {
                log__.Error(e2__, "LinkCode failure");
                waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }
        private static void OtherIds(IAuthenticationEvents impl__, Common.Nexus.ILogger log__, IReplyWaiter waiter__, Common.Nexus.ByteReader data__) {
            try {
                IList<ObjectId> ids = ByteReaderUtils.ReadList(data__, new Func<ByteReader, ObjectId>(AuthenticationEventsIo.ReadObjectId));
                impl__.OtherIds(ids);
                waiter__.Processed(null);
            } catch(InvokationException e1__) {
                log__.Info("OtherIds failed: {0}", e1__);
                waiter__.Failed(e1__.Result, e1__.Message);
            } catch(System.Exception e2__) {
                log__.Error(e2__, "OtherIds failure");
                waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }
        private static void Switched(IAuthenticationEvents impl__, Common.Nexus.ILogger log__, IReplyWaiter waiter__, Common.Nexus.ByteReader data__) {
            try {
                ObjectId id = ObjectIdUtils.ReadObjectId(data__);
                System.Byte[] token = ByteReaderUtils.ReadBytesWithLen(data__);
                impl__.Switched(id, token);
                waiter__.Processed(null);
            } catch(InvokationException e1__) {
                log__.Info("Switched failed: {0}", e1__);
                waiter__.Failed(e1__.Result, e1__.Message);
            } catch(System.Exception e2__) {
                log__.Error(e2__, "Switched failure");
                waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }
        private static void Friends(IAuthenticationEvents impl__, Common.Nexus.ILogger log__, IReplyWaiter waiter__, Common.Nexus.ByteReader data__) {
            try {
                // The command value is read before the list and passed to the implementation
                // unchanged.
                int command = data__.Read7BitEncodedInt();
                IList<KeyValuePair<String, ObjectId>> friends = ByteReaderUtils.ReadList(data__, new Func<ByteReader, KeyValuePair<String, ObjectId>>(AuthenticationEventsIo.ReadKeyValuePairStringObjectId));
                impl__.Friends(command, friends);
                waiter__.Processed(null);
            } catch(InvokationException e1__) {
                log__.Info("Friends failed: {0}", e1__);
                waiter__.Failed(e1__.Result, e1__.Message);
            } catch(System.Exception e2__) {
                log__.Error(e2__, "Friends failure");
                waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }
        private static void SwitchFailed(IAuthenticationEvents impl__, Common.Nexus.ILogger log__, IReplyWaiter waiter__, Common.Nexus.ByteReader data__) {
            try {
                ObjectId id = ObjectIdUtils.ReadObjectId(data__);
                impl__.SwitchFailed(id);
                waiter__.Processed(null);
            } catch(InvokationException e1__) {
                log__.Info("SwitchFailed failed: {0}", e1__);
                waiter__.Failed(e1__.Result, e1__.Message);
            } catch(System.Exception e2__) {
                log__.Error(e2__, "SwitchFailed failure");
                waiter__.Failed(InvokationResult.Unexpected, "Unexpected exception");
            }
        }
        /// <summary>
        /// Indexes RoutingTable directly with the command number. Entries 1 to 5 are LinkCode,
        /// OtherIds, Switched, Friends and SwitchFailed, and entry 0 is null. A command of 0, a
        /// negative command or one above 5 throws here, outside any router's try block, so the
        /// waiter gets no Failed call.
        /// </summary>
        public void ObjectCommand(IReplyWaiter waiter, int command, Common.Nexus.ByteReader data) {
            RoutingTable[command](_impl, _log, waiter, data);
        }
        /// <summary>
        /// Built once when the type is initialized and shared by all handler instances.
        /// </summary>
        private static AuthenticationEventsHandler.RouterType[] RoutingTable = CreateRouting();
        private static AuthenticationEventsHandler.RouterType[] CreateRouting() {
            // Each delegate's position in this array is its command number, so inserting or
            // reordering entries changes which method an incoming command reaches. The null at
            // index 0 makes the numbering start at 1.
            return (new AuthenticationEventsHandler.RouterType[] {null, new AuthenticationEventsHandler.RouterType(LinkCode), new AuthenticationEventsHandler.RouterType(OtherIds), new AuthenticationEventsHandler.RouterType(Switched), new AuthenticationEventsHandler.RouterType(Friends), new AuthenticationEventsHandler.RouterType(SwitchFailed)});
        }
    }
    
    /// <summary>
    /// Supplies the string writer that AuthenticationProxy.FindFriends passes to WriteEnumerable
    /// for each id.
    /// </summary>
    public sealed class AuthenticationIo {
        public static void WriteString(ByteWriter data, String value) {
            data.WriteString(value);
        }
    }
    
    /// <summary>
    /// Sends every IAuthentication call to pipe1 and then pipe2. An exception from pipe1 keeps
    /// pipe2 from seeing that call. In FindFriends both targets get the same ids enumerable, so
    /// each target that reads it enumerates it again.
    /// </summary>
    public sealed class AuthenticationTee : IAuthentication {
        private IAuthentication _pipe1;
        private IAuthentication _pipe2;
        public AuthenticationTee(IAuthentication pipe1, IAuthentication pipe2) {
            _pipe1 = pipe1;
            _pipe2 = pipe2;
        }
        public static AuthenticationTee Instantiate(IAuthentication pipe1, IAuthentication pipe2) {
            return new AuthenticationTee(pipe1, pipe2);
        }
        public void RequestLink() {
            _pipe1.RequestLink();
            _pipe2.RequestLink();
        }
        public void ExtraCredentials(AuthData data) {
            _pipe1.ExtraCredentials(data);
            _pipe2.ExtraCredentials(data);
        }
        public void Switch(ObjectId id, System.Byte[] deviceId, System.Byte[] link) {
            _pipe1.Switch(id, deviceId, link);
            _pipe2.Switch(id, deviceId, link);
        }
        public void FindFriends(int command, UserCredentialsType type, IEnumerable<String> ids) {
            _pipe1.FindFriends(command, type, ids);
            _pipe2.FindFriends(command, type, ids);
        }
    }
    
    /// <summary>
    /// Works like AuthenticationEventsLogger but for outgoing IAuthentication calls. RequestLink
    /// takes no arguments and adds "IAuthentication.RequestLink()", or
    /// "IAuthentication.RequestLink[X]()" when an id X is set.
    /// </summary>
    public sealed class AuthenticationLogger : IAuthentication {
        private ICollection<String> _feed;
        private ObjectId _id;
        public AuthenticationLogger(ICollection<String> feed, ObjectId id) {
            _feed = feed;
            _id = id;
        }
        public AuthenticationLogger(ICollection<String> feed) {
            _feed = feed;
        }
        public static AuthenticationLogger Instantiate(ICollection<String> feed, ObjectId id) {
            return new AuthenticationLogger(feed, id);
        }
        public static AuthenticationLogger Instantiate(ICollection<String> feed) {
            return new AuthenticationLogger(feed);
        }
        public void RequestLink() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthentication.RequestLink");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void ExtraCredentials(AuthData data) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthentication.ExtraCredentials");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)data);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void Switch(ObjectId id, System.Byte[] deviceId, System.Byte[] link) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthentication.Switch");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)id);
            builder.Append(", ");
            builder.Append((object)deviceId);
            builder.Append(", ");
            builder.Append((object)link);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void FindFriends(int command, UserCredentialsType type, IEnumerable<String> ids) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAuthentication.FindFriends");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append(command);
            builder.Append(", ");
            // type is boxed and written with its ToString text, while the proxy sends the same
            // value as an integer.
            builder.Append((object)type);
            builder.Append(", ");
            builder.Append((object)ids);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
    }
    
    /// <summary>
    /// Client-side stub for IAuthentication. Each method writes its arguments into the writer from
    /// ThisThread.Writer() and then calls _invoker.Invoke with a command number from 1 to 4,
    /// interface number 8 and the target _id.
    /// </summary>
    public sealed class AuthenticationProxy : IAuthentication {
        private IVoidInvoker _invoker;
        private ObjectId _id;
        public AuthenticationProxy(IVoidInvoker invoker, ObjectId id) {
            _invoker = invoker;
            _id = id;
        }
        public static AuthenticationProxy Instantiate(IVoidInvoker invoker, ObjectId id) {
            return new AuthenticationProxy(invoker, id);
        }
        /// <summary>
        /// RequestLink adds no arguments to the writer, so the command number alone identifies it.
        /// </summary>
        public void RequestLink() {
            ByteWriter writer__ = ThisThread.Writer();
            _invoker.Invoke(1 /* command */, 8 /* iface */, _id, writer__);
        }
        public void ExtraCredentials(AuthData data) {
            ByteWriter writer__ = ThisThread.Writer();
            AuthDataIo.WriteAuthData(writer__, data);
            _invoker.Invoke(2 /* command */, 8 /* iface */, _id, writer__);
        }
        /// <summary>
        /// This field order is the wire format: the target ObjectId, then deviceId, then link, each
        /// array length-prefixed. The decoder on the other side must read them in this order.
        /// </summary>
        public void Switch(ObjectId id, System.Byte[] deviceId, System.Byte[] link) {
            ByteWriter writer__ = ThisThread.Writer();
            ObjectIdUtils.WriteObjectId(writer__, id);
            writer__.WriteBytesWithLen(deviceId);
            writer__.WriteBytesWithLen(link);
            _invoker.Invoke(3 /* command */, 8 /* iface */, _id, writer__);
        }
        public void FindFriends(int command, UserCredentialsType type, IEnumerable<String> ids) {
            ByteWriter writer__ = ThisThread.Writer();
            writer__.Write7BitEncodedInt(command);
            // The UserCredentialsType value is cast to its integer, so renumbering the enum
            // changes what the receiver decodes.
            writer__.Write7BitEncodedInt(((Int32)(type)));
            // Each id is written with AuthenticationIo.WriteString. For example, FindFriends(2,
            // type, ["a", "b"]) writes 2, then the integer of type, then the two strings in
            // enumeration order, laid out by WriteEnumerable.
            writer__.WriteEnumerable(ids, new Action<ByteWriter, String>(AuthenticationIo.WriteString));
            _invoker.Invoke(4 /* command */, 8 /* iface */, _id, writer__);
        }
    }
}

/*
 * Holds two IAdmin implementations. AdminLogger turns each call into one line of text in a
 * collection the caller owns. AdminProxy serializes each call's arguments into the writer from
 * ThisThread.Writer() and sends them through an IVoidInvoker under interface number 7, with
 * command numbers 1 to 6. The command number and argument order the proxy writes form the wire
 * format that the receiver must match.
 */
namespace TorriRex.Common.Net.RPC {
    using TorriRex.Common.Net;
    using global::Common.Nexus;
    using System;
    using System.Collections.Generic;
    using TorriRex.Model.Boat;
    using TorriRex.Model.Config;
    using TorriRex.Model.Types;
    
    /// <summary>
    /// Each call adds a line shaped IAdmin.Method[id](args), with the [id] part only when _id is
    /// not Empty. For example, ForceAddExp called with ShipId S on a logger whose id is Empty adds
    /// "IAdmin.ForceAddExp(S)", where S is that value's ToString text.
    /// </summary>
    public sealed class AdminLogger : IAdmin {
        private ICollection<String> _feed;
        private ObjectId _id;
        public AdminLogger(ICollection<String> feed, ObjectId id) {
            _feed = feed;
            _id = id;
        }
        public AdminLogger(ICollection<String> feed) {
            _feed = feed;
        }
        public static AdminLogger Instantiate(ICollection<String> feed, ObjectId id) {
            return new AdminLogger(feed, id);
        }
        public static AdminLogger Instantiate(ICollection<String> feed) {
            return new AdminLogger(feed);
        }
        public void SetModerationWeight(int value) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.SetModerationWeight");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            // value goes through the int overload of Append and is written as a decimal number.
            builder.Append(value);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void ForceAddMoney(TorriRex.Model.Types.Cost cost) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.ForceAddMoney");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)cost);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void ForceAddExp(TorriRex.Model.Config.ShipId shipId) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.ForceAddExp");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)shipId);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void ForceAddShip(TorriRex.Model.Boat.Ship ship) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.ForceAddShip");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append((object)ship);
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void RestartTutorial() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.RestartTutorial");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
        public void ForceBuyAndUpgradeAllShips() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append("IAdmin.ForceBuyAndUpgradeAllShips");
            if((_id.Empty == false)) {
                builder.Append("[");
                builder.Append((object)_id);
                builder.Append("]");
            }
            builder.Append("(");
            builder.Append(")");
            _feed.Add(builder.ToString());
        }
    }
    
    /// <summary>
    /// Each method gets the writer from ThisThread.Writer(), appends its arguments and calls Invoke
    /// with its own command number, interface 7 and the stored target _id.
    /// </summary>
    public sealed class AdminProxy : IAdmin {
        private global::Common.Net.IVoidInvoker _invoker;
        private ObjectId _id;
        public AdminProxy(global::Common.Net.IVoidInvoker invoker, ObjectId id) {
            _invoker = invoker;
            _id = id;
        }
        public static AdminProxy Instantiate(global::Common.Net.IVoidInvoker invoker, ObjectId id) {
            return new AdminProxy(invoker, id);
        }
        public void SetModerationWeight(int value) {
            ByteWriter writer__ = ThisThread.Writer();
            writer__.Write7BitEncodedInt(value);
            _invoker.Invoke(1 /* command */, 7 /* iface */, _id, writer__);
        }
        public void ForceAddMoney(TorriRex.Model.Types.Cost cost) {
            ByteWriter writer__ = ThisThread.Writer();
            // Cost and Ship are written by their model helpers, so CostUtils and ShipUtils set
            // their byte layout, not this class.
            TorriRex.Model.CostUtils.WriteCost(writer__, cost);
            _invoker.Invoke(2 /* command */, 7 /* iface */, _id, writer__);
        }
        public void ForceAddExp(TorriRex.Model.Config.ShipId shipId) {
            ByteWriter writer__ = ThisThread.Writer();
            // The ShipId enum is sent as its integer value, so renumbering the enum changes what
            // the receiver decodes.
            writer__.Write7BitEncodedInt(((Int32)(shipId)));
            _invoker.Invoke(3 /* command */, 7 /* iface */, _id, writer__);
        }
        public void ForceAddShip(TorriRex.Model.Boat.Ship ship) {
            ByteWriter writer__ = ThisThread.Writer();
            TorriRex.Model.Boat.ShipUtils.WriteShip(writer__, ship);
            _invoker.Invoke(4 /* command */, 7 /* iface */, _id, writer__);
        }
        /// <summary>
        /// RestartTutorial and ForceBuyAndUpgradeAllShips add no arguments, so the receiver tells
        /// them apart only by command numbers 5 and 6.
        /// </summary>
        public void RestartTutorial() {
            ByteWriter writer__ = ThisThread.Writer();
            _invoker.Invoke(5 /* command */, 7 /* iface */, _id, writer__);
        }
        public void ForceBuyAndUpgradeAllShips() {
            ByteWriter writer__ = ThisThread.Writer();
            _invoker.Invoke(6 /* command */, 7 /* iface */, _id, writer__);
        }
    }
}

/*
 * Records ICombatRoom calls as text lines added to a caller-supplied collection instead of
 * performing them. Each method builds ICombatRoom.Name, adds [id] only when _id.Empty is false,
 * then appends the arguments in parentheses, separated by commas.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Common.Net.RPC {
	public sealed class CombatRoomLogger : TorriRex.Common.Net.RPC.ICombatRoom {
		public CombatRoomLogger(ICollection<string> feed, ObjectId id) {
			_feed = feed;
			_id = id;
		}

		/// <summary>
		/// Leaves _id at its default value.
		/// </summary>
		public CombatRoomLogger(ICollection<string> feed) {
			_feed = feed;
		}

		public static CombatRoomLogger Instantiate(ICollection<string> feed,
				ObjectId id) {
			return new CombatRoomLogger(feed, id);
		}

		public static CombatRoomLogger Instantiate(ICollection<string> feed) {
			return new CombatRoomLogger(feed);
		}

		public void Ready() {
			var builder = new StringBuilder();
			builder.Append("ICombatRoom.Ready");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void Exit() {
			var builder = new StringBuilder();
			builder.Append("ICombatRoom.Exit");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void GameStats() {
			var builder = new StringBuilder();
			builder.Append("ICombatRoom.GameStats");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void ForceRespawn(TorriRex.Model.Types.Cost cost) {
			var builder = new StringBuilder();
			builder.Append("ICombatRoom.ForceRespawn");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			// The cost is appended through its own ToString, so the logged text depends on how
			// that type formats itself.
			builder.Append(cost);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void Ping(int serial, DateTime sent) {
			var builder = new StringBuilder();
			builder.Append("ICombatRoom.Ping");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			// For serial 7 the line reads ICombatRoom.Ping(7, followed by sent formatted by
			// DateTime.ToString under the current culture, then a closing parenthesis.
			builder.Append(serial);
			builder.Append(", ");
			builder.Append(sent);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		ICollection<string> _feed;
		ObjectId _id;
	}
}

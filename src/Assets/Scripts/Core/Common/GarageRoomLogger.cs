/*
 * Records IGarageRoom calls as text lines in a caller-supplied collection instead of executing
 * them. Each line is the interface and method name, then [id] when _id.Empty is false, then the
 * arguments in parentheses.
 */
using System.Text;
using System.Collections.Generic;

using Common.Nexus;
using TorriRex.Model.Config;

namespace TorriRex.Common.Net.RPC {
	public sealed class GarageRoomLogger : TorriRex.Common.Net.RPC.IGarageRoom {
		public GarageRoomLogger(ICollection<string> feed, ObjectId id) {
			_feed = feed;
			_id = id;
		}

		public GarageRoomLogger(ICollection<string> feed) {
			_feed = feed;
		}

		public static GarageRoomLogger Instantiate(ICollection<string> feed,
				ObjectId id) {
			return new GarageRoomLogger(feed, id);
		}

		public static GarageRoomLogger Instantiate(ICollection<string> feed) {
			return new GarageRoomLogger(feed);
		}

		public void JoinByScene(TorriRex.Model.Config.GameScene scene,
				int bots, int baseRating) {
			// Arguments appear in parameter order, separated by commas. With no id, bots 3 and
			// baseRating 1000, the line ends in ", 3, 1000)" after the scene's enum text.
			var builder = new StringBuilder();
			builder.Append("IGarageRoom.JoinByScene");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(scene);
			builder.Append(", ");
			builder.Append(bots);
			builder.Append(", ");
			builder.Append(baseRating);
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		/// <summary>
		/// Fight and CancelFight take no arguments, so their lines end in "()".
		/// </summary>
		public void Fight() {
			var builder = new StringBuilder();
			builder.Append("IGarageRoom.Fight");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		public void CancelFight() {
			var builder = new StringBuilder();
			builder.Append("IGarageRoom.CancelFight");
			if (!_id.Empty) {
				builder.Append("[");
				builder.Append(_id);
				builder.Append("]");
			}
			builder.Append("(");
			builder.Append(")");
			_feed.Add(builder.ToString());
		}

		ICollection<string> _feed;
		ObjectId _id;
	}
}

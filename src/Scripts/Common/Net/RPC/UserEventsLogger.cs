/*
 * Implements IUserEvents by turning each call into one text line added to a caller-supplied
 * collection. Each line has the form "IUserEvents.Name[id](arg, arg)". The bracketed id is written
 * only when _id is not Empty. Arguments are appended through StringBuilder, which formats each one
 * with its ToString.
 */
using System;
using System.Collections.Generic;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
using System.Linq;
using System.Text;
namespace TorriRex.Common.Net.RPC
{
	public sealed class UserEventsLogger : IUserEvents
	{
		/// <summary>
		/// Receives one string per call; the logger never reads or clears it.
		/// </summary>
		private ICollection<String> _feed;
		private ObjectId _id;
		public UserEventsLogger(
			ICollection<String> feed,
			ObjectId id)
		{
			_feed = feed;
			_id = id;
		}
		/// <summary>
		/// Leaves _id at its default value, so the bracket appears only if that default is not
		/// Empty.
		/// </summary>
		public UserEventsLogger(
			ICollection<String> feed)
		{
			_feed = feed;
		}
		public static UserEventsLogger Instantiate(
			ICollection<String> feed,
			ObjectId id)
		{
			return new UserEventsLogger(
				feed:feed,
				id:id);
		}
		public static UserEventsLogger Instantiate(
			ICollection<String> feed)
		{
			return new UserEventsLogger(
				feed:feed);
		}

		/// <summary>
		/// Reward is rendered through its own ToString.
		/// </summary>
		public void AfterBattleReward(Reward reward)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.AfterBattleReward");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(reward);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		public void RequestAchievesReply(ByteView data)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.RequestAchievesReply");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(data);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// Arguments are separated by ", " in parameter order.
		/// </summary>
		public void LoginReply(DateTime localTime, DateTime serverTime, ByteView data)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.LoginReply");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(localTime);
			__builder.Append(", ");
			__builder.Append(serverTime);
			__builder.Append(", ");
			__builder.Append(data);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		public void UpdateUser(ByteView data)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.UpdateUser");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(data);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// Each array goes through StringBuilder.Append(object), so it shows as whatever its
		/// ToString returns.
		/// </summary>
		public void RequestForFriendsInGameReply(int[] friendIds, GameScene[] scenes, bool[] friendInPrivateRooms)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.RequestForFriendsInGameReply");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(friendIds);
			__builder.Append(", ");
			__builder.Append(scenes);
			__builder.Append(", ");
			__builder.Append(friendInPrivateRooms);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// For example, level 3 yields "IUserEvents.AchieveLevel[id](member, 3)", where member is
		/// the enum name of id.
		/// </summary>
		public void AchieveLevel(AchieveId id, int level)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.AchieveLevel");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(id);
			__builder.Append(", ");
			__builder.Append(level);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		public void ConfigItem(ConfigItemId id, ByteView view)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.ConfigItem");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(id);
			__builder.Append(", ");
			__builder.Append(view);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// The type is qualified because this method's own name is Payment.
		/// </summary>
		public void Payment(TorriRex.Model.Payment payment)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.Payment");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(payment);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// The result has the same form as AchieveLevel: the enum name, then the value.
		/// </summary>
		public void IncJournalCounter(UserJournalCounter id, int value)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.IncJournalCounter");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(id);
			__builder.Append(", ");
			__builder.Append(value);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
		/// <summary>
		/// StringBuilder appends nothing for a null string, so a null order gives "()".
		/// </summary>
		public void PurchaseProcessed(String order)
		{
			StringBuilder __builder = new StringBuilder();
			__builder.Append("IUserEvents.PurchaseProcessed");
			if (!_id.Empty) {
				__builder.Append("[");
				__builder.Append(_id);
				__builder.Append("]");
			}
			__builder.Append("(");
			__builder.Append(order);
			__builder.Append(")");
			_feed.Add(__builder.ToString());
		}
	}
}

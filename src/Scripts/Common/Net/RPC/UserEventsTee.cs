/*
 * Implements IUserEvents by forwarding every call, with the same arguments, first to _pipe1 and
 * then to _pipe2. It can, for example, feed a real handler and a logger from one source.
 */
using System;
using TorriRex.Model;
using TorriRex.Model.Config;
using Common.Net;
using Common.Nexus;
namespace TorriRex.Common.Net.RPC
{
	public sealed class UserEventsTee : IUserEvents
	{
		/// <summary>
		/// Always called first; if it throws, _pipe2 does not receive that call.
		/// </summary>
		private IUserEvents _pipe1;
		private IUserEvents _pipe2;
		public UserEventsTee(
			IUserEvents pipe1,
			IUserEvents pipe2)
		{
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}
		public static UserEventsTee Instantiate(
			IUserEvents pipe1,
			IUserEvents pipe2)
		{
			return new UserEventsTee(
				pipe1:pipe1,
				pipe2:pipe2);
		}

		/// <summary>
		/// Both pipes get the same object reference, so a change one pipe makes to the argument is
		/// visible to the other.
		/// </summary>
		public void AfterBattleReward(Reward reward)
		{
			_pipe1.AfterBattleReward(
				reward:reward);
			_pipe2.AfterBattleReward(
				reward:reward);
		}
		public void RequestAchievesReply(ByteView data)
		{
			_pipe1.RequestAchievesReply(
				data:data);
			_pipe2.RequestAchievesReply(
				data:data);
		}
		public void LoginReply(DateTime localTime, DateTime serverTime, ByteView data)
		{
			_pipe1.LoginReply(
				localTime:localTime,
				serverTime:serverTime,
				data:data);
			_pipe2.LoginReply(
				localTime:localTime,
				serverTime:serverTime,
				data:data);
		}
		public void UpdateUser(ByteView data)
		{
			_pipe1.UpdateUser(
				data:data);
			_pipe2.UpdateUser(
				data:data);
		}
		/// <summary>
		/// The same arrays go to both pipes, so changes _pipe1 makes to their contents reach
		/// _pipe2.
		/// </summary>
		public void RequestForFriendsInGameReply(int[] friendIds, GameScene[] scenes, bool[] friendInPrivateRooms)
		{
			_pipe1.RequestForFriendsInGameReply(
				friendIds:friendIds,
				scenes:scenes,
				friendInPrivateRooms:friendInPrivateRooms);
			_pipe2.RequestForFriendsInGameReply(
				friendIds:friendIds,
				scenes:scenes,
				friendInPrivateRooms:friendInPrivateRooms);
		}
		public void AchieveLevel(AchieveId id, int level)
		{
			_pipe1.AchieveLevel(
				id:id,
				level:level);
			_pipe2.AchieveLevel(
				id:id,
				level:level);
		}
		public void ConfigItem(ConfigItemId id, ByteView view)
		{
			_pipe1.ConfigItem(
				id:id,
				view:view);
			_pipe2.ConfigItem(
				id:id,
				view:view);
		}
		public void Payment(TorriRex.Model.Payment payment)
		{
			_pipe1.Payment(
				payment:payment);
			_pipe2.Payment(
				payment:payment);
		}
		public void IncJournalCounter(UserJournalCounter id, int value)
		{
			_pipe1.IncJournalCounter(
				id:id,
				value:value);
			_pipe2.IncJournalCounter(
				id:id,
				value:value);
		}
		/// <summary>
		/// Order matters only for side effects: _pipe1 finishes before _pipe2 starts.
		/// </summary>
		public void PurchaseProcessed(String order)
		{
			_pipe1.PurchaseProcessed(
				order:order);
			_pipe2.PurchaseProcessed(
				order:order);
		}
	}
}

/*
 * Fans each IUser call out to two IUser targets, calling the first and then the second with
 * identical arguments. The tee is itself an IUser, so tees can be nested to reach more than two
 * targets. They can also pair UserLogger with UserProxy so that calls are recorded and sent
 * together. The pipes run in sequence with no error handling, so an exception from the first keeps
 * the second from running.
 */
using System;
using Common.Net;
using Common.Nexus;
using TorriRex.Model;
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using TorriRex.Model.Protocol;

namespace TorriRex.Common.Net.RPC {
	public sealed class UserTee : IUserBase, IUser {
		/// <summary>
		/// Set once in the constructor and never checked for null; a null pipe throws at the first
		/// forwarded call.
		/// </summary>
		private IUser _pipe1, _pipe2;

		/// <summary>
		/// Order matters: in every method pipe1 runs before pipe2.
		/// </summary>
		public UserTee (IUser pipe1, IUser pipe2) {
			_pipe1 = pipe1;
			_pipe2 = pipe2;
		}

		/// <summary>
		/// Factory wrapper over the constructor.
		/// </summary>
		public static UserTee Instantiate (IUser pipe1, IUser pipe2) {
			return new UserTee(pipe1, pipe2);
		}

		/// <summary>
		/// With pipe1 a UserLogger and pipe2 a UserProxy, EnterChat(5) records its line before the
		/// remote call is made.
		/// </summary>
		public void EnterChat (int room) {
			_pipe1.EnterChat(room);
			_pipe2.EnterChat(room);
		}

		public void Mute (ObjectId victim, DateTime expires) {
			_pipe1.Mute(victim, expires);
			_pipe2.Mute(victim, expires);
		}

		public void SendComplaint (int command, ObjectId victim) {
			_pipe1.SendComplaint(command, victim);
			_pipe2.SendComplaint(command, victim);
		}

		public void SetupNotification (NotificationData data) {
			_pipe1.SetupNotification(data);
			_pipe2.SetupNotification(data);
		}

		/// <summary>
		/// If pipe1 throws, pipe2 never receives the purchase.
		/// </summary>
		public void Purchase (UserCredentialsType type, string receipt) {
			_pipe1.Purchase(type, receipt);
			_pipe2.Purchase(type, receipt);
		}

		public void RequestAchieves () {
			_pipe1.RequestAchieves();
			_pipe2.RequestAchieves();
		}

		public void GiveAchieveReward (AchieveId id) {
			_pipe1.GiveAchieveReward(id);
			_pipe2.GiveAchieveReward(id);
		}

		/// <summary>
		/// Both targets get the same localTime value, and the tee adds nothing of its own.
		/// </summary>
		public void Login (DateTime localTime) {
			_pipe1.Login(localTime);
			_pipe2.Login(localTime);
		}

		public void BuyRepair (ShipId shipId, DateTime when, TimeSpan serverDelta) {
			_pipe1.BuyRepair(shipId, when, serverDelta);
			_pipe2.BuyRepair(shipId, when, serverDelta);
		}

		public void BuyPremium (PremiumOffer offerType) {
			_pipe1.BuyPremium(offerType);
			_pipe2.BuyPremium(offerType);
		}

		public void BuyNewShip (ShipId shipId, bool buyForGold) {
			_pipe1.BuyNewShip(shipId, buyForGold);
			_pipe2.BuyNewShip(shipId, buyForGold);
		}

		public void UpgradeAbility (ShipId shipId, AbilityId ability, bool buyForGold) {
			_pipe1.UpgradeAbility(shipId, ability, buyForGold);
			_pipe2.UpgradeAbility(shipId, ability, buyForGold);
		}

		public void SaveHotKey (ShipId shipId, int entryId, short key) {
			_pipe1.SaveHotKey(shipId, entryId, key);
			_pipe2.SaveHotKey(shipId, entryId, key);
		}

		public void ChangeNick (string newNick) {
			_pipe1.ChangeNick(newNick);
			_pipe2.ChangeNick(newNick);
		}

		public void ChangeWeaponType (WeaponType weaponType) {
			_pipe1.ChangeWeaponType(weaponType);
			_pipe2.ChangeWeaponType(weaponType);
		}

		public void ChangeCurrentShip (ShipId shipId) {
			_pipe1.ChangeCurrentShip(shipId);
			_pipe2.ChangeCurrentShip(shipId);
		}

		/// <summary>
		/// All four arguments pass through unchanged. Any narrowing, such as UserProxy's byte cast,
		/// happens only inside a target.
		/// </summary>
		public void UpgradeShip (ShipParameterType parameterType, ShipId shipId, bool buyForGold, int clientMoney) {
			_pipe1.UpgradeShip(parameterType, shipId, buyForGold, clientMoney);
			_pipe2.UpgradeShip(parameterType, shipId, buyForGold, clientMoney);
		}

		public void ChangeAbilitiesOrder (ShipId shipId, AbilityId abil1, AbilityId abil2) {
			_pipe1.ChangeAbilitiesOrder(shipId, abil1, abil2);
			_pipe2.ChangeAbilitiesOrder(shipId, abil1, abil2);
		}

		public void BuyShipSlot () {
			_pipe1.BuyShipSlot();
			_pipe2.BuyShipSlot();
		}

		public void SellShip (ShipId shipId) {
			_pipe1.SellShip(shipId);
			_pipe2.SellShip(shipId);
		}

		public void ResetClient (string login) {
			_pipe1.ResetClient(login);
			_pipe2.ResetClient(login);
		}

		public void CompleteTutorialStage (TutorialState newState) {
			_pipe1.CompleteTutorialStage(newState);
			_pipe2.CompleteTutorialStage(newState);
		}

		public void GiveReward (RewardReason reason, int param) {
			_pipe1.GiveReward(reason, param);
			_pipe2.GiveReward(reason, param);
		}

		/// <summary>
		/// Both pipes receive the same array reference, so changes the first makes to it are
		/// visible to the second.
		/// </summary>
		public void RequestForFriendsInGame(int[] friendIds)
		{
			_pipe1.RequestForFriendsInGame(friendIds);
			_pipe2.RequestForFriendsInGame(friendIds);
		}

		public void RewindTutorial() {
			_pipe1.RewindTutorial();
			_pipe2.RewindTutorial();
		}

		public void GiveDailyBonus (int dayNowOnClient, int daysOnClient, int friends) {
			_pipe1.GiveDailyBonus(dayNowOnClient, daysOnClient, friends);
			_pipe2.GiveDailyBonus(dayNowOnClient, daysOnClient, friends);
		}

		public void DetailedTutorialStage (int stage, byte platform) {
			_pipe1.DetailedTutorialStage(stage, platform);
			_pipe2.DetailedTutorialStage(stage, platform);
		}

		public void UserErr (string condition, string stackTrace) {
			_pipe1.UserErr(condition, stackTrace);
			_pipe2.UserErr(condition, stackTrace);
		}

		/// <summary>
		/// Nothing is returned here or anywhere in the tee, and no result from either pipe is
		/// combined.
		/// </summary>
		public void Fps (int averageFps, int platform) {
			_pipe1.Fps(averageFps, platform);
			_pipe2.Fps(averageFps, platform);
		}
	}
}

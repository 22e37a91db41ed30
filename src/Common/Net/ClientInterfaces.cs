/*
 * Declares the RPC contracts between the client and the server. IAdmin, ICombatRoom, IGarageRoom
 * and IUser are calls from client to server. IRoomEvents and IUserEvents are what the server sends
 * back. Several calls have a matching reply, such as Login to LoginReply, RequestAchieves to
 * RequestAchievesReply, RequestForFriendsInGame to RequestForFriendsInGameReply, Ping to Pong and
 * JoinByScene to JoinRoomReply.
 */
namespace TorriRex.Common.Net
{
   using global::Common.Nexus;
   using global::Common.Utils;
   using TorriRex.Model;
   using TorriRex.Model.Boat;
   using TorriRex.Model.Config;
   using TorriRex.Model.Types;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// Admin calls that change money, experience, ships or tutorial progress directly.
   /// </summary>
   public interface IAdmin {
      void SetModerationWeight(int value);

      void ForceAddMoney(Cost cost);
      void ForceAddExp(ShipId shipId);
      void ForceAddShip(Ship ship);
      void RestartTutorial();
      void ForceBuyAndUpgradeAllShips();
   }

   namespace RPC {
   /// <summary>
   /// Calls made inside a combat room. Ping sends a serial number and a send time, and
   /// IRoomEvents.Pong returns an index with the times so the round trip can be measured.
   /// </summary>
   public interface ICombatRoom {
      void Ready();
      void Exit();

      void GameStats();

      void ForceRespawn(Cost cost);

      void Ping(int serial, DateTime sent);
   }

   /// <summary>
   /// Garage calls. JoinByScene picks a scene, a number of bots and a base rating, and Fight and
   /// CancelFight start and cancel the search for a match.
   /// </summary>
   public interface IGarageRoom {
      void JoinByScene(GameScene scene, int bots, int baseRating);
      void Fight();
      void CancelFight();
   }
   }

   /// <summary>
   /// Room replies and notices. GameStats passes needCommit along with the statistics, and
   /// RoomsCombined lists the rooms that were merged.
   /// </summary>
   public interface IRoomEvents {
      void ChangeRoomReply(JoinRoomData joinData);
      void JoinRoomReply(JoinRoomData joinData);
      void FightCancelled();
      void GameStats(GameStatistic stat, bool needCommit);
      void Summary(GameStatistic stat);
      void StartNewDeathmatchGame(DateTime time);
      void Removed();
      void SetBreaking(ObjectId id, ShipId ship, DateTime comeTime);
      void RoomProgress(int progress, TimeSpan roomTime);
      void RoomsCombined(IEnumerable<RoomInfo> _rooms);
      void NoFightingBeforeRestart();
      void Pong(int index, DateTime time, DateTime bounceTime);
   }

   /// <summary>
   /// Account calls on top of IUserBase: purchases, upgrades, tutorial progress, rewards, daily
   /// bonus, and error and fps reports.
   /// </summary>
   public interface IUser : global::Common.Net.IUserBase {
      void RequestAchieves();
      void GiveAchieveReward(AchieveId id);
      void Login(DateTime localTime);
      void BuyRepair(ShipId shipId, DateTime when, TimeSpan serverDelta);
      void BuyPremium(PremiumOffer offerType);
      void BuyNewShip(ShipId shipId, bool buyForGold);
      void UpgradeAbility(ShipId shipId, AbilityId ability, bool buyForGold);
      void SaveHotKey(ShipId shipId, int entryId, Int16 key);
      void ChangeNick(string newNick);
      void ChangeWeaponType(WeaponType weaponType);

      void ChangeCurrentShip(ShipId shipId);
      void UpgradeShip(ShipParameterType parameterType, ShipId shipId, bool buyForGold, int clientMoney);

      void ChangeAbilitiesOrder(ShipId shipId, AbilityId abil1, AbilityId abil2);
      void BuyShipSlot();
      void SellShip(ShipId shipId);
      void ResetClient(string login);
      void CompleteTutorialStage(TutorialState newState);

      /// <summary>
      /// param defaults to -1 when the caller gives none.
      /// </summary>
      void GiveReward(RewardReason reason, int param = -1);
      void RequestForFriendsInGame(int[] friendIds);
      void RewindTutorial();
      void GiveDailyBonus(int dayNowOnClient, int daysOnClient, int friends);

      void DetailedTutorialStage(int stage, byte platform);
      void UserErr(string condition, string stackTrace);
      void Fps(int averageFps, int platform);
   }

   /// <summary>
   /// Server-to-user events. Several carry a ByteView of raw data: achievements, login, user
   /// updates and config items.
   /// </summary>
   public interface IUserEvents {

      void AfterBattleReward(Reward reward);
      void RequestAchievesReply(ByteView data);
      void LoginReply(DateTime localTime, DateTime serverTime, ByteView data);
      void UpdateUser(ByteView data);
      void RequestForFriendsInGameReply(int[] friendIds, GameScene[] scenes, bool[] friendInPrivateRooms);
      void AchieveLevel(AchieveId id, int level);
      void ConfigItem(ConfigItemId id, ByteView view);
      void Payment(Payment payment);
      void IncJournalCounter(UserJournalCounter id, int value);
      void PurchaseProcessed(string order);
   }

}

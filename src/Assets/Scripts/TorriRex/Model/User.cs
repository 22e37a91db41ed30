/*
 * Defines the player model: UserInfo pairs an id with a nick, and User owns the wallet, ships,
 * journal, achievements, daily bonus and chat. The parts built with the shared ModifiedBlocks mark
 * their own changes through it, and User marks its Info or GamePlay blocks via SetModified. Most
 * purchase methods check first and return an OperationResult, changing state only when doIt is
 * true, so the same call works as a dry run. Rewards flow through GiveReward, which applies
 * premium time first and then experience, slots, money, stars and gold, updating achievements
 * along the way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using Common.Net;
using Common.Objects;
using Pathfinding.Serialization.JsonFx;
using TorriRex.Model.Achieves;
using TorriRex.Model.Battle;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
	public class UserInfo : global::Model.Types.IObjectInfo
	{
		public ObjectId Id { get; set; }
		public string Nick;
		public UserInfo() {}
	}

	/// <summary>
	/// Игровой юзер
	/// </summary>
	public class User
	{
		/// <summary>
		/// Given by Ships.MakeDefault. The default fisher takes one of these slots.
		/// </summary>
		public const int StartSlotsCount = 3;
		public const int MinNickLength = 4;
		public const int MaxNickLength = 16;
		/// <summary>
		/// Each nick character must appear in this set. AllSymbolsAvailable tests each one with
		/// IndexOf.
		/// </summary>
		public const string NickAvailableChars = "-^_ 0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyzАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯабвгдеёжзийклмнопрстуфхцчшщъыьэюя";

		[JsonIgnore] public readonly ILogger Log;

		public readonly ObjectId Id;
		public string NickName;
		public Wallet Wallet;
		public ShipId CurrentShipId;
		public readonly Ships Ships;

		public int Rank;
		public TutorialState TutorialStage; //этап обучения
		public DateTime PremiumEnd; //дата окончания премиум акаунта
		public readonly UserJournal Journal;
		public readonly AchieveList Achieves;
		public readonly DailyBonus DailyBonus;
		public readonly List<long> EventsToRemoveOnLogin = new List<long>();

		/// <summary>
		/// Built in the constructor and shared with Achieves, Journal, Wallet, Ships and Chat. User
		/// sets UserBlock values, the journal sets block 1 and ships set 32 + ShipId.
		/// </summary>
		public ModifiedBlocks<User> Modified { get; private set; }

		private UserChat _chat;

		public bool IsTutorialDone { get { return TutorialStage == TutorialState.Ended; } }

		public int TutorialStageEx
		{
			// Tutorial progress as one number. It is the TutorialState value during the tutorial,
			// and 50 plus finished battles after it ends. For example, 12 battles gives 62.
			get { return IsTutorialDone ? Journal.Counter(UserJournalCounter.BattlesFinished) + 50 : (int) TutorialStage; }
		}

		public UserChat Chat
		{
			// Created on first access with the shared Modified. 3 is passed to UserChat as given.
			get { return _chat ?? (_chat = new UserChat(Modified, 3)); }
		}

		[JsonIgnore]
		public Ship CurrentShip { get { return Ships[CurrentShipId]; } }

		[JsonIgnore]
		public bool Premium { get { return PremiumEnd > DateTime.UtcNow; } }

		[JsonIgnore]
		public int Rating { get { return CalcRating(); } }

		/// <summary>
		/// Modified must be created before the parts that take it. No ship is owned until
		/// MakeDefault runs.
		/// </summary>
		public User(LogMaker.Factory logFactory, UserSerialization serialization, ObjectId id)
		{
			Log = LogMaker.GetCurrentClassLogger(logFactory);
			
			Id = id;
			NickName = string.Empty;
			Modified = new ModifiedBlocks<User>(this, serialization);
			Achieves = new AchieveList(Modified);
			Journal = new UserJournal(Modified);
			DailyBonus = new DailyBonus();
			Wallet = new Wallet(Modified);
			Ships = new Ships(Modified);
			Rank = 1;
			TutorialStage = TutorialState.Welcome;
		}

		#region core

		public void MakeDefault()
		{
			Ships.MakeDefault();

			// After Ships.MakeDefault the fisher is the only ship, so it becomes current.
			CurrentShipId = Ships.Ids().First();
			// MinValue lies in the past, so Premium reads false.
			PremiumEnd = DateTime.MinValue;
		}

		/// <summary>
		/// Ships.Clear must come before MakeDefault, which adds the fisher again and sets slots
		/// back to 3. DailyBonus and Chat are not touched here.
		/// </summary>
		public void Reset()
		{
			NickName = string.Empty;
			Wallet.Reset();
			Ships.Clear();
			Rank = 1;
			TutorialStage = TutorialState.Welcome;
			Journal.Reset();
			Achieves.Reset();
			MakeDefault();
		}

		public static bool AllSymbolsAvailable(string name)
		{
			return name != null && name.All(ch => NickAvailableChars.IndexOf(ch) >= 0);
		}

		public static bool IsValidNick(string name)
		{
			// Length must be 4 to 16 inclusive. For example, "abc" fails, and "abcd" passes
			// because every character is allowed.
			return name != null && name.Length <= MaxNickLength && name.Length >= MinNickLength && AllSymbolsAvailable(name);
		}

		public bool ChangeNick(string newNick)
		{
			if (!IsValidNick(newNick)) return false;
			NickName = newNick;
			SetModified(UserBlock.Info);
			return true;
		}

		public bool ChangeWeaponType(WeaponType newWeaponType)
		{
			// The weapon rule is read from the current ship's template. The change itself goes to
			// the ship, and User marks no block here.
			if(CurrentShip.Template.SettableWeapons.CanSetWeapon(newWeaponType))
			{
				CurrentShip.ChangeWeaponType(newWeaponType);
				return true;
			}
			return false;
		}

		public bool ChangeCurrentShip(ShipId shipId)
		{
			if (Ships[shipId] != null)
			{
				CurrentShipId = shipId;
				SetModified(UserBlock.GamePlay);
				return true;
			}
			return false;
		}

		private static Dictionary<Currency, int> GetShipsCosts(User user)
		{
			int gold = 0;
			int money = 0;
			// Sums the gold and money parts of the buy price of every owned ship.
			foreach (Ship ship in user.Ships)
			{
				if(ship == null) continue;

				Cost cost = ship.Template.BuyCost;
				gold += cost[Currency.Gold];
				money += cost[Currency.Money];
			}
			return new Dictionary<Currency, int>()
			{
				{Currency.Gold, gold},
				{Currency.Money, money}
			};
		}

		/// <summary>
		/// Total worth is the ships' buy prices plus wallet gold and money, with stars from the
		/// wallet alone. For example, one ship costing 100 money and a wallet of 50 money gives
		/// Money 150.
		/// </summary>
		public static Dictionary<Currency, int> GetEquipmentValue(User user)
		{
			var dictionary = GetShipsCosts(user);
			dictionary[Currency.Gold] += user.Wallet[Currency.Gold];
			dictionary[Currency.Money] += user.Wallet[Currency.Money];

			// Uses Add, not the indexer, because GetShipsCosts only fills Gold and Money.
			dictionary.Add(Currency.Stars, user.Wallet[Currency.Stars]);

			return dictionary;
		}

		public Dictionary<Currency, int> GetEquipmentValue()
		{
			return GetEquipmentValue(this);
		}

		/// <summary>
		/// Returns 100 when a one-time reward was already taken. Otherwise it returns the inner
		/// GiveReward's code: 0 when applied or when no reward is configured, 1 when the ship is
		/// not owned. Only a result of 0 sets the one-time flag.
		/// </summary>
		public int GiveReward(RewardReason reason, int param = -1)
		{
			if (!CanReceiveReward(reason))
				return 100;
			int result = GiveReward(RewardConfig.Get(reason, param));
			if(result == 0 && RewardConfig.IsOneTime(reason))
			{
				Journal.ReceivedOneTimeRewards[(int) reason] = true;
				SetModified(UserBlock.GamePlay);
			}
			return result;
		}

		public int GiveReward(Reward? preReward, bool forCurrentShip = false)
		{
			// A missing reward counts as success (0).
			if (preReward == null) return 0;
			Reward reward = preReward.Value;
			// A reward tied to a ship that is not owned is refused with 1 before anything is
			// applied. forCurrentShip skips this check and uses CurrentShip instead.
			if (!forCurrentShip && reward.ShipId != ShipId.None && Ships[reward.ShipId] == null) return 1;

			// Premium is added before hadPremium is read, so premium granted by this reward
			// already raises its own exp, money and stars.
			if (reward.Has(RewardElementType.Premium)) AddPremiumTime(reward.Premium);
			bool hadPremium = Premium;
			if (reward.Has(RewardElementType.Exp))
			{
				var ship = forCurrentShip ? CurrentShip : Ships[reward.ShipId];
				if(ship == null) throw new ArgumentException(string.Format("get reward for unexisted ship: {0}, user: {1}", reward.ShipId, this));
				int addedExp = reward.Exp(hadPremium);
				int levelBefore = ship.GetLevel();
				ship.AddExp(addedExp);
				Ships.Modified(ship.Id);
				Achieves.AddValue(AchieveId.EarnExp, addedExp);

				int levelAfter = ship.GetLevel();
				// Any level change counts once for LevelUpShip, even if several levels were gained
				// at once.
				if (levelAfter != levelBefore)
				{
					Achieves.AddValue(AchieveId.LevelUpShip, 1);
					if (levelAfter == ship.MaxLevel())
						Achieves.AddOnce(AchieveId.ShipMaxLevel, (int) ship.Id);
				}
			}
			if (reward.Has(RewardElementType.Slot))
			{
				Ships.ShipSlotsCount++;
				SetModified(UserBlock.GamePlay);
			}

			if (reward.Has(RewardElementType.Money))
			{
				int count = reward.Money(hadPremium);
				Wallet.AddMoney(Currency.Money, count);
				Achieves.AddValue(AchieveId.EarnMoney, count);
			}

			if (reward.Has(RewardElementType.Star))
			{
				int count = reward.Stars(hadPremium);
				Wallet.AddMoney(Currency.Stars, count);
				Achieves.AddValue(AchieveId.EarnStars, count);
			}

			// Gold is read directly from the reward. Unlike the other currencies, it does not
			// depend on premium or feed an achievement.
			if (reward.Has(RewardElementType.Gold))
			{
				int count = reward[RewardElementType.Gold];
				Wallet.AddMoney(Currency.Gold, count);
			}

			return 0;
		}

		/// <summary>
		/// Обновить обучение
		/// </summary>
		/// <param name="newStage">Новый этап обучения</param>
		/// <returns>фэйк если не был изменен, тру если здесь 1й раз</returns>
		public bool UpdateTutorialStage(TutorialState newStage)
		{
			// Only forward moves are accepted. An equal or earlier stage returns false and changes
			// nothing.
			if (Util.CompareTutorialStates(newStage, TutorialStage) <= 0) return false;

			if (newStage == TutorialState.Ended || newStage == TutorialState.Ended)
				Achieves.SetMaxValue(AchieveId.FinishTutorial, 1);

			TutorialStage = newStage;
			SetModified(UserBlock.GamePlay);
			return true;
		}

		public void ForceSetTutorialStage(TutorialState newStage, bool resetRewards = false)
		{
			// Going back to Welcome clears the tutorial one-time reward flags so they can be
			// earned again. Other stages keep them.
			if (newStage == TutorialState.Welcome)
				Journal.RemoveTutorialRewards();
			TutorialStage = newStage;
			SetModified(UserBlock.GamePlay);
		}

		public OperationResult UpgradeShip(ShipParameterType parameterType, ShipId shipId, bool buyForGold, bool doIt)
		{
			OperationResult result = Ships.CheckUpgrade(parameterType, shipId, Wallet, buyForGold);
			if (result != OperationResult.Ok) return result;
			// With doIt false this only returns CheckUpgrade's verdict.
			if (doIt) Ships.Upgrade(parameterType, shipId, Wallet, buyForGold);
			return OperationResult.Ok;
		}

		public OperationResult UpgradeAbility(ShipId shipId, AbilityId ability, bool buyForGold, bool doIt)
		{
			// shipId must name an owned ship, since Abilities is read from Ships[shipId] directly.
			// Money is checked before the ability's own rules.
			Cost? cost = Ships[shipId].Abilities.Cost(ability);

			if (cost == null) return OperationResult.CostNotDefined;
			if (!Wallet.CanPay(cost.Value, buyForGold)) return OperationResult.NoMoney;

			OperationResult result = Ships[shipId].Abilities.CheckUpgrade(ability);
			if (result != OperationResult.Ok) return result;

			if (doIt)
			{
				Wallet.PayCost(cost.Value, buyForGold, MoneyOperation.UpgradeAbility, (int) ability);
				Ships[shipId].Abilities.Upgrade(ability);
				Ships.Modified(shipId);
			}
			return OperationResult.Ok;
		}

		public OperationResult BuyRepair(ShipId shipId, DateTime when, bool doIt)
		{
			Ship ship = Ships[shipId];
			if (ship == null) return OperationResult.NoShip;
			// The repair price depends on the time passed in, so the check and the charge both use
			// the same when.
			Cost repairCost = ship.RepairCost(when);
			if (!Wallet.CanPay(repairCost)) return OperationResult.NoMoney;

			if (doIt)
			{
				Wallet.PayCost(repairCost, MoneyOperation.ShipRepair, (int) ship.Id);
				// Setting breaking to zero is what marks the ship repaired.
				ship.SetBreaking(TimeSpan.Zero);
				Ships.Modified(shipId);
			}

			return OperationResult.Ok;
		}

		public OperationResult BuyPremium(PremiumOffer offerType, bool doIt)
		{
			Cost cost = PaymentsConfig.GetPremiumCost(offerType);
			if (!Wallet.CanPay(cost)) return OperationResult.NoMoney;

			if (doIt)
			{
				Wallet.PayCost(cost, MoneyOperation.Premium, (int) offerType);
				// AddPremiumTime extends from the later of now and PremiumEnd, so buying while
				// premium is active adds to the remaining time.
				AddPremiumTime(PaymentsConfig.GetPremiumTimeSpan(offerType));
			}

			return OperationResult.Ok;
		}

		public OperationResult BuyNewShip(ShipId shipId, bool useGold, bool doIt)
		{
			// Slots are enforced here (ignoreSlots is false). A successful buy also makes the new
			// ship current.
			OperationResult result = Ships.CheckBuy(shipId, Wallet, useGold, false);
			if (result != OperationResult.Ok) return result;

			if (doIt)
			{
				Ships.BuyNewShip(shipId, useGold, Wallet);
				ChangeCurrentShip(shipId);
			}

			return OperationResult.Ok;
		}

		public OperationResult BuyNewSlot(bool doIt)
		{
			Cost newCost = Ships.GetNewSlotCost();
			if (!Wallet.CanPay(newCost)) return OperationResult.NoMoney;

			if (doIt)
			{
				// The number of the slot being bought is passed as the operation parameter, for
				// example 4 when going from 3 to 4 slots.
				Wallet.PayCost(newCost, MoneyOperation.BuySlot, Ships.ShipSlotsCount + 1);
				Ships.ShipSlotsCount++;
				SetModified(UserBlock.GamePlay);
			}

			return OperationResult.Ok;
		}

		public PlayerInfo MakePlayerInfo(ShipId ship)
		{
			return new PlayerInfo() {Id = Id, Nick = NickName, Ship = Ships[ship], Premium = Premium};
		}

		public TimeSpan GetPremiumDuration()
		{
			var now = DateTime.UtcNow;
			return PremiumEnd > now ? PremiumEnd - now : TimeSpan.Zero;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", NickName, Id);
		}

		#endregion

		#region private

		private void AddPremiumTime(TimeSpan time)
		{
			// For example, premium ending in 2 days plus 7 days bought ends 9 days from now. An
			// expired premium starts counting from now.
			var now = DateTime.UtcNow;
			if (now < PremiumEnd)
				now = PremiumEnd;
			PremiumEnd = now + time;
			SetModified(UserBlock.GamePlay);
		}

		private void SetModified(UserBlock block)
		{
			Modified.Set((int) block);
		}

		public bool CanReceiveReward(RewardReason reason)
		{
			// Repeatable reasons always pass. One-time reasons pass until their bit is set in the
			// journal.
			return !RewardConfig.IsOneTime(reason) || !Journal.ReceivedOneTimeRewards[(int) reason];
		}

		int CalcRating()
		{
			// Rating is the current ship's rating, plus 20 × its journal rate, plus 5 per owned
			// ship of a higher tier, counting at most 4 such ships. For example, rating 100, rate
			// 0.5 and 6 higher ships gives 100 + 10 + 20 = 130.
			return CurrentShip.Rating() + (int)(20f * Journal.ShipRate(CurrentShipId))
				+ 5 * Math.Min(4, Ships.CountShipsHigher(ShipConfig.Tier(CurrentShipId)));
		}

		#endregion
	}
}

/*
 * Holds a user's ships in an array indexed by ShipId, where a null entry means that ship is not
 * owned, and wraps buying, selling, upgrading and dependency checks around it. Most changes to a
 * ship are marked through Modified, which sets block 32 plus the ship id in the ModifiedBlocks
 * shared with the owning User, so code that edits a ship directly must call Modified itself. The
 * Check methods only test conditions and return an OperationResult. User calls them first and then
 * the matching method that changes state. Slot capacity in ShipSlotsCount is separate from the
 * array length, which is ShipConfig.MaxCount unless SetShips replaces the array.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using Common.Objects;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using TorriRex.Model.Meghuman;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
	public class Ships : IEnumerable<Ship> //обертка с массивом на случай если мы захотим делать кораблики невладения в другом слоте т.д
	{
		/// <summary>
		/// Indexed by (int)ShipId. Sized ShipConfig.MaxCount in the constructor, so the setter
		/// needs ship ids below that.
		/// </summary>
		private Ship[] _ships;

		/// <summary>
		/// Shared with User and its other parts. Ship changes set block 32 + ship id here.
		/// </summary>
		private readonly ModifiedBlocks<User> _modified;

		public int ShipSlotsCount; //кол-во доступных слоттов под кораблики

		internal Ships(ModifiedBlocks<User> modified)
		{
			_ships = new Ship[ShipConfig.MaxCount];
			_modified = modified;
		}

		#region core

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public Ship this[ShipId id]
		{
			// The setter writes the array directly and marks nothing modified, so Add and SellShip
			// pair it with Modified.
			get { return _ships.GetOrDefault((int) id); }
			internal set { _ships[(int) id] = value; }
		}

		public void SetShips(Ship[] ships)
		{
			// Replaces the whole array without marking anything. Its length becomes the bound for
			// Count and the enumerators.
			_ships = ships;
		}

		internal void Clear()
		{
			// Empties every entry but leaves ShipSlotsCount alone. User.Reset follows it with
			// MakeDefault.
			_ships.Fill(null);
		}

		public int Level(ShipId shipId)
		{
			//уровня нет и нет корабля 
			if (this[shipId] == null) return 0;
			// Unowned ships count as level 0, so any dependency above level 0 on a ship that is
			// not owned fails in Check.
			return this[shipId].GetLevel();
		}

		public int Count()
		{
			int result = 0;
			for (int i = 0; i < _ships.Length; i++)
				if (_ships[i] != null) ++result;
			return result;
		}

		public bool BuyNewShip(ShipId shipId, bool useGold, Wallet wallet)
		{
			Cost cost = ShipConfig.Get(shipId).BuyCost;
			// PayCost both tests and charges. If it fails, no ship is added. Slots and
			// dependencies are only checked in CheckBuy.
			if (wallet.PayCost(cost, useGold, MoneyOperation.BuyShip, (int) shipId))
			{
				var ship = new Ship(shipId);
				Add(ship);
				return true;
			}
			return false;
		}

		public void ForceBuyAndUpgradeAll()
		{
			// Adds each configured ship that is missing, raises it to max and marks it modified,
			// without cost, slot or dependency checks.
			foreach (var shipTemplate in ShipConfig.GetValues())
			{
				ShipId shipId = shipTemplate.Id;
				Ship ship = this[shipId];
				if (ship == null)
				{
					ship = new Ship(shipId);
					Add(ship);
				}
				ship.ForceMaxUpgrade();
				Modified(shipId);
			}
		}

		public void ForceUpgradeShip(ShipId id, ShipParameterType parameterType)
		{
			// No cost is taken and Modified is not called here, so the caller must mark the ship.
			Ship ship = this[id];
			int grade = ship.GetGrade(parameterType);
			ship.SetGrade(parameterType, grade + 1);
		}

		internal void Add(Ship ship)
		{
			// Null is ignored. A ship already stored under the same Id is overwritten.
			if (ship != null)
			{
				this[ship.Id] = ship;
				Modified(ship.Id);
			}
		}

		public void ForceAdd(Ship ship)
		{
			Add(ship);
		}

		public void Modified(ShipId ship)
		{
			// Ship blocks start at index 32. For example, a ShipId with value 2 sets block 34.
			// UserJournal uses block 1.
			_modified.Set(32 + (int)ship);
		}

		internal void MakeDefault()
		{
			var ship = new Ship(ShipId.Fisher);

			Add(ship);
			// The starting fisher takes one of the StartSlotsCount (3) slots, leaving 2 free.
			ShipSlotsCount = User.StartSlotsCount;
		}

		#endregion

		#region change

		public static Cost GetNewSlotCost()
		{
			// A flat 150 gold for every extra slot, whatever ShipSlotsCount is.
			return new Cost(Currency.Gold, 150);
		}

		public int CountAvailableShipSlots()
		{
			// Negative when more ships are owned than slots, for example after
			// ForceBuyAndUpgradeAll. CheckBuy treats any value <= 0 as no slot.
			return ShipSlotsCount - Count();
		}

		public OperationResult CheckBuy(ShipId shipId, Wallet wallet, bool useGold, bool ignoreSlots)
		{
			// The checks run in this order and report only the first failure: dependencies, then
			// money, then already owned, then free slots unless ignoreSlots.
			if (Check(ShipConfig.Get(shipId).Depends) != OperationResult.Ok) return OperationResult.NoDependency;
			if (!wallet.CanPay(ShipConfig.Get(shipId).BuyCost, useGold)) return OperationResult.NoMoney;
			if (this[shipId] != null) return OperationResult.AlreadyHas;
			if (!ignoreSlots && CountAvailableShipSlots() <= 0) return OperationResult.NoSlot;

			return OperationResult.Ok;
		}

		#endregion

		#region helpers

		public IEnumerator<Ship> GetEnumerator()
		{
			// Yields owned ships in ShipId order. Ids and NotBoughtIds walk the same array by
			// index.
			for (int i = 0; i < _ships.Length; i++)
			{
				if (_ships[i] != null) yield return _ships[i];
			}
		}

		public IEnumerable<ShipId> Ids()
		{
			for (int i = 0; i < _ships.Length; i++)
			{
				if (_ships[i] != null) yield return (ShipId) i;
			}
		}

		public IEnumerable<ShipId> NotBoughtIds()
		{
			for (int i = 0; i < _ships.Length; i++)
			{
				// Covers every empty index up to the array length, not only ids listed in
				// ShipConfig.
				if (_ships[i] == null) yield return (ShipId)i;
			}
		}

		public bool CanBuyNewShips()
		{
			// Ignores money and slots. It only looks for an unowned configured ship whose
			// dependencies are met, the same test GetAvailableToBuyShips uses.
			foreach (var ship in ShipConfig.GetValues())
			{
				if (this[ship.Id] == null && Check(ship.Depends) == OperationResult.Ok) return true;
			}
			return false;
		}

		public IEnumerable<ShipId> GetAvailableToBuyShips()
		{
			foreach (var template in ShipConfig.GetValues())
			{
				if (this[template.Id] == null && Check(template.Depends) == OperationResult.Ok) yield return template.Id;
			}
		}

		public bool SellShip(User user, ShipId shipId)
		{
			// Selling needs ownership and at least two ships, so this method never leaves the user
			// with none.
			if (this[shipId] != null && Count() > 1)
			{
				// The refund comes from the ship's own GetSellCost and is credited before the
				// entry is cleared.
				Cost sellCost = this[shipId].GetSellCost();
				user.Wallet.AddMoney(sellCost);
				this[shipId] = null;
				Modified(shipId);

				// If the sold ship was current, the lowest owned ShipId becomes current. The
				// Count() > 1 check guarantees one remains for First().
				if(user.CurrentShipId == shipId)
					user.ChangeCurrentShip(user.Ships.Ids().First());

				return true;
			}
			return false;
		}

		public Cost? GetUpgradeCost(ShipParameterType parameterType, ShipId shipId)
		{
			Ship ship = this[shipId];
			// Null when the ship is not owned.
			if (ship == null) return null;
			return ship.GetUpgradeCost(parameterType);
		}

		public OperationResult CheckUpgrade(ShipParameterType parameterType, ShipId shipId, Wallet wallet, bool useGold)
		{
			Ship ship = this[shipId];
			if (ship == null) return OperationResult.NoShip;
			if (ship.IsParameterMaxed(parameterType) ) return OperationResult.AlreadyHas;

			// A null wallet skips the money checks, so the result only says whether the ship
			// exists and the parameter can still be raised.
			if (wallet != null)
			{
				Cost? cost = GetUpgradeCost(parameterType, shipId);
				if (cost == null) return OperationResult.CostNotDefined;
				if (!wallet.CanPay(cost.Value, useGold)) return OperationResult.NoMoney;
			}

			return OperationResult.Ok;
		}

		public void Upgrade(ShipParameterType parameterType, ShipId shipId, Wallet wallet, bool useGold)
		{
			Ship ship = this[shipId];
			Cost? cost = GetUpgradeCost(parameterType, shipId);
			// Meant to run after CheckUpgrade returned Ok, as User.UpgradeShip does. It charges,
			// upgrades and marks the ship in that order.
			wallet.PayCost(cost.Value, useGold, MoneyOperation.UpgradeShip, (byte) parameterType);
			ship.Upgrade(parameterType);
			Modified(shipId);
		}

		public OperationResult Check(ShipDependency[] dependencies)
		{
			// Every dependency must hold. For example, needing level 3 fails while that ship is
			// level 2 or unowned (level 0). An empty array returns Ok.
			for (int i = 0; i < dependencies.Length; i++)
			{
				ShipDependency dep = dependencies[i];
				if (Level(dep.Ship) < dep.Level) return OperationResult.NoDependency;
			}
			return OperationResult.Ok;
		}

		public Ship FindShipByType(ShipType type)
		{
			// Returns the first owned ship, in ShipId order, whose configured type matches, or
			// null.
			foreach (var ship in this)
			{
				if (ShipConfig.GetShipType(ship.Id) == type) return ship;
			}
			return null;
		}

		public ShipDependency[] Unsatisfied(ShipDependency[] dependencies)
		{
			// Created only on the first failure, so the all-satisfied case returns null rather
			// than an empty array.
			List<ShipDependency> result = null;

			for (int i = 0; i < dependencies.Length; i++)
			{
				ShipDependency dep = dependencies[i];
				if (Level(dep.Ship) < dep.Level)
				{
					result = result ?? new List<ShipDependency>();
					result.Add(dep);
				}
			}
			return result != null ? result.ToArray() : null;
		}

		public int CountShipsHigher(int tier)
		{
			int result = 0;
			foreach (var ship in this)
			{
				// Counts owned ships in strictly higher tiers. User.CalcRating passes the current
				// ship's tier.
				if (ShipConfig.Tier(ship.Id) > tier)
					result++;
			}
			return result;
		}

		#endregion
	}
}

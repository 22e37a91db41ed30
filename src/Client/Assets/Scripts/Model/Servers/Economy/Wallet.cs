/*
 * Keeps a player's currency balances as a Cost and records credited payments by key. Changes flag
 * the wallet block in the shared modified set. Paying with useGold first converts enough gold to
 * cover any Money or Stars shortfall at fixed rates per 100 gold, then pays normally. OnPayed
 * fires for each successful payment, including the gold spent in an exchange. The serialization
 * setters replace state without flagging a change.
 */
using System;
using System.Collections.Generic;
using Common.Objects;
using TorriRex.Model.Server;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
	public class Wallet
	{
		public const int ExchangeDiv = 100;

		private readonly ModifiedBlocksBase _modified;
		private Cost _money;
		private readonly Dictionary<string, Payment> _payments = new Dictionary<string, Payment>();

		public event Action<Cost, MoneyOperation, int> OnPayed;

		public Wallet(ModifiedBlocksBase modified)
		{
			_modified = modified;
			_money = default(Cost);
		}

		public IEnumerable<Payment> Payments
		{
			get { return _payments.Values; }
		}

		/// <summary>
		/// A duplicate key is rejected without crediting anything, so each payment adds money once.
		/// </summary>
		public bool AddPayment(Payment payment)
		{
			var key = payment.Key;
			if (!_payments.ContainsKey(key))
			{
				_payments[key] = payment;
				AddMoney(payment.Currency, payment.Amount);
				
				return true;
			}

			// Здесь уже этот платеж есть.
			return false;
		}

		public int this[Currency currency] { get { return _money[currency]; } }
		public Cost Money { get { return _money; } }

		public bool CanPay(Cost cost)
		{
			return _money.CanPay(cost);
		}

		/// <summary>
		/// The shortfall is exchanged first. If there is not enough gold, it returns false before
		/// anything is spent.
		/// </summary>
		public bool PayCost(Cost cost, bool useGold, MoneyOperation op, int itemId)
		{
			if (useGold)
			{
				if (ChangeMoneyForCost(cost) < 0)
					return false;
			}

			return PayCost(cost, op, itemId);
		}

		public bool PayCost(Cost cost, MoneyOperation op, int itemId)
		{
			if (!CanPay(cost))
				return false;

			Modified();
			_money -= cost;

			if (OnPayed != null)
				OnPayed(cost, op, itemId);
			
			return true;
		}

		public void AddMoney(Currency currency, int value)
		{
			AddMoney(new Cost(currency, value));
		}

		public void AddMoney(Cost cost)
		{
			_money = _money + cost;
			Modified();
		}

		internal void Reset()
		{
			_money = default(Cost);
		}

		#region Обмен валюты

		/// <summary>
		/// Returns -1 if gold is short or the currency has no rate, 0 if the exchange would yield
		/// nothing, and otherwise the amount added. 3 gold to Money gives 3*1000/100 = 30. 3 gold
		/// to Stars gives 6/100 = 0, so no gold is taken. The long cast keeps the product from
		/// overflowing int.
		/// </summary>
		private int ChangeMoney(int goldToChange, Currency receivedCur)
		{
			if (this[Currency.Gold] < goldToChange)
				return -1;

			var rate = ExchangeRate(receivedCur);
			if (rate < 0)
				return -1;

			var addedMoney = (int)(goldToChange * (long)rate / ExchangeDiv);
			if (addedMoney <= 0)
				return 0;
			// The item id of the exchange payment is the received currency's value.
			PayCost(new Cost(Currency.Gold, goldToChange), MoneyOperation.ChangeMoney, (byte)receivedCur);
			AddMoney(receivedCur, addedMoney);
			return addedMoney;
		}

		/// <summary>
		/// Returns 0 when the balance already covers value. Otherwise it returns the gold needed
		/// for the missing part only.
		/// </summary>
		private int GoldToHaveCurrency(Currency currency, int value)
		{
			var requiredMoney = value - this[currency];
			return requiredMoney > 0 ? RequiredGoldForGetCurrency(currency, requiredMoney) : 0;
		}

		public int GoldToChangeForPrice(Cost cost)
		{
			var changes = GoldToHaveCurrency(Currency.Money, cost[Currency.Money]) + GoldToHaveCurrency(Currency.Stars, cost[Currency.Stars]);
			return changes;
		}

		/// <summary>
		/// With gold allowed, this checks only that the gold balance covers the gold needed for the
		/// Money and Stars shortfalls.
		/// </summary>
		public bool CanPay(Cost cost, bool useGold)
		{
			if (useGold)
				return this[Currency.Gold] >= GoldToChangeForPrice(cost);
			return CanPay(cost);
		}

		private int ChangeMoneyForCost(Cost cost)
		{
			var extraMoney = GoldToHaveCurrency(Currency.Money, cost[Currency.Money]);
			var extraStars = GoldToHaveCurrency(Currency.Stars, cost[Currency.Stars]);

			if (this[Currency.Gold] >= extraMoney + extraStars)
			{
				var addedMoney = ChangeMoney(extraMoney, Currency.Money);
				addedMoney += ChangeMoney(extraStars, Currency.Stars);
				return addedMoney;
			}
			return -1;
		}

		public override string ToString()
		{
			return string.Format("{{Money: {0}}}", _money);
		}

		#endregion

		#region Сериализация

		public void SetMoney(Cost money)
		{
			_money = money;
		}

		public void SetPayments(IEnumerable<Payment> payments)
		{
			_payments.Clear();
			foreach (var payment in payments)
			{
				_payments.Add(payment.Key, payment);
			}
		}

		#endregion

		/// <summary>
		/// Marks the Wallet user block in the shared modified set.
		/// </summary>
		private void Modified()
		{
			_modified.Set((int)UserBlock.Wallet);
		}

		/// <summary>
		/// Amount of a currency received per ExchangeDiv (100) gold. -1 marks a currency that
		/// cannot be bought.
		/// </summary>
		public static int ExchangeRate(Currency receivedCur)
		{
			switch (receivedCur)
			{
				case Currency.Money:
					return 1000;
				case Currency.Stars:
					return 2;
				default:
					return -1;
			}
		}

		public static int RequiredGoldForGetCurrency(Currency cur, int value)
		{
			if (value == 0)
				return 0;

			var rate = ExchangeRate(cur);
			if (rate < 0)
				return -1;

			// Rounds up so the gold always buys at least value. 25 Money needs (2500+999)/1000 = 3
			// gold, which yields 30. 1 Star needs (100+1)/2 = 50 gold, which yields exactly 1.
			return (value * ExchangeDiv + rate - 1) / rate;
		}
	}
}

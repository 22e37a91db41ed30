/*
 * A value type holding amounts of three currencies. It offers an indexer by Currency, a
 * per-currency affordability check, value equality and hashing, component-wise addition and
 * subtraction, and a compact text form.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace TorriRex.Model.Types
{
    public struct Cost
    {
        /// <summary>
        /// Default value, with every amount zero.
        /// </summary>
        public static readonly Cost Zero = new Cost();

        public int Money;
        public int Gold;
        public int Stars;

        /// <summary>
        /// Sets one currency and leaves the others at zero. Example: (Currency.Money, 100) gives
        /// Money 100, Gold 0, Stars 0.
        /// </summary>
        public Cost(Currency currency, int value) : this()
        {
            this[currency] = value;
        }

        /// <summary>
        /// Any currency other than the three fields throws InvalidEnumArgumentException, both when
        /// getting and setting.
        /// </summary>
        public int this[Currency currency]
        {
            get
            {
                switch (currency)
                {
                    case Currency.Money: return Money;
                    case Currency.Gold: return Gold;
                    case Currency.Stars: return Stars;
                    default: throw new InvalidEnumArgumentException(string.Format("Get unknown currency: {0}", currency));
                }
            }
            set
            {
                switch (currency)
                {
                    case Currency.Money: Money = value; break;
                    case Currency.Gold: Gold = value; break;
                    case Currency.Stars: Stars = value; break;
                    default: throw new InvalidEnumArgumentException(string.Format("Set unknown currency: {0}", currency));
                }
            }
        }

        /// <summary>
        /// Each currency is compared on its own. Example: {Money 100, Gold 5} can pay {Money 50,
        /// Gold 6} in money but not in gold, so the result is false.
        /// </summary>
        public bool CanPay(Cost rhs)
        {
            return (Money >= rhs.Money) && (Gold >= rhs.Gold) && (Stars >= rhs.Stars);
        }

        public bool Equals(Cost other)
        {
            return Money == other.Money && Gold == other.Gold && Stars == other.Stars;
        }

        /// <summary>
        /// Requires the exact runtime type, so only a boxed Cost can be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (obj.GetType() != GetType()) return false;
            return Equals((Cost)obj);
        }

        /// <summary>
        /// unchecked lets the multiply wrap instead of throwing in a checked build.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = Money;
                hashCode = (hashCode * 397) ^ Gold;
                hashCode = (hashCode * 397) ^ Stars;
                return hashCode;
            }
        }

        /// <summary>
        /// Leaves out zero fields and turns the trailing comma into '}'. Example: Money 100 and
        /// Stars 2 give "{Money: 100,Stars: 2}", and all zeros give "{ZERO}".
        /// </summary>
        public override string ToString()
        {
            var res = new StringBuilder();
            res.Append("{");
            int okLength = res.Length;
            if (Money != 0) res.Append("Money: ").Append(Money).Append(",");
            if (Gold != 0) res.Append("Gold: ").Append(Gold).Append(",");
            if (Stars != 0) res.Append("Stars: ").Append(Stars).Append(",");
            if (res.Length == okLength) res.Append("ZERO}");
            else res[res.Length - 1] = '}';
            return res.ToString();
        }

        public static bool operator ==(Cost lhs, Cost rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(Cost lhs, Cost rhs)
        {
            return !(lhs == rhs);
        }

        public static Cost operator +(Cost lhs, Cost rhs)
        {
            return new Cost
                   {
                       Money = lhs.Money + rhs.Money,
                       Gold = lhs.Gold + rhs.Gold,
                       Stars = lhs.Stars + rhs.Stars,
                   };
        }

        /// <summary>
        /// Results can be negative; CanPay tells whether subtracting leaves every component at zero
        /// or above.
        /// </summary>
        public static Cost operator -(Cost lhs, Cost rhs)
        {
            return new Cost
            {
                Money = lhs.Money - rhs.Money,
                Gold = lhs.Gold - rhs.Gold,
                Stars = lhs.Stars - rhs.Stars,
            };
        }
    }
}

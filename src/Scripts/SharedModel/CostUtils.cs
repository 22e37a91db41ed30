/*
 * Extension methods that move Cost values to and from a 7-bit encoded byte stream and a
 * string-keyed dictionary form. Both forms handle the fields in the order Money, Gold, Stars.
 */
using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Model
{
    public static class CostUtils
    {
        /// <summary>
        /// ReadCost must read the fields in this same order.
        /// </summary>
        public static void WriteCost(this ByteWriter writer, Cost cost)
        {
            writer.Write7BitEncodedInt(cost.Money);
            writer.Write7BitEncodedInt(cost.Gold);
            writer.Write7BitEncodedInt(cost.Stars);
        }

        public static Cost ReadCost(this ByteReader reader)
        {
            return new Cost
                   {
                       Money = reader.Read7BitEncodedInt(),
                       Gold = reader.Read7BitEncodedInt(),
                       Stars = reader.Read7BitEncodedInt(),
                   };
        }

	    /// <summary>
	    /// The object must be an IDictionary&lt;string, object&gt; holding all three keys.
	    /// Otherwise the cast throws InvalidCastException, or the indexer throws
	    /// KeyNotFoundException.
	    /// </summary>
	    public static Cost ParseCost(this object obj)
        {
	        var src = (System.Collections.Generic.IDictionary<string, object>)obj;
			return new Cost
						{
							Money = src["Money"].Parse7BitEncodedInt(),
							Gold = src["Gold"].Parse7BitEncodedInt(),
							Stars = src["Stars"].Parse7BitEncodedInt(),
						};
		}

		/// <summary>
		/// Produces the same key layout that ParseCost expects.
		/// </summary>
		public static object RenderCost(this Cost value)
		{
			var dst = new System.Collections.Generic.Dictionary<string, object>();
			dst["Money"] = JsonUtils.Render7BitEncodedInt(value.Money);
			dst["Gold"] = JsonUtils.Render7BitEncodedInt(value.Gold);
			dst["Stars"] = JsonUtils.Render7BitEncodedInt(value.Stars);
			return dst;
		}
	}
}

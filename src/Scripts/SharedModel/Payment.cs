/*
 * A payment record and extension methods that write it to a byte stream, read it back, and convert
 * it to and from a string-keyed dictionary. The binary form starts with a format number that the
 * reader reads and discards, so fields must be read in exactly the order they are written.
 */
using Common.Net;
using Common.Nexus;
using TorriRex.Model.Types;
using System;

namespace TorriRex.Model
{
    public class Payment
    {
        public UserCredentialsType Type;
        public string OrderId;

        public Currency Currency;
        public int Amount;

        public DateTime Time;
        /// <summary>
        /// Combines credential type and order id, so the same order id under two credential types
        /// yields two different keys.
        /// </summary>
        public string Key { get { return string.Format("{0}.{1}", Type, OrderId); } }

        public override string ToString() { return string.Format("{{Type: {0}, OrderId: {1}, Currency: {2}, Amount: {3}, Time: {4}}}", Type, OrderId, Currency, Amount, Time); }
    }

    public static class PaymentIo
    {
        /// <summary>
        /// The leading 1 is the format number. Currency is narrowed to a byte before encoding.
        /// </summary>
        public static void WritePayment(this ByteWriter writer, Payment value)
        {
            writer.Write7BitEncodedInt(1);
            writer.Write7BitEncodedInt((int)value.Type);
            writer.WriteString(value.OrderId);
            writer.Write7BitEncodedInt((byte)value.Currency);
            writer.Write7BitEncodedInt(value.Amount);
            writer.WriteDateTime(value.Time);
        }

        /// <summary>
        /// Discards the format number, then reads fields in WritePayment's order.
        /// </summary>
        public static Payment ReadPayment(this ByteReader reader)
        {
            reader.Read7BitEncodedInt();
            return new Payment
                {
                    Type = (UserCredentialsType)reader.Read7BitEncodedInt(),
                    OrderId = reader.ReadString(),
                    Currency = (Currency)reader.Read7BitEncodedInt(),
                    Amount = reader.Read7BitEncodedInt(),
                    Time = reader.ReadDateTime(),
                };
        }

	    /// <summary>
	    /// Same field names as RenderPayment. A missing key or a wrong object type throws.
	    /// </summary>
	    public static Payment ParsePayment(this object obj)
	    {
		    var src = (System.Collections.Generic.IDictionary<string, object>)obj;
			return new Payment
			       	{
						 Type = (UserCredentialsType)src["Type"].Parse7BitEncodedInt(),
						 OrderId = src["OrderId"].ParseString(),
						 Currency = (Currency)src["Currency"].Parse7BitEncodedInt(),
						 Amount = src["Amount"].Parse7BitEncodedInt(),
						 Time = src["Time"].ParseDateTime(),
			       	};
	    }

	    public static object RenderPayment(this Payment value)
	    {
		    var dst = new System.Collections.Generic.Dictionary<string, object>();
			dst["Type"] = JsonUtils.Render7BitEncodedInt((int)value.Type);
			dst["OrderId"] = JsonUtils.RenderString(value.OrderId);
			dst["Currency"] = JsonUtils.Render7BitEncodedInt((int)value.Currency);
			dst["Amount"] = JsonUtils.Render7BitEncodedInt(value.Amount);
			dst["Time"] = JsonUtils.RenderDateTime(value.Time);
			return dst;
	    }
    }
}

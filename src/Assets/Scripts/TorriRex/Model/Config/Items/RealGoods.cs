/*
 * Config for goods that can be bought. Each RealGood has an id, titles, a price in some currency
 * and an amount, and RealGoods stores the list as a serialized ConfigItem with its own sign.
 */
using Common.Nexus;
using TorriRex.Model.Types;

namespace TorriRex.Model.Config
{
    public struct RealGood
    {
        public string Id;
        public string PhotoUrl;
        public string Title;
        public string FirstTitle;
        public int Price;
        public Currency Currency;
        public int Amount;

        public override string ToString()
        {
            return
                $"{{Id: {Id}, PhotoUrl: {PhotoUrl}, Title: {Title}, FirstTitle: {FirstTitle}, Price: {Price}, Currency: {Currency}, Amount: {Amount}}}";
        }
    }

    public class RealGoods : ConfigItem
    {
        private const uint Sign = 0x29704BD5;
        public RealGood[] Goods;

        public RealGoods(IIoProvider ioProvider) : base(ConfigItemId.RealGoods, Sign, new ConfigSerialization<RealGoods>(ioProvider))
        {
        }

        public override string ToString()
        {
            return $"{{Goods: {Output.Enumerable(Goods)}}}";
        }

        /// <summary>
        /// Linear scan that returns the first good whose Id matches by ordinal, case-sensitive
        /// comparison; no match gives null.
        /// </summary>
        public RealGood? FindGood(string id)
        {
            foreach (var good in Goods)
                if (good.Id == id)
                    return good;
            return null;
        }
    }
}

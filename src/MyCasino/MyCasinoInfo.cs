using System.Collections.Generic;
using System.Xml.Linq;
using TELRELOR;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MyCasino
{
    /// <summary>
    /// The player's casino shop read from the "myCasino" file: the daily boost card slots, the
    /// suitcases and dollar packages on sale and the price coefficient for boosts the server has not priced.
    /// </summary>
    public class MyCasinoInfo : IXmlInfo
    {
        public List<CasinoItem> dailyBoostItems = new List<CasinoItem>();
        public List<CasinoItem> suitcaseItems = new List<CasinoItem>();
        public List<CasinoItem> dollarItems = new List<CasinoItem>();

        public MyCasinoInfo(XElement xel)
        {
            Load(xel);
        }

        public ObscuredFloat ItemsCoefficient { get; private set; }

        public void Load(XElement xel)
        {
            ItemsCoefficient = xel.FloatAttribute("itemsCoefficient", 1f);

            foreach (var xitem in xel.Elements("dailyBoost"))
            {
                dailyBoostItems.Add(new CasinoDailyBoostItem(xitem));
            }

            // The suitcase page asks for index 0 as the best suitcase, so the file lists them from
            // the best down.
            foreach (var xitem in xel.Elements("suitcase"))
            {
                suitcaseItems.Add(new CasinoSuitcaseItem(xitem));
            }

            foreach (var xitem in xel.Elements("dollars"))
            {
                dollarItems.Add(new CasinoDollarItem(xitem));
            }
        }
    }
}

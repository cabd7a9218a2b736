using System.Xml.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    /// <summary>
    /// One brick pack: its product id, its price in money and the bricks it gives, base bricks
    /// plus bonus bricks.
    /// </summary>
    public class StoreItemInfo : IXmlInfo
    {
        public StoreItemInfo(XElement xel)
        {
            Load(xel);
        }

        public ObscuredString itemId { get; private set; }
        public float price { get; private set; }
        public string priceText { get; private set; }
        protected ObscuredInt bricks;
        protected ObscuredInt bonus;

        public virtual void Load(XElement xel)
        {
            itemId = xel.StringAttribute("id", string.Empty);
            price = xel.FloatAttribute("price", 0f);
            priceText = xel.StringAttribute("priceText", string.Empty);
            bricks = xel.IntAttribute("bricks", 0);
            bonus = xel.IntAttribute("bonus", 0);
        }

        public int GetBricks(float coinValue)
        {
            return Mathf.RoundToInt(bricks * coinValue);
        }

        /// <summary>
        /// Base and bonus bricks, e.g. 1000 and 200 give 1200.
        /// </summary>
        public int GetValue()
        {
            return bricks + bonus;
        }

        public int Total(float coinValue)
        {
            return Mathf.RoundToInt(GetValue() * coinValue);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SolvoTix;

namespace TELRELOR
{
    /// <summary>
    /// The brick packs on sale for real money, read from the "store" file, and the hot deal: one
    /// pack with extra bricks and suitcase spins, offered for HotTime minutes at most every
    /// HotLimit hours.
    /// </summary>
    [CSingleton(true)]
    public class Store : CSingleton<Store>
    {
        private Dictionary<string, StoreItemInfo> items = new Dictionary<string, StoreItemInfo>();

        public StoreHotItemInfo hotItem;

        public int HotLimit { get; private set; }
        public int HotTime { get; private set; }

        protected override void Init()
        {
            XElement xstore = Utils.LoadConfigXML("store").Root;
            HotLimit = xstore.IntAttribute("hotLimit", 24);
            HotTime = xstore.IntAttribute("hotTime", 60);

            foreach (var xitem in xstore.Elements("item"))
            {
                StoreItemInfo item = new StoreItemInfo(xitem);
                items.Add(item.itemId, item);
            }

            hotItem = new StoreHotItemInfo(xstore.Element("hotItem"));
            items.Add(hotItem.itemId, hotItem);
        }

        /// <summary>
        /// Null for an id the store does not sell.
        /// </summary>
        public StoreItemInfo GetItemByID(string itemId)
        {
            StoreItemInfo item;
            if (itemId != null && items.TryGetValue(itemId, out item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// Run on each connection to the server: once the running deal is over and the next one is
        /// due, a new hot deal starts now.
        /// </summary>
        public void CheckShopHit()
        {
            GameManager gm = CSingleton<GameManager>.Instance;
            DateTime now = Utils.Now();

            if (now >= gm.NextHotDealTime && now >= gm.StartHotDealTime.AddMinutes(HotTime))
            {
                gm.StartHotDealTime = now;
                gm.NextHotDealTime = now.AddHours(HotLimit);
            }

            gm = null;
        }
    }
}

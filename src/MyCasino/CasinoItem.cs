using System.Xml.Linq;
using TELRELOR;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MyCasino
{
    /// <summary>
    /// One offer of the player's casino shop: a translation key, a price and the currency it is
    /// paid in ("bricks").
    /// </summary>
    public class CasinoItem : IXmlInfo
    {
        public CasinoItem(XElement xel)
        {
            Load(xel);
        }

        public ObscuredString Key { get; protected set; }
        public ObscuredInt Price { get; protected set; }
        public ObscuredString Type { get; protected set; }
        public string Sprite { get; protected set; }

        public virtual void Load(XElement xel)
        {
            Key = xel.StringAttribute("key", string.Empty);
            Price = xel.IntAttribute("price", 0);
            Type = xel.StringAttribute("type", "bricks");
            Sprite = xel.StringAttribute("sprite", string.Empty);
        }
    }
}

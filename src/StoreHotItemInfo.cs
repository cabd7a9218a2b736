using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    /// <summary>
    /// The hot deal's pack, which also gives suitcase spins.
    /// </summary>
    public class StoreHotItemInfo : StoreItemInfo
    {
        private ObscuredInt spins;

        public StoreHotItemInfo(XElement xel) : base(xel)
        {
        }

        public override void Load(XElement xel)
        {
            base.Load(xel);
            spins = xel.IntAttribute("spins", 0);
        }

        public int GetSpins()
        {
            return spins;
        }
    }
}

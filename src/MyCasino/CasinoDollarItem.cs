using System.Xml.Linq;
using TELRELOR;
using CodeStage.AntiCheat.ObscuredTypes;

namespace MyCasino
{
    /// <summary>
    /// Dollars bought with bricks; Amount is the level-1 amount, scaled by the level coefficient
    /// when shown.
    /// </summary>
    public class CasinoDollarItem : CasinoItem
    {
        public CasinoDollarItem(XElement xel) : base(xel)
        {
        }

        public ObscuredInt Amount { get; private set; }

        public override void Load(XElement xel)
        {
            base.Load(xel);
            Amount = xel.IntAttribute("amount", 0);
        }
    }
}

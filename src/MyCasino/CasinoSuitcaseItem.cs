using System.Xml.Linq;
using TELRELOR;

namespace MyCasino
{
    /// <summary>
    /// A suitcase bought with bricks; Sprite names the suitcase picture.
    /// </summary>
    public class CasinoSuitcaseItem : CasinoItem
    {
        public CasinoSuitcaseItem(XElement xel) : base(xel)
        {
        }
    }
}

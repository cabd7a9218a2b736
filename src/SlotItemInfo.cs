using System.Collections.Generic;
using System.Xml.Linq;

namespace TELRELOR
{
    /// <summary>
    /// One reel symbol of a machine: its sprite, how often it lands and what a run of it pays.
    /// winValues[n] is the bet multiple of a run of n; a run shorter than 3 pays 0 in the data.
    /// </summary>
    public class SlotItemInfo
    {
        public char symbol;
        public string spriteName;
        public int weight;
        public List<int> winValues = new List<int>();

        public SlotItemInfo(XElement xel)
        {
            symbol = xel.StringAttribute("symbol", "?")[0];
            spriteName = xel.StringAttribute("sprite", "item" + symbol);
            weight = xel.IntAttribute("weight", 1);
            string win = xel.StringAttribute("win", "0,0,0,0,0,0");
            foreach (string val in win.Split(','))
            {
                winValues.Add(int.Parse(val.Trim()));
            }
        }
    }
}

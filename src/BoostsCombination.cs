using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace TELRELOR
{
    /// <summary>
    /// The boosts that are on for one tournament player. The server takes them in two forms: "bl",
    /// the boost ids joined by commas ("1,3"), and "boost", the version 1 form, one number in which
    /// the boost with id n is the bit 1 &lt;&lt; (n - 1) ("5" for ids 1 and 3). A user element is read
    /// from its "bl" child, or from "boost" when an old server sends no "bl".
    /// </summary>
    public class BoostsCombination
    {
        private HashSet<BoostType> boosts = new HashSet<BoostType>();

        public BoostsCombination()
        {
        }

        public BoostsCombination(BoostType bt)
        {
            SetBoost(bt, true);
        }

        public BoostsCombination(XElement xel)
        {
            XElement list = xel.Element("bl");
            if (list != null)
            {
                foreach (string id in list.Value.Split(','))
                {
                    int value;
                    if (int.TryParse(id, out value))
                    {
                        SetBoost(GetBoostServerIdValue(value), true);
                    }
                }
            }
            else
            {
                int flags = xel.ChildIntValue("boost");
                foreach (BoostType bt in Enum.GetValues(typeof(BoostType)))
                {
                    if ((flags & ServerIdValueVersion1(bt)) != 0)
                    {
                        SetBoost(bt, true);
                    }
                }
            }
        }

        public bool IsBoostOn(BoostType bt)
        {
            return boosts.Contains(bt);
        }

        public void SetBoost(BoostType bt, bool on)
        {
            if (on && bt != BoostType.none)
            {
                boosts.Add(bt);
            }
            else
            {
                boosts.Remove(bt);
            }
        }

        public void Set(BoostsCombination other)
        {
            boosts = new HashSet<BoostType>(other.boosts);
        }

        public void Clear()
        {
            boosts.Clear();
        }

        public bool AnythingOn()
        {
            return boosts.Count > 0;
        }

        /// <summary>
        /// The ids in the order of BoostType, e.g. "1,3"; empty when nothing is on.
        /// </summary>
        public string GetStringForServer()
        {
            List<string> ids = new List<string>();
            foreach (BoostType bt in Enum.GetValues(typeof(BoostType)))
            {
                if (IsBoostOn(bt))
                {
                    ids.Add(((int)bt).ToString());
                }
            }
            return string.Join(",", ids.ToArray());
        }

        /// <summary>
        /// The bits of the boosts that are on, e.g. "5"; "0" when nothing is on.
        /// </summary>
        public string GetStringForServerVersion1()
        {
            int flags = 0;
            foreach (BoostType bt in boosts)
            {
                flags |= ServerIdValueVersion1(bt);
            }
            return flags.ToString();
        }

        /// <summary>
        /// A boost id of the server is the number of its BoostType; an unknown id gives none.
        /// </summary>
        public static BoostType GetBoostServerIdValue(int value)
        {
            return Enum.IsDefined(typeof(BoostType), value) ? (BoostType)value : BoostType.none;
        }

        /// <summary>
        /// A version 1 id is the boost's bit, 1 &lt;&lt; (id - 1); a value that is no boost's bit gives none.
        /// </summary>
        public static BoostType GetBoostServerIdValueVersion1(int value)
        {
            foreach (BoostType bt in Enum.GetValues(typeof(BoostType)))
            {
                if (bt != BoostType.none && ServerIdValueVersion1(bt) == value)
                {
                    return bt;
                }
            }
            return BoostType.none;
        }

        private static int ServerIdValueVersion1(BoostType bt)
        {
            return bt == BoostType.none ? 0 : 1 << ((int)bt - 1);
        }
    }
}

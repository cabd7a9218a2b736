/*
 * Reads a machine's settings from the attributes of one XML element into read-only properties, and
 * turns the optional specialGameMode text into a SpecialGameType, from which specialGame and
 * SpecialGameIsMegaWin are derived.
 */
using System.Xml.Linq;

namespace TELRELOR
{
    public class MachineInfo : IXmlInfo
    {
        /// <summary>
        /// Every property is filled by Load, which stays public so the same object can be read
        /// again from another element.
        /// </summary>
        public MachineInfo(XElement xel)
        {
            Load(xel);
        }

        public int assetNum { get; private set; }
        public string
            name { get; private set; }
        public string banner { get; private set; }
        public string bonusGame { get; private set; }
        public bool bundle { get; private set; }
        public int bundleVersion { get; private set; }

        public bool specialGame { get; private set; }
        public SpecialGameType specialGameType { get; private set; }

        public bool SpecialGameIsMegaWin
        {
            get
            {
                return specialGameType == SpecialGameType.megaWin ||
                       specialGameType == SpecialGameType.megaWinProgress;
            }
        }

        public void Load(XElement node)
        {
            assetNum = node.IntAttribute("assetNum", 0);
            name = node.StringAttribute("name");
            banner = node.StringAttribute("banner");
            bonusGame = node.StringAttribute("bonusGame");
            // Only the value 1 sets bundle; the fallback is 0, and any other number, such as 2,
            // also gives false.
            bundle = node.IntAttribute("bundle", 0) == 1;
            // The fallback version here is 1 rather than 0.
            bundleVersion = node.IntAttribute("bundleVersion", 1);

            string specialGameMode = node.StringAttribute("specialGameMode");

            // Reset first so a second Load never keeps the previous type; text that matches none
            // of the four cases, including a case difference such as "MegaWin", leaves it none.
            specialGameType = SpecialGameType.none;

            if (!string.IsNullOrEmpty(specialGameMode))
            {
                switch (specialGameMode)
                {
                    case "megaWin":
                        specialGameType = SpecialGameType.megaWin;
                        break;
                    case "megaWinProgress":
                        specialGameType = SpecialGameType.megaWinProgress;
                        break;
                    case "multiply":
                        specialGameType = SpecialGameType.multiply;
                        break;
                    case "wilds":
                        specialGameType = SpecialGameType.wilds;
                        break;
                }
            }

            specialGame = (specialGameType != SpecialGameType.none);
        }
    }
}

/*
 * Base for tournament boost results: reads the boosts string and resolves which BoostType the
 * server named.
 */
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;

namespace TELRELOR
{
    public class XMLResultTournamentBoostItem : XMLResultTournament
    {
        public XMLResultTournamentBoostItem(XElement xmlRoot) : base(xmlRoot)
        {
        }

        public ObscuredString Boosts { get; private set; }

        public BoostType BoostItem { get; protected set; }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);

            Boosts = xel.ChildStringValue("boosts");

            // A missing bi element gives -1, which falls back to the older boostItem element and
            // its version-1 mapping; any other value goes through GetBoostServerIdValue.
            int newBoostItem = xel.ChildIntValue("bi", -1);

            if (newBoostItem == -1) // old server, we waiting old servers deleting
            {
                int boostItemBackVer = xel.ChildIntValue("boostItem");
                BoostItem = BoostsCombination.GetBoostServerIdValueVersion1(boostItemBackVer);
            }
            else
            {
                BoostItem = BoostsCombination.GetBoostServerIdValue(newBoostItem);
            }

            return true;
        }
    }
}

/*
 * Holds one player's entry in a tournament ranking: id, name, points, active flag and applied
 * boosts. It is filled either from a user XML element or directly from values; in the second case
 * the player is active, and an empty BoostsCombination replaces a null one.
 */
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;

namespace TELRELOR
{
    public class XMLResultTournamentUserInfo : XMLResult
    {
        public XMLResultTournamentUserInfo(XElement xmlRoot) : base(xmlRoot)
        {
        }

        public XMLResultTournamentUserInfo(string uid, string name, int points, BoostsCombination boostCombin = null)
        {
            UserId = uid;
            Name = name;
            Points = points;

            if (boostCombin == null)
            {
                AppliedBoosts = new BoostsCombination();
            }
            else
            {
                AppliedBoosts = boostCombin;
            }

            Active = true;
        }

        public ObscuredString UserId { get; private set; }
        public ObscuredString Name { get; private set; }
        public ObscuredInt Points { get; private set; }

        public ObscuredBool Active { get; private set; }

        public BoostsCombination AppliedBoosts { get; private set; }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);

            UserId = xel.ChildStringValue("uid");
            Name = xel.ChildStringValue("name");
            Points = xel.ChildIntValue("points");

            // BoostsCombination reads the boosts from the same user element.
            AppliedBoosts = new BoostsCombination(xel);
            // A missing active element defaults to 1, so the entry counts as active; any value
            // other than 1 marks it inactive.
            Active = xel.ChildIntValue("active", 1) == 1;

            return true;
        }
    }
}

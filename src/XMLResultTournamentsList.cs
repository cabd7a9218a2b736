/*
 * Parses the list of tournaments a casino offers, making one XMLResultTournamentInfo per
 * tournament element and tagging each with the list's casinoId.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    public class XMLResultTournamentsList : XMLResult
    {
        public XMLResultTournamentsList(XElement xmlRoot) : base(xmlRoot)
        {

        }

        public ObscuredInt CasinoId { get; set; }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);

            CasinoId = xel.ChildIntValue("casinoId");

            XElement itemTournaments = xel.Element("tournaments");
            // Without a tournaments element, parsing reports failure and the list stays empty.
            if (itemTournaments == null)
            {
                return false;
            }

            var xeTournaments = itemTournaments.Elements("tournament");
            foreach (XElement xeTournament in xeTournaments)
            {
                var res = new XMLResultTournamentInfo(xeTournament);
                // XMLResultTournamentInfo does not read a casino id from its own element, so the
                // id is copied from the list.
                res.CasinoId = CasinoId;
                tournaments.Add(res);
            }


            return true;
        }

        public List<XMLResultTournamentInfo> tournaments = new List<XMLResultTournamentInfo>();
    }
}

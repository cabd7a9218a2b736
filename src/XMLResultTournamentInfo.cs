/*
 * Holds one tournament's description parsed from an XML element: slot, buy-in and bet limit, prize
 * pools, beginner flag, the player's points and position, player count, start, finish and
 * remaining time, and the boosts string. CasinoId is not read from the element;
 * XMLResultTournamentsList sets it after construction.
 */
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;
using UnityEngine;

namespace TELRELOR
{
    public class XMLResultTournamentInfo : XMLResultTournament
    {
        public XMLResultTournamentInfo(XElement xmlRoot) : base(xmlRoot)
        {
        }

        public ObscuredInt AutomatId { get; set; }
        public ObscuredInt CasinoId { get; set; }
        public ObscuredInt BuyIn { get; set; }
        public ObscuredInt MaxBet { get; set; }

        public ObscuredInt WinningsPool { get; set; }
        public ObscuredInt DollarsPool { get; set; }

        public ObscuredBool ForBeginner { get; set; }

        public ObscuredInt Points { get; set; }
        public ObscuredInt Position { get; private set; }
        public ObscuredInt UsersCount { get; protected set; }

        public ObscuredDouble Start { get; protected set; }
        public ObscuredDouble Finish { get; protected set; }
        public ObscuredInt Remaining { get; protected set; }

        public ObscuredString Boosts { get; private set; }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);
            AutomatId = xel.ChildIntValue("automatId");
            BuyIn = xel.ChildIntValue("buyIn");
            MaxBet = xel.ChildIntValue("maxBet");

            WinningsPool = xel.ChildIntValue("winsPool");
            DollarsPool = xel.ChildIntValue("dollarsPool");

            // Only a value of exactly 1 counts as true.
            ForBeginner = xel.ChildIntValue("forBeginner") == 1;

            Points = xel.ChildIntValue("points");
            Position = xel.ChildIntValue("position");
            UsersCount = xel.ChildIntValue("usersCount");

            Start = xel.ChildDoubleValue("start");
            Finish = xel.ChildDoubleValue("finish");
            Remaining = xel.ChildIntValue("remaining");
            // Remaining is reduced by 5 and floored at 0: 100 becomes 95, and 3 becomes 0.
            Remaining = Mathf.Clamp(Remaining - 5, 0, Remaining);

            Boosts = xel.ChildStringValue("boosts");

            return true;
        }
    }
}

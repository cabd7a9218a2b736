/*
 * Parses the player's standing in the current tournament: timing, own position and points, player
 * count, boosts not applied, neighbouring players above and below, the top three, and the prize
 * table. The lists are public fields that start empty; ParseOthers fills them, or the value
 * constructor replaces them wholesale. GetPrizeInfo then looks up the prize row for the player's
 * own position or for any given position.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Libs;
using UnityEngine;

namespace TELRELOR
{
    public class XMLResultTournamentUserPosition : XMLResultTournament
    {
        public XMLResultTournamentUserPosition(XElement xmlRoot) : base(xmlRoot)
        {
           
        }

        public XMLResultTournamentUserPosition()
        {

        }

        /// <summary>
        /// Stores the given list objects themselves rather than copies, so later changes made by
        /// the caller show up here.
        /// </summary>
        public XMLResultTournamentUserPosition(double start, double finish, int remaining, int positionMe, int pointsMe, int numberOfPlayers, List<XMLResultTournamentUserInfo> usersAbove, List<XMLResultTournamentUserInfo> usersBelow, List<XMLResultTournamentUserInfo> topUsers, List<PrizeInfo> prizeList)
        {
            Start = start;
            Finish = finish;
            Remaining = remaining;
            Position = positionMe;
            Points = pointsMe;
            UsersCount = numberOfPlayers;
            usersUp = usersAbove;
            usersDown = usersBelow;
            top3Users = topUsers;
            prizes = prizeList;
        }

        public ObscuredDouble Start { get; private set; }
        public ObscuredDouble Finish { get; private set; }
        public ObscuredInt Remaining { get; private set; }

        public ObscuredInt Position { get; private set; }

        public ObscuredInt Points { get; private set; }

        public ObscuredInt UsersCount { get; private set; }

        public string NotAppliedBoosts { get; private set; }

        protected override bool ParseOthers(XElement xel)
        {
            base.ParseOthers(xel);
            // Missing timing elements give 0.
            Start = xel.ChildDoubleValue("tournamentStart", 0);
            Finish = xel.ChildDoubleValue("tournamentFinish", 0);
            Remaining = xel.ChildIntValue("tournamentRemaining", 0);
            // Applies the same 5-off clamp as the tournament info: 12 becomes 7, and 4 becomes 0.
            Remaining = Mathf.Clamp(Remaining - 5, 0, Remaining);

            Position = xel.ChildIntValue("pos");
            Points = xel.ChildIntValue("points");
            UsersCount = xel.ChildIntValue("usersCount");
            NotAppliedBoosts = xel.ChildStringValue("notAppliedBoosts");

            // users up
            XElement itemUsersUp = xel.Element("usersUp");
            // Each section is optional; a missing container leaves its list unchanged.
            if (itemUsersUp != null)
            {
                // Each user child becomes an XMLResultTournamentUserInfo, appended in document
                // order.
                var xeUsers = itemUsersUp.Elements("user");
                foreach (XElement xeUser in xeUsers)
                {
                    var res = new XMLResultTournamentUserInfo(xeUser);
                    usersUp.Add(res);
                }
            }

            //users down
            XElement itemUsersDown = xel.Element("usersDown");
            if (itemUsersDown != null)
            {
                var xeUsers = itemUsersDown.Elements("user");
                foreach (XElement xeUser in xeUsers)
                {
                    var res = new XMLResultTournamentUserInfo(xeUser);
                    usersDown.Add(res);
                }
            }

            // top3Users
            XElement itemTop3Users = xel.Element("top3Users");
            if (itemTop3Users != null)
            {
                var xeUsers = itemTop3Users.Elements("user");
                foreach (XElement xeUser in xeUsers)
                {
                    var res = new XMLResultTournamentUserInfo(xeUser);
                    top3Users.Add(res);
                }
            }

            // prizes
            XElement itemPrizes = xel.Element("prizes");
            if (itemPrizes != null)
            {
                var xePrizes = itemPrizes.Elements("prize");
                foreach (XElement xePrz in xePrizes)
                {
                    // Each prize row's position, dollars and wins become one PrizeInfo.
                    var posVal = xePrz.ChildIntValue("position");
                    var dolVal = xePrz.ChildIntValue("dollars");
                    var winsVal = xePrz.ChildIntValue("wins");
                    prizes.Add(new PrizeInfo(posVal,dolVal,winsVal));
                }
            }

            return true;
        }

        public List<XMLResultTournamentUserInfo> usersUp = new List<XMLResultTournamentUserInfo>();
        public List<XMLResultTournamentUserInfo> usersDown = new List<XMLResultTournamentUserInfo>();
        public List<XMLResultTournamentUserInfo> top3Users = new List<XMLResultTournamentUserInfo>();
        public List<PrizeInfo> prizes = new List<PrizeInfo>();

        /// <summary>
        /// Looks up the prize for the player's own parsed Position.
        /// </summary>
        public bool GetPrizeInfo(out PrizeInfo prInfo)
        {
            return GetPrizeInfo(Position, out prInfo);
        }

        /// <summary>
        /// Scans in order and returns the first row whose position equals pos. With no match it
        /// returns false and a zeroed PrizeInfo; for example, rows for positions 1, 2 and 3 with
        /// pos 5 give false.
        /// </summary>
        public bool GetPrizeInfo(int pos, out PrizeInfo prInfo)
        {
            bool ret = false;
            prInfo = new PrizeInfo();
            foreach (var inf in prizes)
            {
                if(inf.position == pos)
                {
                    prInfo = inf;
                    ret = true;
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// One row of the prize table: a placing and its dollar and winnings amounts.
        /// </summary>
        public struct PrizeInfo
        {
            public int position;
            public int dollars;
            public int winnings;

            public PrizeInfo(int pos,int dl,int wins)
            {
                position = pos;
                dollars = dl;
                winnings = wins;
            }
        }
    }
}

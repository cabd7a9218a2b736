/*
 * Checks how the XMLResult reply classes read server XML. The base class is built from raw text
 * and reads the reply's name, version and error, marking broken text as invalid. Each subclass is
 * built from a parsed element, reads its own fields, and fills in fixed defaults or marker values
 * when an element is missing. Some values are adjusted on reading, such as a level bonus kept at
 * least 1 and remaining times cut by 5 seconds. Timestamps are read as Unix seconds.
 */
using System;
using System.Xml.Linq;
using TELRELOR;
using Xunit;

namespace TELRELOR.Tests
{
    public class XmlReplyTests
    {
        static XElement X(string text)
        {
            // XElement.Parse throws on malformed text, so only well-formed replies go through
            // here; the tests that need broken text use the string constructors.
            return XElement.Parse(text);
        }

        [Fact]
        public void AReplyReadsItsNameVersionAndError()
        {
            // The string constructor reads the shared fields: r becomes Type, and the error code
            // and message are read alongside the version.
            var r = new XMLResult("<res><r>welcome</r><version>1.4</version><error>3</error><errorMessage>bad uid</errorMessage></res>");

            Assert.True(r.IsXMLValid);
            Assert.Equal("welcome", r.Type);
            Assert.Equal("1.4", (string)r.Version);
            Assert.Equal(3, r.Error);
            Assert.Equal("bad uid", r.ErrorMessage);
        }

        [Fact]
        public void EmptyOrBrokenTextIsNotValid()
        {
            // Both empty text and an unclosed root give an invalid result rather than throwing.
            Assert.False(new XMLResult("").IsXMLValid);
            Assert.False(new XMLResult("<res><r>welcome</r>").IsXMLValid);
        }

        [Fact]
        public void WelcomeAndUpdateUserReadTheirValues()
        {
            var welcome = new XMLResultWelcome(X("<res><r>welcome</r><onlineTournament>12</onlineTournament><online1x1>4</online1x1></res>"));
            var update = new XMLResultUpdateUser(X("<res><r>updateUser</r><uid>u-77</uid></res>"));

            Assert.Equal("welcome", welcome.Type);
            Assert.Equal(12, welcome.OnlineTournaments);
            Assert.Equal(4, welcome.Online1vs1);
            Assert.Equal("u-77", (string)update.UID);
        }

        [Fact]
        public void UserInfoReadsThePlayer()
        {
            // Wins and dollars above int.MaxValue (2147483647) show that these fields are read as
            // 64-bit values.
            var r = new XMLResultUserInfo(X(
                "<res><r>userInfo</r><uid>u-1</uid><level>14</level><actLevelWin>300</actLevelWin><actLevelWinSize>900</actLevelWinSize>" +
                "<wins>7000000000</wins><dollars>5000000000</dollars><bricks>250</bricks><hBonus>2</hBonus><sBonus>3</sBonus><lBonus>4</lBonus>" +
                "<boosts>1,2</boosts><boosts2>3,4</boosts2><dailyBoosts>5</dailyBoosts><casinoData>c1</casinoData><unreadMessagess>6</unreadMessagess>" +
                "<hourBonusTimeSeconds>600</hourBonusTimeSeconds><minimalSecondsBetweenAds>90</minimalSecondsBetweenAds><adsMinimalLevel>5</adsMinimalLevel>" +
                "<crossSellPromoN>8</crossSellPromoN><appliedReset>2</appliedReset><medalGold>1</medalGold><medalSilver>2</medalSilver><medalBronze>3</medalBronze></res>"));

            Assert.Equal("u-1", (string)r.UID);
            Assert.Equal(14, (int)r.Level);
            Assert.Equal(900L, (long)r.ActLevelWinSize);
            Assert.Equal(7000000000L, (long)r.Winnings);
            Assert.Equal(5000000000L, (long)r.Dollars);
            Assert.Equal(250L, (long)r.Bricks);
            Assert.Equal(4, (int)r.LBonus);
            Assert.Equal("3,4", (string)r.Boosts2);
            Assert.Equal("c1", (string)r.CasinoData);
            // The element name unreadMessagess is spelled this way in the reply the test feeds in,
            // and it fills UnreadMessages.
            Assert.Equal(6, (int)r.UnreadMessages);
            Assert.Equal(600, (int)r.HourBonusTimeSeconds);
            Assert.Equal(90, (int)r.MinimalSecondsBetweenAds);
            // The appliedReset element fills ResetValue, and the medal counts fill the Medails
            // fields.
            Assert.Equal(2, r.ResetValue);
            Assert.Equal(1, r.GoldMedails);
            Assert.Equal(3, r.BronzeMedails);
        }

        [Fact]
        public void UserInfoFallsBackToItsDefaultsAndKeepsTheLevelBonusAtLeastOne()
        {
            // Only lBonus is given, and it is 0, so every other value comes from the defaults.
            var r = new XMLResultUserInfo(X("<res><r>userInfo</r><lBonus>0</lBonus></res>"));

            Assert.Equal(1, (int)r.Level);
            // A level bonus of 0 is raised to 1.
            Assert.Equal(1, (int)r.LBonus);
            Assert.Equal(0L, (long)r.Dollars);
            // The defaults are 14400 seconds (4 hours) between hour bonuses, 180 seconds between
            // ads, ads from level 3, and 13 for the cross-sell promo.
            Assert.Equal(4 * 60 * 60, (int)r.HourBonusTimeSeconds);
            Assert.Equal(3 * 60, (int)r.MinimalSecondsBetweenAds);
            Assert.Equal(3, (int)r.AdsMinimalLevel);
            Assert.Equal(13, (int)r.CrossSellPromoN);
        }

        [Fact]
        public void GetBonusReadsTheNewTotals()
        {
            // Wins of 4000000000 again exceed the int range, and the lBonus of -2 is raised to 1,
            // just as 0 is.
            var r = new XMLResultGetBonus(X(
                "<res><r>getBonus</r><level>9</level><wins>4000000000</wins><dollars>1200</dollars><bricks>35</bricks>" +
                "<hBonus>1</hBonus><lBonus>-2</lBonus><sBonus>2</sBonus><boosts>0,1,0</boosts></res>"));

            Assert.Equal(9, (int)r.Level);
            Assert.Equal(4000000000L, (long)r.Winnings);
            Assert.Equal(1200L, (long)r.Dollars);
            Assert.Equal(35L, (long)r.Bricks);
            Assert.Equal(1, (int)r.HBonus);
            Assert.Equal(1, (int)r.LBonus);
            Assert.Equal(2, (int)r.SBonus);
            Assert.Equal("0,1,0", (string)r.Boosts);
        }

        [Fact]
        public void ServerTimeIsValidOnlyWithAPositiveTimeStamp()
        {
            // The timestamp is in Unix seconds: 1500000000 is 2017-07-14 02:40:00 UTC.
            var r = new XMLResultServerTime(X("<res><r>serverTime</r><timeStamp>1500000000</timeStamp></res>"));
            var missing = new XMLResultServerTime(X("<res><r>serverTime</r></res>"));

            Assert.True((bool)r.IsValid);
            // ToUniversalTime is applied because ServerTime may be given in local time.
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc), r.ServerTime.ToUniversalTime());
            // With no timeStamp element the reply is not valid.
            Assert.False((bool)missing.IsValid);
        }

        [Fact]
        public void RankInfoAndPurInfoReadTheirValues()
        {
            var rank = new XMLResultRankInfo(X("<res><r>rankInfo</r><medalGold>4</medalGold><medalSilver>5</medalSilver><medalBronze>6</medalBronze><position>17</position></res>"));
            var pur = new XMLResultPurInfo(X("<res><r>purInfo</r><productId>bricks_100</productId><token>tok</token><status>1</status><bricks>100</bricks></res>"));

            Assert.Equal(4, rank.GoldMedails);
            Assert.Equal(5, rank.SilverMedails);
            Assert.Equal(6, rank.BronzeMedails);
            Assert.Equal(17, (int)rank.Position);
            Assert.Equal("bricks_100", (string)pur.productId);
            Assert.Equal("tok", (string)pur.token);
            Assert.Equal(1, (int)pur.status);
            Assert.Equal(100, (int)pur.bricks);
        }

        [Fact]
        public void CasinosListKeysEachCasinoByItsId()
        {
            var r = new XMLResultCasinosList(X(
                "<res><r>casinosList</r><casinos>" +
                "<casino><casinoId>3</casinoId><name>Lucky</name><minLevel>5</minLevel><maxBet>200</maxBet><usersCount>40</usersCount></casino>" +
                "<casino><casinoId>7</casinoId><name>Royal</name></casino>" +
                "</casinos></res>"));
            // A reply without a casinos element gives an empty dictionary rather than null.
            var none = new XMLResultCasinosList(X("<res><r>casinosList</r></res>"));

            Assert.Equal(2, r.casinos.Count);
            // Casinos are keyed by their casinoId (3 and 7), not by their order in the reply.
            Assert.Equal("Lucky", r.casinos[3].Name);
            Assert.Equal(5, r.casinos[3].MinLevel);
            Assert.Equal(200, r.casinos[3].MaxBet);
            Assert.Equal(40, r.casinos[3].UsersCount);
            Assert.Equal("Royal", r.casinos[7].Name);
            Assert.Empty(none.casinos);
        }

        [Fact]
        public void MessagesKeepOnlyWinMessagesAndMarkUnreadOnesNew()
        {
            // Three messages come in, and the news one is dropped; only the two wins messages are
            // kept.
            var r = new XMLResultMessages(X(
                "<res><r>messages</r><unreadMessagess>2</unreadMessagess><messages>" +
                "<message><type>wins</type><content>You won {1}</content><key>msg_win</key><time>1500000000</time><read>0</read>" +
                "<values><automatId>2</automatId><position>1</position></values></message>" +
                "<message><type>news</type><content>Hello</content></message>" +
                "<message><type>wins</type><content>Again</content></message>" +
                "</messages></res>"));

            Assert.Equal(2, r.UnreadMessages);
            Assert.Equal(2, r.messages.Count);
            Assert.IsType<XMLResultMessageWin>(r.messages[0]);
            Assert.Equal("wins", r.messages[0].MessageType);
            Assert.Equal("msg_win", r.messages[0].TranslationKey);
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc), r.messages[0].Time.ToUniversalTime());
            // read = 0 marks the first message as new, while the second, which has no read
            // element, is not new.
            Assert.True(r.messages[0].New);
            Assert.False(r.messages[1].New);
        }

        [Fact]
        public void TournamentHistoryReadsEachRank()
        {
            var r = new XMLResultTournamentHistory(X(
                "<res><r>getHistory</r><tournaments>" +
                "<tournament><id>t1</id><buyIn>100</buyIn><position>2</position><wins>500</wins><dollars>30</dollars></tournament>" +
                "<tournament><id>t2</id><position>9</position></tournament>" +
                "</tournaments></res>"));

            // Tournaments keep their order in the reply, and the second reads only the id and
            // position it has.
            Assert.Equal(2, r.tournaments.Count);
            Assert.Equal("t1", r.tournaments[0].Id);
            Assert.Equal(100, r.tournaments[0].ByuIn);
            Assert.Equal(2, r.tournaments[0].Position);
            Assert.Equal(500, r.tournaments[0].Wins);
            Assert.Equal(30, r.tournaments[0].Dollars);
            Assert.Equal("t2", r.tournaments[1].Id);
            Assert.Equal(9, r.tournaments[1].Position);
        }

        [Fact]
        public void TournamentRepliesReadTheTournamentAndTheAction()
        {
            var points = new XMLResultTournamentUpdatePoints(X("<res><r>updatePoints</r><tournamentId>T9</tournamentId><suckerFromUid>u-5</suckerFromUid><suckerChips>0</suckerChips></res>"));
            var noSucker = new XMLResultTournamentUpdatePoints(X("<res><r>updatePoints</r><tournamentId>T9</tournamentId></res>"));
            var action = new XMLResultTournamentGetAction(X("<res><r>action</r><tournamentId>T9</tournamentId><type>freeze</type><fromUid>u-6</fromUid><val>15</val></res>"));

            Assert.Equal("T9", (string)points.TournamentId);
            Assert.Equal("u-5", (string)points.SuckerFromUid);
            Assert.Equal(0, (int)points.SuckerChips);
            // An explicit suckerChips of 0 reads as 0, while a missing one reads as -1, so the two
            // cases stay apart.
            Assert.Equal(-1, (int)noSucker.SuckerChips);
            Assert.Equal("T9", (string)action.TournamentId);
            Assert.Equal("freeze", (string)action.ActionType);
            Assert.Equal("u-6", (string)action.FromUid);
            Assert.Equal(15, (int)action.Value);

            // A device whose decimals take a comma reads the server's dot as the decimal point.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // Only the part before the comma is read as the value, with the dot as its decimal
                // point, giving 20.4.
                var boost = new XMLResultTournamentApplyBoost(X("<res><r>applyBoost</r><tournamentId>T9</tournamentId><fromId>u-6</fromId><value>20.4,86467</value></res>"));
                Assert.Equal(20.4f, (float)boost.Value);
            }
            finally
            {
                // The culture is restored even if an assert fails, so later tests in the same
                // process are not affected.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TournamentsListGivesEachTournamentItsCasinoAndTrimsTheRemainingTime()
        {
            // The casinoId is given once at the top of the reply and copied onto every tournament,
            // including B, which has none of its own.
            var r = new XMLResultTournamentsList(X(
                "<res><r>tournamentsList</r><casinoId>4</casinoId><tournaments>" +
                "<tournament><tournamentId>A</tournamentId><automatId>11</automatId><buyIn>50</buyIn><maxBet>20</maxBet><winsPool>1000</winsPool>" +
                "<dollarsPool>80</dollarsPool><forBeginner>1</forBeginner><points>120</points><position>3</position><usersCount>25</usersCount>" +
                "<start>1500000000</start><finish>1500003600</finish><remaining>100</remaining><boosts>1,0</boosts></tournament>" +
                "<tournament><tournamentId>B</tournamentId><forBeginner>2</forBeginner><remaining>3</remaining></tournament>" +
                "</tournaments></res>"));

            Assert.Equal(4, (int)r.CasinoId);
            Assert.Equal(2, r.tournaments.Count);
            var a = r.tournaments[0];
            Assert.Equal("A", (string)a.TournamentId);
            Assert.Equal(4, (int)a.CasinoId);
            Assert.Equal(11, (int)a.AutomatId);
            Assert.Equal(50, (int)a.BuyIn);
            Assert.Equal(1000, (int)a.WinningsPool);
            Assert.Equal(80, (int)a.DollarsPool);
            // forBeginner 1 reads as true, and B's value of 2 reads as false.
            Assert.True((bool)a.ForBeginner);
            Assert.Equal(3, (int)a.Position);
            Assert.Equal(25, (int)a.UsersCount);
            Assert.Equal(1500003600.0, (double)a.Finish);
            // The remaining time has 5 seconds taken off and stops at 0: 100 gives 95, and B's 3
            // gives 0.
            Assert.Equal(95, (int)a.Remaining);
            Assert.Equal("1,0", (string)a.Boosts);
            var b = r.tournaments[1];
            Assert.Equal(4, (int)b.CasinoId);
            Assert.False((bool)b.ForBeginner);
            Assert.Equal(0, (int)b.Remaining);
        }

        [Fact]
        public void UserPositionReadsThePlayersAroundAndThePrizes()
        {
            var r = new XMLResultTournamentUserPosition(X(
                "<res><r>getPosition</r><tournamentId>T1</tournamentId><tournamentStart>1500000000</tournamentStart><tournamentFinish>1500003600</tournamentFinish>" +
                "<tournamentRemaining>60</tournamentRemaining><pos>2</pos><points>450</points><usersCount>30</usersCount><notAppliedBoosts>2</notAppliedBoosts>" +
                "<usersUp><user><uid>u-1</uid><name>Ann</name><points>500</points></user></usersUp>" +
                "<usersDown><user><uid>u-3</uid><name>Bob</name><points>400</points><active>0</active></user><user><uid>u-4</uid><name>Cid</name><points>300</points></user></usersDown>" +
                "<top3Users><user><uid>u-1</uid><name>Ann</name><points>500</points></user><user><uid>me</uid><name>Me</name><points>450</points></user><user><uid>u-3</uid><name>Bob</name><points>400</points></user></top3Users>" +
                "<prizes><prize><position>1</position><dollars>100</dollars><wins>5000</wins></prize><prize><position>2</position><dollars>50</dollars><wins>2000</wins></prize></prizes>" +
                "</res>"));

            Assert.Equal("T1", (string)r.TournamentId);
            Assert.Equal(1500000000.0, (double)r.Start);
            // The same cut applies to tournamentRemaining: 60 gives 55.
            Assert.Equal(55, (int)r.Remaining);
            Assert.Equal(2, (int)r.Position);
            Assert.Equal(450, (int)r.Points);
            Assert.Equal(30, (int)r.UsersCount);
            // NotAppliedBoosts is kept as text, "2".
            Assert.Equal("2", r.NotAppliedBoosts);

            Assert.Single(r.usersUp);
            Assert.Equal("Ann", (string)r.usersUp[0].Name);
            Assert.Equal(500, (int)r.usersUp[0].Points);
            // A user with no active element counts as active; Bob's active = 0 reads as false.
            Assert.True((bool)r.usersUp[0].Active);
            Assert.Equal(2, r.usersDown.Count);
            Assert.Equal("u-3", (string)r.usersDown[0].UserId);
            Assert.False((bool)r.usersDown[0].Active);
            Assert.Equal("Cid", (string)r.usersDown[1].Name);
            Assert.Equal(3, r.top3Users.Count);
            Assert.Equal("me", (string)r.top3Users[1].UserId);

            Assert.Equal(2, r.prizes.Count);
            XMLResultTournamentUserPosition.PrizeInfo prize;
            // Without a position, GetPrizeInfo uses the reply's own pos of 2 and finds the prize
            // for place 2: 50 dollars and 2000 wins.
            Assert.True(r.GetPrizeInfo(out prize));
            Assert.Equal(50, prize.dollars);
            Assert.Equal(2000, prize.winnings);
            // No prize is listed for place 7, so it returns false and leaves the prize zeroed.
            Assert.False(r.GetPrizeInfo(7, out prize));
            Assert.Equal(0, prize.dollars);
        }

        [Fact]
        public void AppliedBoostReadsItsValueWithOrWithoutAGuid()
        {
            var withGuid = new XMLResultTournamentApplyBoost(X(
                "<res><r>boostItem</r><tournamentId>T2</tournamentId><boosts>1,0,2</boosts><bi>3</bi><fromId>u-8</fromId>" +
                "<value>20.5,864678b6-404c-4e80-870b-d71a65249f2a</value></res>"));
            var plain = new XMLResultTournamentApplyBoost(X("<res><r>boostItem</r><bi>3</bi><value>7</value></res>"));

            Assert.Equal("T2", (string)withGuid.TournamentId);
            Assert.Equal("1,0,2", (string)withGuid.Boosts);
            // The bi number is turned into a boost through
            // BoostsCombination.GetBoostServerIdValue, not kept as a raw 3.
            Assert.Equal(BoostsCombination.GetBoostServerIdValue(3), withGuid.BoostItem);
            Assert.Equal("u-8", (string)withGuid.FromId);
            // The value is split at the comma: the float before it becomes Value and the text
            // after it becomes Guid.
            Assert.Equal(20.5f, (float)withGuid.Value);
            Assert.Equal("864678b6-404c-4e80-870b-d71a65249f2a", (string)withGuid.Guid);
            Assert.Equal(7f, (float)plain.Value);
            // A value without a comma gives only the float, and Guid stays null.
            Assert.Null((string)plain.Guid);
        }

        [Fact]
        public void TournamentWinReadsPositionAndPrizeAndMarksMissingOnes()
        {
            var r = new XMLResultTournamentWin("<res><r>tournamentWin</r><position>0</position><prize>300</prize></res>");
            var missing = new XMLResultTournamentWin("<res><r>tournamentWin</r></res>");

            Assert.True(r.IsXMLValid);
            Assert.Equal(0, (int)r.position);
            Assert.Equal(300, (int)r.prize);
            // A missing position or prize reads as -111, so a real position of 0, as in the first
            // reply, can still be told apart.
            Assert.Equal(-111, (int)missing.position);
            Assert.Equal(-111, (int)missing.prize);
        }
    }
}

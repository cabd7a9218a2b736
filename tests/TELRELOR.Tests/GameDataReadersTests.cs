/*
 * Checks the readers that build game data from XML and the version check: MachineInfo from a
 * machine element's attributes, LevelBonuses from a levelBonuses block, and VersionAssetMy
 * comparing an offered version with Application.version. The first two are pure parsing and need
 * no engine. The version tests join the engine collection because they change Application.version,
 * and they put it back in a finally block.
 */
using System.Xml.Linq;
using TELRELOR;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
    public class MachineInfoTests
    {
        [Fact]
        public void AMachineIsReadFromItsAttributes()
        {
            var m = new MachineInfo(XElement.Parse("<machine assetNum=\"12\" name=\"Gold Rush\" banner=\"banner12\" bonusGame=\"cups\" bundle=\"1\" bundleVersion=\"3\" specialGameMode=\"megaWinProgress\" />"));

            Assert.Equal(12, m.assetNum);
            Assert.Equal("Gold Rush", m.name);
            Assert.Equal("banner12", m.banner);
            Assert.Equal("cups", m.bonusGame);
            Assert.True(m.bundle);
            Assert.Equal(3, m.bundleVersion);
            Assert.Equal(SpecialGameType.megaWinProgress, m.specialGameType);
            // megaWinProgress counts both as a special game and as a mega win.
            Assert.True(m.specialGame);
            Assert.True(m.SpecialGameIsMegaWin);
        }

        [Fact]
        public void MissingOrUnknownAttributesFallBack()
        {
            // Without assetNum, bundleVersion and bonusGame, the expected defaults are 0, 1 and
            // null; bundle reads true for "1" but false for "2", and the unknown mode "jackpot"
            // falls back to none.
            var m = new MachineInfo(XElement.Parse("<machine name=\"Plain\" bundle=\"2\" specialGameMode=\"jackpot\" />"));

            Assert.Equal(0, m.assetNum);
            Assert.False(m.bundle);
            Assert.Equal(1, m.bundleVersion);
            Assert.Null(m.bonusGame);
            Assert.Equal(SpecialGameType.none, m.specialGameType);
            Assert.False(m.specialGame);
        }

        [Fact]
        public void AMultiplyGameIsSpecialButNotAMegaWin()
        {
            var m = new MachineInfo(XElement.Parse("<machine assetNum=\"4\" specialGameMode=\"multiply\" />"));

            Assert.True(m.specialGame);
            Assert.False(m.SpecialGameIsMegaWin);
        }
    }

    public class LevelBonusesTests
    {
        [Fact]
        public void LevelsGetTheirListedBonusesAndLaterLevelsGetBricks()
        {
            // The after attribute gives the brick count for every level past the last listed one.
            var lb = new LevelBonuses(XElement.Parse(
                "<game><levelBonuses after=\"25\">" +
                "<lvl num=\"1\"><item tp=\"dollars\" hm=\"500\" /><item tp=\"boost\" hm=\"2\" val=\"3\" /></lvl>" +
                "<lvl num=\"2\"><item tp=\"bricks\" hm=\"10\" /></lvl>" +
                "</levelBonuses></game>"));

            var first = lb.GetBonusInfo(1);
            Assert.Equal(2, first.Count);
            Assert.Equal("dollars", (string)first[0].Type);
            Assert.Equal(500, (int)first[0].HowMany);
            Assert.Equal("boost", (string)first[1].Type);
            Assert.Equal(2, (int)first[1].HowMany);
            Assert.Equal(3, (int)first[1].Value);

            // Level 3 is beyond the last listed level, 2, so it gets a single bricks item whose
            // HowMany is the after value, 25.
            var later = lb.GetBonusInfo(3);
            Assert.Single(later);
            Assert.Equal("bricks", (string)later[0].Type);
            Assert.Equal(25, (int)later[0].HowMany);
        }

        [Fact]
        public void AnUnlistedLevelUpToTheLastListedOneHasNoBonus()
        {
            var lb = new LevelBonuses(XElement.Parse(
                "<game><levelBonuses after=\"25\"><lvl num=\"1\"><item tp=\"dollars\" hm=\"500\" /></lvl><lvl num=\"3\"><item tp=\"dollars\" hm=\"900\" /></lvl></levelBonuses></game>"));

            // Level 2 lies between the listed levels 1 and 3, so it has no entry and yields null
            // rather than bricks.
            Assert.Null(lb.GetBonusInfo(2));
        }
    }

    [Collection("engine")]
    public class VersionAssetMyTests
    {
        [Fact]
        public void OnlyANewerMajorOrMinorVersionIsNew()
        {
            string was = Application.version;
            try
            {
                // The comparison is expected to be numeric per part: with 1.9 installed, 1.10 is
                // newer because 10 > 9, 1.9.4 is not because only major and minor count, and 0.12
                // is older.
                Application.version = "1.9";
                var v = VersionAssetMy.Instance;

                Assert.True(v.IsThereANewVersion("1.10"));
                Assert.False(v.IsThereANewVersion("1.9.4"));
                Assert.False(v.IsThereANewVersion("0.12"));
            }
            finally
            {
                // Application.version is shared engine state, so it is restored even when an
                // assertion fails.
                Application.version = was;
            }
        }

        [Fact]
        public void AVersionWithoutAMinorPartIsNeverNew()
        {
            string was = Application.version;
            try
            {
                Application.version = "1.9";
                // A version with a single part on either side, "2" offered or "1" installed, gives
                // false even though 2 is the greater number.
                Assert.False(VersionAssetMy.Instance.IsThereANewVersion("2"));

                Application.version = "1";
                Assert.False(VersionAssetMy.Instance.IsThereANewVersion("2.0"));
            }
            finally
            {
                Application.version = was;
            }
        }
    }
}

/*
 * Static tuning values for the game, read directly by other code, covering start cooldowns, large
 * suitcase frequency, tutorial bots and chips, page slide animation and video ad rewards. Most
 * gameplay values use Obscured types, while the slide animation settings and the reset value are
 * plain floats and ints.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace TELRELOR
{
    public static class ConfigGame
    {
        public static ObscuredBool newGameWithCooldown = true;
        public static ObscuredFloat divideStartCooldownBy = 3.0f;
        public static ObscuredBool boostCooldownDeviation = true;
        public static ObscuredInt largeSuitcaseEveryXLevels = 5;
        public static ObscuredBool tutorialRandomBots = false;  //bots with minimal or  random values
        /// <summary>
        /// Written as 2 * 60, so the stored length is 120.
        /// </summary>
        public static ObscuredInt tutorialTournamentLength = 2 * 60;  
        public static ObscuredInt tutorialBotsChips = 1000; 
        public static ObscuredInt tutorialMyChips = 1000;
        public static ObscuredInt tutorialMaxBet = 250;
        public static float pageSlideLeaveSpeed = 0.25f;
        public static float pageSlideNextArriveSpeed = 0.4f;
        public static float pageSlideDisappearSpeed = 1f;
        /// <summary>
        /// The left and right click offsets mirror each other: a left click moves to +550 from
        /// -550, and a right click moves to -550 from +550.
        /// </summary>
        public static float pageSlideLeftClickMoveTo = 550f;
        public static float pageSlideLeftClickMoveFrom = -550f;
        public static float pageSlideRightClickMoveTo = -550f;
        public static float pageSlideRightClickMoveFrom = 550f;
        public static ObscuredInt shopVideoNumBricks = 1;
        public static ObscuredInt shopVideoNumAds = 5;
        public static ObscuredInt rebuyVideoNumAds = 3;
        public static ObscuredInt rebuyVideoRewardWeight = 5;
        public static ObscuredFloat bonusGameVideoRewardWeight = 0.5f;

        /// <summary>
        /// A plain int, unlike the obscured gameplay values above.
        /// </summary>
        public static int playerDataResetWantedValue = 1;
    }
}

/*
 * Keeps state shared across scenes in static fields: the scene and machine to load, tutorial
 * flags, the current tournament's settings and result, and daily bonus options. Most tournament
 * and bonus values use ObscuredTypes, which keep them encrypted in memory. Nothing here resets
 * these fields, so values stay until some code overwrites them.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Generation.Manager;
using Store;

namespace TELRELOR
{
    public static class GameManagerStatics
    {
		// SCENE LOAD
		public static string sceneToLoad;
		public static int machineAssetToLoad = 1;
        public static float? homeCasinosPosition = null;
        public static bool firtsTimeInGame = true;

		//TUTORIAL
		public static bool tutorialActive = false;
		public static bool beforeTutorialSlideActive = false;
		public static string tutorialActiveId = null;

        // TOURNAMENT
        public static ObscuredBool tutorialGame = false;
		public static ObscuredString tournamentId = null;
		public static ObscuredInt tournamentChips = 0;
		public static ObscuredInt tournamentMachineId = 0;
		public static ObscuredInt tournamentBuyIn = 0;
		public static ObscuredInt tournamentBuyInOriginal = 0;
		public static ObscuredInt tournamentMaxBet = 0;
		public static ObscuredBool tournamentForBeginner = false;
        public static ObscuredString tournamentBoosts = null;

        public static Bookmarks actualBookmark = Bookmarks.casinos;
        public struct TournamentFinished {
            public bool finished;
            public long dollars;
            public long winnings;

            /// <summary>
            /// Because dollars and winnings are taken as int and widened to the long fields, values
            /// beyond the int range must be assigned to the fields directly.
            /// </summary>
            public TournamentFinished(bool fin = false, int dls = 0, int wins = 0)
            {
                this.finished = fin;
                this.dollars = dls;
                this.winnings = wins;
            }
        }
        /// <summary>
        /// Starts as the struct default (finished false, both amounts zero) without calling the
        /// constructor.
        /// </summary>
        public static TournamentFinished tournamentFinished;
		//DAILY BONUS
		public static ObscuredBool dailyBonusLoadBonusGame = false;
		public static ObscuredInt dailyBonusBet = 0;
        public static bool dailyBonusShowDollars = false;

        public static ObscuredInt hitVersion = 3;

		public static SceneMode sceneMode = SceneMode.levelSelect;
        public static ObscuredString gcmId = null;
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolvoTix;

namespace TELRELOR
{
    /// <summary>
    /// The tutorial's tournament, played offline against five bots. Each bot starts with
    /// ConfigGame.tutorialBotsChips and wins or loses a few chips a second: each loses slowly, or, with
    /// ConfigGame.tutorialRandomBots, goes its own random way. A frozen bot keeps the chips it had when
    /// frozen and, while botFrozenEmote is set, sends an angry smiley.
    /// </summary>
    public class TutorialTournament
    {
        public class Bot
        {
            public string id;
            public string name;
            public float chips;
            public float chipsPerSecond;
            /// <summary>
            /// The smiley the bot sends now, or null.
            /// </summary>
            public int? firstSmileID;
            /// <summary>
            /// The smiley the bot sends now when it sends no first one, or null.
            /// </summary>
            public int? secondSmileID;
        }

        public Bot[] bots;
        public bool botFrozenEmote = false;
        public string idFrozenBot = string.Empty;
        public int botBeforefreezeChips = 0;

        private static readonly string[] botNames = { "Anna", "Boris", "Clara", "David", "Emma" };
        private const int angrySmiley = 1;
        private const int helloSmiley = 0;
        private int lastRemainingSeconds = -1;

        public TutorialTournament()
        {
            bots = new Bot[botNames.Length];
            for (int i = 0; i < bots.Length; i++)
            {
                bots[i] = new Bot
                {
                    id = "bot" + (i + 1),
                    name = botNames[i],
                    chips = ConfigGame.tutorialBotsChips,
                    chipsPerSecond = ConfigGame.tutorialRandomBots ? Random.Range(-5f, 5f) : -0.5f * (i + 1)
                };
            }
        }

        /// <summary>
        /// Moves the bots on by the seconds gone since the last call and gives the player and the
        /// bots, highest points first. The first bot says hello on the first call.
        /// </summary>
        public List<XMLResultTournamentUserInfo> UpdatePlayers(int remainingSeconds)
        {
            int seconds = lastRemainingSeconds < 0 ? 0 : lastRemainingSeconds - remainingSeconds;
            bool first = lastRemainingSeconds < 0;
            lastRemainingSeconds = remainingSeconds;

            GameManager gm = CSingleton<GameManager>.Instance;
            List<XMLResultTournamentUserInfo> result = new List<XMLResultTournamentUserInfo>();
            result.Add(new XMLResultTournamentUserInfo(gm.UserId, gm.PlayerName, gm.ActualChips));

            for (int i = 0; i < bots.Length; i++)
            {
                Bot bot = bots[i];
                bool frozen = bot.id == idFrozenBot;
                if (frozen)
                {
                    bot.chips = botBeforefreezeChips;
                }
                else
                {
                    bot.chips = Mathf.Max(0f, bot.chips + bot.chipsPerSecond * seconds);
                }
                bot.firstSmileID = frozen && botFrozenEmote ? angrySmiley : (int?)null;
                bot.secondSmileID = first && i == 0 ? helloSmiley : (int?)null;
                result.Add(new XMLResultTournamentUserInfo(bot.id, bot.name, (int)bot.chips));
            }

            return result.OrderByDescending(u => (int)u.Points).ToList();
        }
    }
}

/*
 * Declares two enums of statistic keys. The first covers counters such as spins, wins, credits,
 * scatters, shown games and tournaments. The second covers all-time credit and bet totals.
 */
using Beebyte.Obfuscator;

namespace TELRELOR
{
    /// <summary>
    /// Values follow declaration order starting at 0, so inserting a member shifts the numeric
    /// value of every later member.
    /// </summary>
    public enum GlobalStatsConstants
    {
        [SkipRename]
        SPINS,
        [SkipRename]
        WINS,
        [SkipRename]
        LAST_WIN_SPIN,
        [SkipRename]
        CREDITS_MAX_WIN,
        [SkipRename]
        CREDITS_NO_CREDITS,
        [SkipRename]
        CREDITS_BUY,
        [SkipRename]
        SCATTERS_WILD_LAST_SPIN,
        [SkipRename]
        SCATTERS_SPECIAL_LAST_SPIN,
        [SkipRename]
        SCATTERS_SPECIAL,
        [SkipRename]
        RISK_GAME_SHOWN,
        [SkipRename]
        BONUS_GAME_SHOWN,
        [SkipRename]
        BONUS_GAME_LAST_SPIN,
        [SkipRename]
        SPECIAL_GAME_MEGAWIN,
        [SkipRename]
        SPECIAL_GAME_MULTIPLY,
        [SkipRename]        
        SPECIAL_GAME_WILDS,
        MYSTERY_WIN,
        [SkipRename]
        BIG_WIN,
        [SkipRename]
        SUPER_WILD,
        [SkipRename]
        WIN_PATTERNS,
        [SkipRename]
        TOURNAMENT_WINS,
        [SkipRename]
        TOURNAMENT
    }

    /// <summary>
    /// As a separate enum its values restart at 0, so CREDITS_ALL_TIME (0) and BET_ALL_TIME (1)
    /// share numbers with SPINS and WINS.
    /// </summary>
    public enum GlobalStatsLongReloadConstants
    {
        [SkipRename]
        CREDITS_ALL_TIME,
        [SkipRename]
        BET_ALL_TIME
    }

}

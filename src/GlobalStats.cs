namespace TELRELOR
{
    /// <summary>
    /// Counters kept through Storage under "gs_" plus the constant's name, so they survive a
    /// restart.
    /// </summary>
    public class GlobalStats
    {
        public float CREDITS_BUY_MONEY
        {
            get { return Storage.GetFloat("gs_CREDITS_BUY_MONEY", 0f); }
            set { Storage.SetFloat("gs_CREDITS_BUY_MONEY", value); }
        }

        public float CREDITS_BUY_MONEY_NORMAL
        {
            get { return Storage.GetFloat("gs_CREDITS_BUY_MONEY_NORMAL", 0f); }
            set { Storage.SetFloat("gs_CREDITS_BUY_MONEY_NORMAL", value); }
        }

        public long GetStat(GlobalStatsConstants stat)
        {
            return Storage.GetInt("gs_" + stat, 0);
        }

        public void IncStat(GlobalStatsConstants stat, int by = 1)
        {
            Storage.SetInt("gs_" + stat, (int)GetStat(stat) + by);
        }

        /// <summary>
        /// Copies the value of one counter into another, e.g. the spin count into
        /// BONUS_GAME_LAST_SPIN.
        /// </summary>
        public void SetStatFromAnother(GlobalStatsConstants stat, GlobalStatsConstants from)
        {
            Storage.SetInt("gs_" + stat, (int)GetStat(from));
        }
    }
}

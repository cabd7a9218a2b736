/*
 * Enumerates gold, silver and bronze tiers, then end, whose value 3 equals the count before it.
 */
namespace TELRELOR
{
    public enum RoyalWinType
    {
        gold,
        silver,
        bronze,
        end
    }
}

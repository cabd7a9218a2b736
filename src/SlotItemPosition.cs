/*
 * Enumerates the three row positions of a slot item: up, middle, down.
 */
namespace TELRELOR
{
    public enum SlotItemPosition
    {
        up,
        middle,
        down
    }
}

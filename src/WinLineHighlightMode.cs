/*
 * Enumerates win line highlight speeds, from veryFast at 0 to normal at 2.
 */
namespace TELRELOR
{
    public enum WinLineHighlightMode
    {
        veryFast,
        fast,
        normal
    }
}

/*
 * Enumerates the four card suits, from hearts at 0 to spades at 3, in declared order.
 */
using UnityEngine;

namespace TELRELOR
{
    public enum CardSign
    {
        hearts,
        clubs,
        diamonds,
        spades
    }
}

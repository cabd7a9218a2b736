/*
 * Enumerates card colors, with red as value 0 and black as value 1.
 */
using UnityEngine;

namespace TELRELOR
{
    public enum CardColor
    {
        red,
        black
    }
}

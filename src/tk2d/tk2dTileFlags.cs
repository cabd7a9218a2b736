/*
 * Defines tile flip and rotation bit flags that combine with bitwise OR.
 */
using UnityEngine;
using System;

namespace tk2d
{
    [Flags]
    public enum tk2dTileFlags
    {
        None = 0,
        /// <summary>
        /// Starting at 1 &lt;&lt; 24 keeps the lower 24 bits free for other data.
        /// </summary>
        FlipX = 1 << 24,
        FlipY = 1 << 25,
        Rot90 = 1 << 26
    }
}

/*
 * Enumerates preset text sizes large, medium and small, plus custom.
 */
using UnityEngine;

namespace TELRELOR
{
    public enum TextSize
    {
        large,
        medium,
        small,
        custom
    }
}

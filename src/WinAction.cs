using System;

namespace TELRELOR
{
    public enum WinAction
    {
        spin = 0, // Action on win comes from spins.
        @global = 1, // Action on win comes from global game.
        special = 2, // Action on win comes from special game.
        bonusGame = 3 // Action on win comes from bonus game.
    }
}

using System;
using UnityEngine;

namespace TELRELOR
{
    /// <summary>
    /// Copies share both arrays. Index 2 with length 3 covers string positions 2 to 4.
    /// </summary>
    public struct WinInfo
    {
        public string found;	// Found substring.
        public int index;  	// Index relative to the start of the string.
        public int length;  	// Length of the matching.
        public char symbol;		// Slot Symbol
        public bool isWild;
        public float winValue; 	// Money given when won.
        public bool specialCase;
        public int specialCaseType;
        public int[,] matrix;
        public int[,] winPositions;
    }
}

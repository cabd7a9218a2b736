/*
 * Describes one slot pattern as an integer grid plus a coefficient, probability weight, rotation
 * settings and a wilds flag.
 */
using UnityEngine;

namespace TELRELOR
{
    public struct MatrixPattern
    {
        public int id;
        public int[,] pattern;	// 3x5 pattern.
        public float coeff;
        public float probWeight;
        public bool longRot;
        public bool wilds;
        public int rotSlots;
    }
}

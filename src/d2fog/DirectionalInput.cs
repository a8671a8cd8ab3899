/*
 * Direction and range enums stored as sbyte; R900 equals 5, not 900.
 */
using UnityEngine;

namespace d2fog
{
    public enum Direction : sbyte
    {
        LEFT_DOWN, LEFT, LEFT_UP, DOWN, UP, RIGHT_DOWN, RIGHT, RIGHT_UP
    }

    public enum RangeType : sbyte
    {
        R100, R300, R600, R700, R800, R900
    }

}

/*
 * Player movement input: none, move right, or move left.
 */
using UnityEngine;

public enum InputPlayerMoveControlType
{
    None,
    RightMove,
    LeftMove,
}

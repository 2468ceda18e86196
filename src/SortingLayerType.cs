/*
 * Sorting layers in declared order, with Default at zero.
 */
using UnityEngine;

public enum SortingLayerType
{
    Default,
    Background,
    Game,
    Effect,
    HP_Gauge,
    UI,
    NumberEffect,
    Fade,
    ConnectionEffect,
    DebugMode,
}

/*
 * Kinds of hit impact by weapon, area or recovery, None default.
 */
using UnityEngine;

public enum ImpactType
{
    None,
    Sword,
    Magic,
    Bow,
    GroundAll,
    AirAll,
    HitAll,
    Recovery,
}

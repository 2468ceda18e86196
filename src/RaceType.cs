/*
 * Unit races, with None at zero as the default.
 */
using UnityEngine;

public enum RaceType
{
    None,
    Champion,
    Asmodian,
    Eidolon,
    GodGroup,
    Dragon,
}

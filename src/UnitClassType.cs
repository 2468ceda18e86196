/*
 * Serializable unit classes: hero, vehicle, magic circle, summon rock, summon beast.
 */
using UnityEngine;

[System.Serializable]
public enum UnitClassType
{
	None,
    Hero, //ユニット
    Vehicle,
    MagicCircle,
    SummonRock,
    SummonBeast, //召喚獣
}

/*
 * Side a unit belongs to, player or enemy, with None at zero.
 */
using UnityEngine;

public enum Friend_or_Foe
{
    None,
    Player,
    Enemy,
}

/*
 * Weapon kinds: sword, magic or bow, with None at zero.
 */
using UnityEngine;

public enum WeaponType
{
    None,
    Sword,
    Magic,
    Bow,
}

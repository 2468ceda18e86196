/*
 * Icon size choices; Normal is zero, so it is the default.
 */
using UnityEngine;

public enum IconSizeType
{
    Normal,
    Small,
    XSmall,
    Large,
    XLarge,
    Midium,
}

/*
 * Layer indices set explicitly, so each value is the layer number itself.
 */
using UnityEngine;

public enum LayerType
{
    Default          = 0,
    TransparentFX    = 1,
    lgnoreRaycast    = 2,
    Water            = 4,
    UI               = 5,
    NotImageEffectUI = 8,
    DebugMode        = 33,
}

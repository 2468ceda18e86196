/*
 * Unit mix operations: level up, evolution or arousal, None default.
 */
using UnityEngine;


public enum MixType
{
    None,
    LevelUp,
    Evolution,
    Arousal,
}

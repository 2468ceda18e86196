/*
 * Judgment outcomes; Judgment is value zero and thus the default.
 */
using UnityEngine;

public enum JudgmentType
{
    Judgment,
    Clear,
    Continue,
    GameOver,
}

using UnityEngine;

/// <summary>
/// Kind of AudioPlayer: background music, sound effects and voices, flat (2D) or placed (3D).
/// </summary>
public enum AudioPlayerType
{
    BGM,
    Se2D,
    Se3D,
    Voice2D,
    Voice3D,
}

using UnityEngine;

/// <summary>
/// Kind of asset whose dependencies AssetDependenceChecker looks for.
/// </summary>
public enum AssetType
{
    MultipleSprite,
}

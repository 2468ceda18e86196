/*
 * Bundles the placement and sorting values handed to each BattleEffectDriver when effects are
 * generated.
 */
using UnityEngine;

[System.Serializable]
public struct BattleEffectTakeoverData {
    public Vector3 Position;
    public Quaternion Rotation;
    public Vector3 InternalOffset;
    public SortingLayerType SortingLayerType;
    public int SortingOrder;

    public BattleEffectTakeoverData(Vector3 position, Quaternion rotation, Vector3 internalOffset, SortingLayerType sortingLayerType, int sortingOrder) {
        this.Position = position;
        this.Rotation = rotation;
        this.InternalOffset = internalOffset;
        this.SortingLayerType = sortingLayerType;
        this.SortingOrder = sortingOrder;
    }

    /// <summary>
    /// Neutral start used by both GenerateEffect entry points: origin, no rotation, no offset, Game
    /// layer, order 0.
    /// </summary>
    public static BattleEffectTakeoverData Default = new BattleEffectTakeoverData(Vector3.zero, Quaternion.identity, Vector3.zero, SortingLayerType.Game, 0);
}

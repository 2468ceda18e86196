/*
 * Stores a sorting layer type and order as serialized data, with no behaviour of its own.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayerSetting : MonoBehaviour
{
    //設定するSortingLayerType
    public SortingLayerType m_SortingLayerType;
    //設定するSortingLayerのOrder
    public int m_SortingOrder;
}

using UnityEngine;

public enum DropItemType
{
    /// <summary>
    /// None is zero but marked as unused, so a zero value means unset data.
    /// </summary>
    None,     //そのまま、ありえないので使わない
    Item,     //アイテムのドロップ
    Unit,     //ユニットのドロップ
}

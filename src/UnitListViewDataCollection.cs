using UnityEngine;

//ユニットリストビューの判定用
public class UnitListViewDataCollection : ListViewDataCollectionTmpl<UnitIconData>
{
}

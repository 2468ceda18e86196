/*
 * Shows a platoon's units as icons placed at the serialized PlatoonUnitPos anchors. Initialize
 * must run before the first Update. It makes one icon and one reused UnitIconData for each entry
 * of BattleUnitContainerArray, and it routes icon clicks and long presses to the caller's
 * callbacks. Update then binds every icon to the platoon's current containers on each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitPlatoonView : MonoBehaviour
{
	[SerializeField] Transform[] PlatoonUnitPos;

	List<UnitIcon> platoonUnit;
	
	System.Action<UnitIconData> OnClick;
	System.Action<UnitIconData> OnLongPress;
	UnitPlatoon platoon;
	
	List<UnitIconData> platoonIconData;
	
	/// <summary>
	/// 処理状態リスト.
	/// </summary>
	public enum ActionResult{
		Failed = 0,
		InsertPlatoon,
		RemovePlatoon,
	};
	
	// 汎用的に呼べる初期化関数
	public void Initialize( UnitPlatoon _platoon, System.Action<UnitIconData> _OnClick, System.Action<UnitIconData> _OnLongPress )
	{
		platoon = _platoon;
		OnClick = _OnClick;
		OnLongPress = _OnLongPress;

		platoonUnit = new List<UnitIcon>();
		platoonIconData = new List<UnitIconData> ();

		// PlatoonUnitPos needs at least as many entries as the platoon array, because both are
		// indexed by the same i.
		for( int i = 0; i < _platoon.BattleUnitContainerArray.Length ; ++i ){
			UnitIcon icon = UnitIcon.Create( PlatoonUnitPos[i] );
			icon.OnClick = OnClickIconEvent;
			icon.OnLongPress = OnLongPressIconEvent;
			platoonUnit.Add( icon );
			platoonIconData.Add( new UnitIconData( null ) );
		}
	}
	
	void OnClickIconEvent( UnitIconData icon )
	{
		UnitContainer container = icon.Data;
		if( null != OnClick ){
			OnClick( icon );
		}
	}
	
	void OnLongPressIconEvent( UnitIconData icon )
	{
		UnitContainer container = icon.Data;
		if( null != OnLongPress ){
			OnLongPress( icon );
		}
	}
	
	void Update()
	{
		for( int i = 0; i < platoonUnit.Count; i++ )
		{
			UnitContainer container = null;
			// An icon whose index is past the current array length is given null data.
			if( i < platoon.BattleUnitContainerArray.Length ) {
				container = platoon.BattleUnitContainerArray[i];
			}

			platoonIconData[i].Data = container;
			platoonUnit[i].Set( platoonIconData[i] );
		}
	}
}

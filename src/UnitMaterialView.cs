/*
 * Shows the base and material units of a level-up fusion in fixed slots. Initialize creates one
 * UnitIcon at BaseUnitPos and one per material slot, all routing clicks and long presses to the
 * given callbacks. Every frame, Update pushes LevelUpMixData's current base and materials into
 * reused UnitIconData wrappers. Reset changes the data source and renews the wrappers but keeps
 * the icons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitMaterialView : MonoBehaviour
{
    /// <summary>
    /// 挿入の結果
    /// </summary>
    public enum ActionResult
    {
        Failed,				// 失敗
        InsertBase,			// ベースに挿入
        InsertMaterial,	// マテリアルに挿入
        RemoveBase,			// ベースから除去
        RemoveMaterial,		// マテリアルから除去
    }

    [SerializeField]
    private Transform BaseUnitPos;
    [SerializeField]
    private Transform[] MaterialUnitPos;

    private UnitIcon baseUnit;
    private List<UnitIcon> materialUnit;
    private Action<UnitIconData> OnClick;
    private Action<UnitIconData> OnLongPress;
    private LevelUpMixData levelUpMixData;

    private UnitIconData baseIconData;
    private List<UnitIconData> materialIconData;

    public void Initialize(LevelUpMixData levelUpMixData, Action<UnitIconData> OnClick, Action<UnitIconData> OnLongPress)
    {
        this.levelUpMixData = levelUpMixData;
        this.OnClick = OnClick;
        this.OnLongPress = OnLongPress;

        baseUnit = UnitIcon.Create(BaseUnitPos);

        baseUnit.OnClick = OnClickIconEvent;
        baseUnit.OnLongPress = OnLongPressIconEvent;

        materialUnit = new List<UnitIcon>();

        // Starts as an empty wrapper, which Update fills from levelUpMixData each frame.
        baseIconData = new UnitIconData(null);
        materialIconData = new List<UnitIconData>();

        // MaterialUnitPos needs at least MaterialMax entries.
        for (int i = 0; i < levelUpMixData.MaterialMax; i++)
        {
            UnitIcon icon = UnitIcon.Create(MaterialUnitPos[i]);

            icon.OnClick = OnClickIconEvent;
            icon.OnLongPress = OnLongPressIconEvent;
            materialUnit.Add(icon);
            materialIconData.Add(new UnitIconData(null));
        }
    }

    public void Reset(LevelUpMixData data)
    {
        levelUpMixData = data;

        baseIconData = new UnitIconData(null);
        materialIconData.Clear();

        // Icons are not recreated, and Update reads one wrapper per existing icon. The new
        // MaterialMax must therefore be at least the one Initialize used.
        for (int i = 0; i < levelUpMixData.MaterialMax; i++)
        {
            materialIconData.Add(new UnitIconData(null));
        }
    }

    //クリックイベントが来ればクリックイベントを呼び出す。
    private void OnClickIconEvent(UnitIconData icon)
    {
        UnitContainer data = icon.Data;
        if (OnClick != null)
        {
            OnClick(icon);
        }
    }

    //ロングプレスイベントが来ればロングプレスイベントを呼ぶ。
    private void OnLongPressIconEvent(UnitIconData icon)
    {
        UnitContainer data = icon.Data;
        if (OnLongPress != null)
        {
            OnLongPress(icon);
        }
    }

    void Update()
    {
        // The same wrappers are reused, so a click handler receives whatever the slot holds at
        // click time.
        baseIconData.Data = levelUpMixData.BaseUnitData;
        baseUnit.Set(baseIconData);

        for (int i = 0; i < materialUnit.Count; i++)
        {
            UnitContainer container = null;

            // Slots past the end of MaterialData get null and show as empty icons.
            if (i < levelUpMixData.MaterialData.Length)
            {
                container = levelUpMixData.MaterialData[i];
            }
            
            materialIconData[i].Data = container;
            materialUnit[i].Set(materialIconData[i]);
        }
    }
}

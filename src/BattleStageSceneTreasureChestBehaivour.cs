/*
 * Keeps the count of treasure chests collected in a battle stage, copies that count into a UI text
 * whenever it is set, and collects the drop items picked up. Each added drop item becomes a new
 * BattleStageDropItem component on this object, filled from the dropped one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleStageSceneTreasureChestBehaivour : SingletonMonoBehaviour<BattleStageSceneTreasureChestBehaivour> {

    // 取得宝箱数.
    [SerializeField]
    private int m_GetTreasureChestCount = 0;

    // 取得宝箱数テキスト.
    [SerializeField]
    private Text m_GetTreasureChestCountText = null;

    // 取得したドロップアイテムデータリスト.
    [SerializeField]
    private List<BattleStageDropItem> m_GetDropItemDataList = new List<BattleStageDropItem>();

    // プロパティ: 取得宝箱数.
    public int GetTreasureChestCount {
        // Setting the count also rewrites the text, so m_GetTreasureChestCountText must be
        // assigned before the first set. Start only logs an error when it is missing.
        set {
            // 値を設定.
            this.m_GetTreasureChestCount = value;

            // 取得宝箱数を表示.
            this.m_GetTreasureChestCountText.text = this.m_GetTreasureChestCount.ToString();
        }
        get {
            return this.m_GetTreasureChestCount;
        }
    }

    // プロパティ: 取得したドロップアイテムデータリスト.
    public List<BattleStageDropItem> GetDropItemDataList {
        get {
            return this.m_GetDropItemDataList;
        }
    }

    private void Start() {
        // 取得宝箱数を表示するテキストの参照エラー.
        if (this.m_GetTreasureChestCountText == null) {
            Debug.LogError(this.name + ".m_GetTreasureChestCountTextの参照が無いです。" + "　インスペクター設定をして下さい。");
        }
    }

    // 取得したドロップアイテム情報設定.
    public void AddGetDropItemData(BattleStageDropItem dropItem) {
        // The list holds this new component, not the dropItem that was passed in, so its entries
        // stay attached to this GameObject.
        BattleStageDropItem addDropItem = this.gameObject.AddComponent<BattleStageDropItem>();
        addDropItem.SetItem(dropItem);
        this.m_GetDropItemDataList.Add(addDropItem);
    }
}

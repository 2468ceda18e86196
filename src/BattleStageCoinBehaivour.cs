/*
 * Singleton that counts gold collected during a battle stage. AddCoin accepts only Gold-type drop
 * items. It records each item in a list and adds its NumberValue to the count, and the count's
 * setter writes the new total into a UI Text.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

public class BattleStageCoinBehaivour : SingletonMonoBehaviour<BattleStageCoinBehaivour>
{
	[SerializeField]
	private int m_GetCoinCount = 0;

	public int GetCoinCount
	{
		get { return m_GetCoinCount; }
		// Setting the count also rewrites the text, so m_GetCoinCountText must be assigned before
		// the first AddCoin.
		private set { m_GetCoinCount = value; m_GetCoinCountText.text = m_GetCoinCount.ToString(); }
	}

	[SerializeField]
	private Text m_GetCoinCountText;

	[SerializeField]
	private List<BattleStageDropItem> m_GetDropItemDataList = new List<BattleStageDropItem>();

	public List<BattleStageDropItem> GetDropItemDataList
	{
		get { return m_GetDropItemDataList; }
	}

    public bool AddCoin(BattleStageDropItem dropItemObject)
	{
		// A non-gold item is logged and rejected with false, and the list and count stay
		// unchanged.
		if (dropItemObject.UniqueItemType != UniqueItemType.Gold)
		{
			Debug.LogError("コインじゃないドロップアイテムを渡してくるんじゃないよ！");
			return false;
		}

		m_GetDropItemDataList.Add (dropItemObject);

		GetCoinCount += dropItemObject.NumberValue;

		return true;
	}

    void Start()
    {
        // A missing text reference is only logged here.
        if (m_GetCoinCountText == null)
        {
            Debug.LogError(this.name + ".m_GetCoinCountTextに参照がないです。　インスペクター設定して下さい。");
        }
    }
}

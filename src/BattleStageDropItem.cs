/*
 * Handles an item drop in two roles. On a battle unit, Update waits for the unit to reach the Die
 * action. CreateDropObject then spawns a coin prefab for gold or a treasure chest prefab
 * otherwise, copies this drop's data into it with SetItem and calls Drop. On the spawned object,
 * FixedUpdate bounces it along the ground with its Rigidbody2D. Meanwhile DropCoroutine makes it
 * blink near its time limit, pulls it toward the player summoner, and either picks it up or
 * destroys it. StageFieldDropItemList holds spawned drops from creation until pickup or timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using api_json;

public class BattleStageDropItem : MonoBehaviour
{
	private const float TimeLimit = 10f;
	private const float FlashingTime = 2f;

	#region 地面に流しているアイテムの情報とキャッシュ
	/// <summary>
	/// Shared by all instances: entries are added in CreateDropObject and removed by GetDropItem or
	/// when DropCoroutine times out.
	/// </summary>
	static public List<global::BattleStageDropItem> StageFieldDropItemList = new List<global::BattleStageDropItem>();
	#endregion

	private api_json.drop_item dropItem;

	/// <summary>
	/// ドロップの情報
	/// </summary>
	public api_json.drop_item DropItem
	{
		get
		{
			return dropItem;
		}
	}

	private MasterItemRecord itemRecord;

	/// <summary>
	/// アイテムのマスタ情報
	/// </summary>
	public MasterItemRecord ItemRecord
	{
		get
		{
			return itemRecord;
		}
	}

	private MasterUnitRecord unitRecord;

	/// <summary>
	/// unitRecord
	/// </summary>
	public MasterUnitRecord UnitRecord
	{
		get { return unitRecord; }
	}


	#region getter
	/// <summary>
	/// アイテムの持つ固有効果の識別値
	/// </summary>
	public UniqueItemType UniqueItemType
	{
		get
		{
			if (null == itemRecord)
				return UniqueItemType.None;

			return itemRecord.UniqueItemType;
		}
	}

	public ItemEffectType ItemEffectType
	{
		get
		{
			if (null == itemRecord)
				return ItemEffectType.None;

			return itemRecord.ItemEffectType;
		}
	}
	#endregion

	[SerializeField]
	private BattleUnit m_BattleUnit;        // バトルユニットスクリプト

	[SerializeField]
	private int m_NumberValue;              // 個数

	[SerializeField]
	private GameObject m_DropItemDrawObject;    //ドロップアイテムの描画先

	[SerializeField]
	private Rigidbody2D m_Rigidbody2D;          // リジットボディ

	[SerializeField]
	private float m_Min_Y;                      // 最低y座標

	[SerializeField]
	private int m_BoundNumberOfTimes = 3; // バウンドする回数

	[SerializeField]
	private int m_BoundCount; // バウンドした回数

	/// <summary>
	/// Random factor set by Drop, from 0.70 to 1.29, that multiplies every bounce velocity.
	/// </summary>
	private float m_DropScale;

	/// <summary>
	/// Velocity kept while a pause puts the body to sleep, so it can be restored on wake.
	/// </summary>
	private Vector2 m_Rigidbody2DSaveVelocity = Vector3.zero;

	public BattleUnit BattleUnit
	{
		set
		{
			m_BattleUnit = value;
		}
	}

	public int NumberValue
	{
		get
		{
			return m_NumberValue;
		}
	}

	private void Start()
	{
		// On a spawned drop, CreateDropObject has already set the local position to the dead
		// unit's before Start runs, so that y becomes the ground line for bouncing.
		m_BattleUnit = GetComponent<BattleUnit>();
		m_Rigidbody2D = GetComponent<Rigidbody2D>();
		if (m_Rigidbody2D == null)
		{
			return;
		}

		m_Min_Y = transform.localPosition.y;
	}

	// Update is called once per frame
	void Update()
	{
		// An object with neither a unit nor a rigidbody has nothing to watch or move, so it stops
		// updating for good.
		if (m_BattleUnit == null && m_Rigidbody2D == null)
		{
			enabled = false;
			return;
		}

		if (m_BattleUnit == null)
		{
			return;
		}
		if (m_BattleUnit.UnitActionType == UnitActionType.Die)
		{
			// Disabling before spawning makes sure a dying unit creates its drop only once, even
			// though Die persists across frames.
			enabled = false;

			CreateDropObject();

			return;
		}
	}

	/// <summary>
	/// 定期更新.
	/// </summary>
	private void FixedUpdate()
	{
		if (m_Rigidbody2D == null)
		{
			return;
		}

		// While paused the body sleeps with its velocity saved; on resume it wakes and gets that
		// velocity back, so a pause doesn't lose the bounce.
		if (BattleStageScene.BattleStageSceneInstance.IsPause)
		{
			if (m_Rigidbody2D.IsSleeping() == false)
			{
				m_Rigidbody2DSaveVelocity = m_Rigidbody2D.velocity;
				m_Rigidbody2D.Sleep();
			}
		}
		else
		{
			if (m_Rigidbody2D.IsSleeping() == true)
			{
				m_Rigidbody2D.WakeUp();
				m_Rigidbody2D.velocity = m_Rigidbody2DSaveVelocity;
			}
		}

		// 落ちたらバウンドさせる
		if (transform.localPosition.y < m_Min_Y)
		{
			// Snaps the drop back onto the ground line so it never sinks below where it started.
			transform.localPosition = new Vector3(transform.localPosition.x, m_Min_Y, transform.localPosition.z);

			// まりのようにバウンドさせるためyの数値で調整
			if (m_BoundNumberOfTimes > m_BoundCount)
			{
				// Each bounce is lower and drifts further left: with m_DropScale 1.0 the
				// velocities are (-1.75, 7), then (-2.25, 6), then (-2.75, 4.5). A count above 2
				// matches no case and keeps the current velocity.
				switch (m_BoundCount)
				{
					case 0:
						m_Rigidbody2D.velocity = new Vector2(-1.75f, 7.0f) * m_DropScale;
						break;
					case 1:
						m_Rigidbody2D.velocity = new Vector2(-2.25f, 6.0f) * m_DropScale;
						break;
					case 2:
						m_Rigidbody2D.velocity = new Vector2(-2.75f, 4.5f) * m_DropScale;
						break;
				}
				m_BoundCount++;
			}
			// 跳ね回数がしきい値を超えていれば動きを止める
			else
			{
				// Zero gravity means the drop was already stopped, so the stop runs only once.
				if (m_Rigidbody2D.gravityScale == 0.0f)
				{
					return;
				}
				m_Rigidbody2D.velocity = Vector2.zero;
				m_Rigidbody2D.gravityScale = 0;
			}
		}
	}


	/// <summary>
	/// Item drops look up the item master and take the dropped value as the count; unit drops look
	/// up the unit master and count as 1. Any other type leaves both records null and keeps the
	/// previous count. All three fields are overwritten on every call.
	/// </summary>
	public void SetItem(api_json.drop_item dropItem)
	{
		MasterItemRecord item_record = null;
		MasterUnitRecord unit_record = null;
		switch (dropItem.DropItemType)
		{
			case DropItemType.Item:
				{
					item_record =
						PlayerData.Instance.GetMasterDataManager().GetMasterItemTable().Find(dropItem.master_id);
					m_NumberValue = dropItem.value;
				}
				break;

			case DropItemType.Unit:
				{
					unit_record =
						PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find(dropItem.master_id);
					m_NumberValue = 1;
				}
				break;
		}

		this.dropItem = dropItem;
		this.itemRecord = item_record;
		this.unitRecord = unit_record;
	}

	public void SetItem(global::BattleStageDropItem battleStageDropItem)
	{
		// Re-resolves the master records from the other drop's raw data rather than taking its
		// records.
		SetItem(battleStageDropItem.dropItem);
	}

	public void CreateDropObject()
	{
		// Only a unit-bound instance can spawn a drop, since the unit supplies its position and
		// sorting order.
		if (m_BattleUnit == null)
		{
			return;
		}

		GameObject dropObject = null;
		// The prefab choice reads itemRecord, so SetItem must have run on this instance first.
		if (UniqueItemType == UniqueItemType.Gold)
		{
			dropObject = Instantiate(ResourceLoader.Load("Prefabs/BattaleStageItem/BattaleStageCoin")) as GameObject;
		}
		else
		{
			dropObject = Instantiate(ResourceLoader.Load("Prefabs/BattaleStageItem/BattaleStageTreasureChest")) as GameObject;
		}

		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		dropObject.transform.SetParent(battleStageScene.UnitCanvas.transform);
		dropObject.transform.localScale = Vector3.one;
		dropObject.transform.localPosition = m_BattleUnit.transform.localPosition;
		GameUtility.SetSortingLayer(dropObject, SortingLayerType.Game, m_BattleUnit.SortingOrder);
		global::BattleStageDropItem dropItem = dropObject.GetComponent<BattleStageDropItem>();
		StageFieldDropItemList.Add(dropItem);

		if (dropItem == null)
		{
			Debug.LogError(dropObject.name + "にBattleStageDropItemが登録されていません。処理を中断します。");
			return;
		}

		// SetItem must come before Drop so the spawned copy knows on pickup whether it is gold.
		dropItem.SetItem(this);
		dropItem.Drop();
	}

	/// <summary>
	/// ドロップアイテムのコルーチン
	/// </summary>
	/// <returns></returns>
	private IEnumerator DropCoroutine()
	{
		// Time is counted in frame units, not seconds: with targetFrameRate 60 the limit is 600
		// and blinking starts past 480. Each unpaused frame adds the game's TimeScale, and paused
		// frames add nothing.
		float timeLimitCounter = 0;
		// 落ちると同時に点滅
		float flashingIntervalTime = FlashingTime * Application.targetFrameRate;
		// 拾うまでの時間
		float timeLimitIntervalTime = TimeLimit * Application.targetFrameRate;
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		bool isAttracted = false;
		Vector3 speed = Vector3.zero;
		while (timeLimitCounter < timeLimitIntervalTime)
		{
			if (BattleStageScene.BattleStageSceneInstance.IsPause)
			{
				yield return null;
			}
			else
			{
				timeLimitCounter += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
				if (timeLimitCounter > timeLimitIntervalTime)
				{
					break;
				}

				if (timeLimitIntervalTime - flashingIntervalTime < timeLimitCounter)
				{
					// Toggling visibility every frame in the final window produces the blink.
					m_DropItemDrawObject.SetActive(!m_DropItemDrawObject.activeSelf);
				}

				#region プレイヤーに磁石で吸われる
				// Attraction latches once the player is within 100 on x, after which SmoothDamp
				// chases the player each frame, with speed carried between frames through the ref.
				if (false == isAttracted)
				{
					if (battleStageScene.PlayerSummonerUnit != null)
					{
						if (battleStageScene.PlayerSummonerUnit.transform.localPosition.x + 100 > transform.localPosition.x)
						{
							if (battleStageScene.PlayerSummonerUnit.transform.localPosition.x - 100 < transform.localPosition.x)
							{
								isAttracted = true;
							}
						}
					}
				}
				else
				{
					if (battleStageScene.PlayerSummonerUnit != null)
					{
						transform.localPosition = Vector3.SmoothDamp(transform.localPosition, battleStageScene.PlayerSummonerUnit.transform.localPosition, ref speed, 0.1f);
					}
				}
				#endregion

				// プレイヤーに当たったら拾う
				if (null != SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance
					&& SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance.JudgementCoroutineEnable
					&& battleStageScene.PlayerSummonerUnit != null)
				{
					// Pickup needs the judgment behaviour to exist with its judgment coroutine
					// enabled, and the player within 50 on x.
					if (battleStageScene.PlayerSummonerUnit.transform.localPosition.x + 50 > transform.localPosition.x)
					{
						if (battleStageScene.PlayerSummonerUnit.transform.localPosition.x - 50 < transform.localPosition.x)
						{
							GetDropItem();
							yield break;
						}
					}
				}

				yield return null;
			}
		}

		// 地面に流したアイテムリストから削除
		StageFieldDropItemList.Remove(this);
		// Reached only on timeout; a pickup ends the coroutine earlier and destroys the object in
		// GetDropItem.
		Destroy(gameObject);
	}

	/// <summary>
	/// ドロップ
	/// </summary>
	public void Drop()
	{
		// Integer Random.Range excludes the upper bound, so the scale falls from 0.70 to 1.29.
		m_DropScale = UnityEngine.Random.Range(70, 130) * 0.01f;
		StartCoroutine(DropCoroutine());
	}

	/// <summary>
	/// ドロップ品を拾う
	/// </summary>
	private void GetDropItem()
	{
		// 地面に流したアイテムリストから削除
		StageFieldDropItemList.Remove(this);

		// お金ならアニメーションさせる
		if (UniqueItemType == UniqueItemType.Gold)
		{
			AudioPlayer.PlaySe2D("SFX_item_get", "Se2D", null);
			// Gold is handed to the coin behaviour instead of the treasure chest tally.
			SingletonMonoBehaviour<BattleStageCoinBehaivour>.Instance.AddCoin(this);

			Destroy(gameObject);
		}
		// それ以外ならすぐ加算
		else
		{
			// 取得したアイテムリストに加算
			SingletonMonoBehaviour<BattleStageSceneTreasureChestBehaivour>.Instance.AddGetDropItemData(this);

			// Non-gold drops are recorded and counted as a treasure chest before the object is
			// destroyed.
			AudioPlayer.PlaySe2D("SFX_item_get", "Se2D", null);

			// 宝箱取得数＋１
			SingletonMonoBehaviour<BattleStageSceneTreasureChestBehaivour>.Instance.GetTreasureChestCount++;

			Destroy(gameObject);
		}
	}
}

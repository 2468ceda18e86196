/*
 * Shows how far the enemy summoner is from the player summoner, or the boss in boss knock-down
 * mode, as a rounded-up count of 120-unit steps with an arrow facing its side. The display only
 * refreshes when that count changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStageHP_GaugeUI_Distance : SingletonMonoBehaviour<BattleStageHP_GaugeUI_Distance>
{
	[SerializeField]
	private Image m_Icon = default;             ///< アイコン画像
	[SerializeField]
	private Text m_DistanceText = default;   ///< 距離表示テキスト
	[SerializeField]
	private Transform m_DistanceGuide_Transform = default;   ///< 距離ガイドトランスフォーム

	/// <summary>
	/// The initial value differs from any real count, so the first computed distance always updates
	/// the display.
	/// </summary>
	private float m_beforeDistance = 1234567f;	///< 現在値保存


	/// <summary>
	/// アイコン画像取得.
	/// </summary>
	public Image Icon{ get { return m_Icon; } }
	
	/// <summary>
	/// 距離表示テキスト取得.
	/// </summary>
	public Text DistanceText { get { return m_DistanceText; } }

	/// <summary>
	/// 距離ガイドトランスフォーム取得.
	/// </summary>
	public Transform DistanceGuide_Transform { get { return m_DistanceGuide_Transform; } }

	private void Start()
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		if (null == battleStageScene) { return; }
		// Only boss knock-down mode starts hidden, because no boss may exist yet.
		if (!battleStageScene.IsBossKnockDownMode) { return; }

		// 見えなくしておく
		setActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		if (null == battleStageScene) { return; }

		// 敵オブジェクトを取得する
		BattleUnit enemySummonerUnit = battleStageScene.EnemySummonerUnit;
		// In boss mode the boss replaces the enemy summoner as the target, and with no boss the
		// display is hidden.
		if (battleStageScene.IsBossKnockDownMode)
		{
			// ボスがいなければ非表示にして抜ける.
			if (null == battleStageScene.BossUnit)
			{
				if (getActive())
				{
					setActive(false);
				}
				return;
			}

			// ボスをセット
			enemySummonerUnit = battleStageScene.BossUnit;

			// ボスがいれば画像差し替え
			if (m_Icon.sprite != battleStageScene.BossUnit.UnitIcon)
			{
				m_Icon.sprite = battleStageScene.BossUnit.UnitIcon;
			}
		}
		if (
			null == enemySummonerUnit
			|| null == battleStageScene.PlayerSummonerUnit
			)
		{
			return;
		}
		// Front point x difference divided by 120, rounded up: 250 gives 3, -250 gives -2.
		float distance = Mathf.Ceil((enemySummonerUnit.FrontPointPosition.x - battleStageScene.PlayerSummonerUnit.FrontPointPosition.x) / 120f);
		if (m_beforeDistance == distance)
		{
			return;
		}
		m_beforeDistance = distance;
		if (distance == 0f)
		{
			// まったく同じ座標にいる場合
			setActive(false);
		}
		else if (0f < distance)
		{
			// 右側にいる場合
			setActive(true);
			m_DistanceGuide_Transform.localScale = Vector3.one;
		}
		else
		{
			// 左側に居る場合
			setActive(true);
			// A negative x scale mirrors the guide to point left.
			m_DistanceGuide_Transform.localScale = new Vector3(-1f, 1f, 1f);
		}
		// The shown value is unsigned, since the guide's flip already tells the side.
		m_DistanceText.text =  ((int)Mathf.Abs(distance)) + "m";
	}

	/// <summary>
	/// アクティブ設定.
	/// </summary>
	/// <param name="activeFlag">アクティブフラグ</param>
	private void setActive(bool activeFlag)
	{
		m_Icon.gameObject.SetActive(activeFlag);
		m_DistanceText.gameObject.SetActive(activeFlag);
		m_DistanceGuide_Transform.gameObject.SetActive(activeFlag);
	}

	/// <summary>
	/// アクティブ状態取得.
	/// </summary>
	/// <returns>アクティブ状態</returns>
	private bool getActive()
	{
		return m_Icon.gameObject.activeSelf;
	}
}

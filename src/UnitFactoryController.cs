/*
 * Drives the battle's summon bar. It has up to five slots, each tied to one entry of the scene's
 * PlayerSpawnUnitContainerArray through a UnitInfo record, a cost display, a skill cooldown gauge
 * and a skill-ready effect, and a shared SP gauge pays for summons. Awake builds the slots through
 * Rebuild and InitializeSummonsButton, then sets the starting SP. Each frame, Update refills SP
 * and charges the cooldown gauges while the battle is in Play and not paused. Player taps and the
 * auto-control path meet in CommonSummon and CommonSummonedUnitAutoSkillAction, which raise
 * ForceGuideArrowUpdate so the guide-arrow coroutine re-evaluates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitFactoryController : SingletonMonoBehaviour<UnitFactoryController>
{
    /// <summary>
    /// A struct, so fields are changed through UnitInfoList[i].Field; editing a local copy would
    /// leave the array entry unchanged.
    /// </summary>
    public struct UnitInfo
    {
        /// <summary>
        /// Null while the slot has no unit out. CommonSummon sets it, and the Continue/GameOver
        /// branch of CoolDownGauge_Update clears it.
        /// </summary>
        public BattleUnit SummonedUnit;
        public int SummoningCost;
        public bool ActiveSkillEnable;
        /// <summary>
        /// Last charge of the slot's skill gauge. It is written every frame while charging and
        /// copied back into the gauge on the next summon, so a resummoned unit resumes from it.
        /// </summary>
        public float ActiveSkillSaveCoolDownValue;
    }

    /// <summary>
    /// Sized from the spawn container array; every per-slot list in this class is addressed with
    /// the same slot index.
    /// </summary>
    private UnitInfo[] m_UnitInfoList;
    public UnitInfo[] UnitInfoList
    {
        get { return m_UnitInfoList; }
        private set { m_UnitInfoList = value; }
    }

	[SerializeField]
	private SummonerUnit m_PlayerSummonerUnit;

	[SerializeField]
	[Space(10)]
	private List<GameObject> m_CreateButtonList;		// 召喚ボタン

	[SerializeField]
	private List<Slider> m_CreateUnitHPGaugeList;

    [SerializeField]
    private List<Slider> m_CreateUnitCoolGaugeList;
	public List<Slider> CreateUnitCoolGaugeList { get { return m_CreateUnitCoolGaugeList; } }

	[SerializeField]
	private List<GameObject> m_SummonedScreenList;

	[SerializeField]
	private List<Image> m_SummonsUnitIconList;

	[SerializeField]
	private List<GameObject> m_GuideAnchorList;

	[SerializeField]
    private List<Image> m_WeaponTypeIconList;

	[SerializeField]
	private List<Image> m_RarityBGList;

    [SerializeField]
    private List<Transform> m_TapEffectAnchorList;

    [SerializeField]
    private List<Text> m_SummoningCostTextList;

    [SerializeField]
    private List<BlockGauge> m_SummoningCostGaugeList;

    [SerializeField]
    private List<Text> m_NotEnough_SP_TextList;

	[SerializeField]
	[Header("SP_GaugeParameter")]
	private BlockGauge m_SP_Gauge;
	public BlockGauge SP_Gauge { get { return m_SP_Gauge; } }

	[SerializeField]
	private Text m_SP_PercentGaugeText;
	/// <summary>
	/// Frame-weighted counter: each frame adds the current game time scale, and SP_GaugeUpdate
	/// compares it against a threshold counted in frames.
	/// </summary>
	private float m_SP_RecoveryCounter = 0.0f;

	[SerializeField]
	private List<GameObject> m_SkillsAvailableList = new List<GameObject>();
	public List<GameObject> SkillsAvailableList { get { return m_SkillsAvailableList; } }

	/// <summary>
	/// Applied as the gauge maximum by SP_GaugeFullRecovery; the starting value below overwrites
	/// the full gauge at the end of Awake.
	/// </summary>
	[SerializeField]
	private int m_SummonerMaxSP = 20;

	[SerializeField]
	private int m_SummonerInitializeSP = 5;

	[SerializeField]
	private float m_SP_RecoveryIntervalTime = 2.0f;

    [SerializeField]
    private string m_SummonCreateSeName = "SFX_summon_create";

    /// <summary>
    /// ユニット召喚時のガイド表示のオンオフフラグ
    /// </summary>
    public bool SummonGuideArrowEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// ユニットスキルのガイド表示のオンオフフラグ
    /// </summary>
    public bool SkillGuideArrowEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// ガイド表示を強制的に更新するためのフラグ
    /// </summary>
    private bool ForceGuideArrowUpdate
    {
        get;
        set;
    }

    /// <summary>
    /// Created on first use, one per guide anchor. The coroutine indexes it with skill slot
    /// indices, so its length must match SkillsAvailableList.
    /// </summary>
    private List<GameObject> m_GuideArrowlist = new List<GameObject>();

	public SummonerUnit PlayerSummonerUnit
	{
		set { m_PlayerSummonerUnit = value; }
	}

	protected override void Awake()
	{
        base.Awake();

        int skillNum = SkillsAvailableList.Count;
        int gaugeNum = CreateUnitCoolGaugeList.Count;
        int anchorNum = m_GuideAnchorList.Count;
        // A mismatch is only logged and setup continues; later loops index these lists with the
        // same slot index.
        if (gaugeNum != skillNum || gaugeNum != anchorNum)
        {
            // ユニット数の不整合検出
            Debug.LogError(string.Format("[UnitFactoryController] SkillsAvailableList={0}個でCreateUnitCoolGaugeList={1}個でGuideAnchorList={2}個！同じ数にしないとダメです！", skillNum, gaugeNum, anchorNum));
        }

        // スキルが使用可能なら表示させる表示物のエフェクト実体生成と初期化
        for (int i = 0; i < skillNum; i++)
        {
            // One ready effect is placed under each skill-ready object, so it shows and hides
            // together with that object.
            GameObject effectPrefab = Instantiate(
                                        ResourceLoader.Load("Prefabs/Effects/Effect_skill_button_full"))
                                      as GameObject;
            GameUtility.InitTransform(
                SkillsAvailableList[i].transform,
                effectPrefab);
            GameUtility.SetSortingLayer(effectPrefab, SortingLayerType.UI, 1);
        }

		// Rebuild ends by filling SP to the maximum, so the next line overrides it; with the
		// serialized defaults the gauge starts at 5 of 20.
		Rebuild (SceneBase.GetInstance<BattleStageScene>().PlayerSummonerUnit);

		m_SP_Gauge.value = m_SummonerInitializeSP;
	}

    void Start()
    {
        // The coroutine starts after Awake has built the slot lists it reads.
        StartCoroutine(GuideArrowUpdateCoroutine());
    }

    //召喚ユニットボタンの最新化
    public void Rebuild(SummonerUnit summonerUnit)
    {
        m_PlayerSummonerUnit = summonerUnit;
        InitializeSummonsButton();
    }

	void Update()
    {
		SP_GaugeUpdate();
		CoolDownGauge_Update();
	}

    public bool PossibleToSummon(int summonIndex)
    {
        // Returns false only for an index outside the cooldown gauge list or when the recorded
        // unit's GameObject is inactive. A slot with no recorded unit, or with an active one,
        // gives true.
        if (0 > summonIndex) return false;         // 添え字範囲外

        if (CreateUnitCoolGaugeList.Count <= summonIndex) return false;   // 添え字範囲外

        BattleUnit spawnBattleUnit = UnitInfoList[summonIndex].SummonedUnit;
        if (null != spawnBattleUnit               // 以前召喚したユニットが存在中
         && !spawnBattleUnit.gameObject.activeSelf) return false;            // 死亡判定時、gameObjectを非activeにしているため、それを判定する
        return true;
    }

    public bool PossibleToActiveSkill(int summonIndex)
    {
        if (0 > summonIndex) return false;         // 添え字範囲外

        if (UnitInfoList.Length <= summonIndex) return false; // 添え字範囲外

        // The cooldown gauge must be full, meaning its value has reached maxValue.
        if (CreateUnitCoolGaugeList[summonIndex].maxValue > CreateUnitCoolGaugeList[summonIndex].value) return false; // 再使用待機中

        // ActiveSkillEnable is set by EnableSkillsAvailable once the gauge fills, and cleared when
        // the skill fires or the unit dies.
        if (!UnitInfoList[summonIndex].ActiveSkillEnable) return false; // ボタンのコールバックからの遅延呼び出しの際の判断

        BattleUnit spawnBattleUnit = UnitInfoList[summonIndex].SummonedUnit;
        if (null == spawnBattleUnit) return false;                 // 召喚ユニットが存在しない

        if (spawnBattleUnit.UnitActionType == UnitActionType.SpecialAttack) return false; // 既にアクティブスキル発動中

        if (!spawnBattleUnit.IsNormalAttackAreaTargetUnit()) return false; // 現在スキル対象範囲にいるユニットが存在しない


        // とする理由は、スキル範囲に対象が存在しないのにも関わらず発動させると、効果範囲内に対象が現れた時に
        // アクションステートが予約発動SP以外で切り替わらない等の不具合が出る場合があるため


        if (spawnBattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze)) return false; // 凍結
        if (spawnBattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak)) return false; // 弱体
        if (spawnBattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack)) return false; // ノックバック

        return true;                        // 有効
    }

	//召喚ボタンのコールバック
	public void SummonsButton(int buttonNumber)
    {
        // 自動操作が入っているなら即終了する
        if (SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.IsAutoContorl())
        {
            return;
        }

        CommonSummon(buttonNumber);
	}

	// 全自動操作により、ユーザタッチを経ず呼ばれる召喚ボタン呼び出し
	public void AutoSummon(int buttonNumber)
	{
        CommonSummon(buttonNumber);
	}

    //召喚ボタンを押した際の処理
    private bool SummonedPermissionCheck(int buttonNumber, bool logEnable)
    {
        // Summoning is refused in the Clear, Continue, GameOver and Wait states and while paused,
        // before any slot data is read.
        if (BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Clear) ||
        		BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Continue) ||
        		BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.GameOver) ||
        		BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Wait) ||
        		BattleStageScene.BattleStageSceneInstance.IsPause)
        {
            return false;
        }

        if (null == m_PlayerSummonerUnit)
        {
            // The guide coroutine passes false here, so its repeated polling does not write to the
            // log.
            if (logEnable)
            {
                Debug.LogWarning("SummonsButton(" + buttonNumber.ToString() + ")" + this.gameObject.name + ".m_PlayerSummonerUnit = null;");
            }
            return false;
        }

        // 自身に死、または、特殊攻撃発動中
        if (m_PlayerSummonerUnit.IsUnitActionSkill_or_Die()) return false;

        // Same as buttonNumber >= UnitInfoList.Length; for example, with 3 units, button 3 is
        // refused.
        if (UnitInfoList.Length < buttonNumber + 1)
        {
            if (logEnable)
                Debug.LogWarning("指定された番号分の召喚ユニットは設定されていません。　処理を中断します。");
            return false;
        }

        // 召喚コストが足りない
        if (m_SP_Gauge.value < UnitInfoList[buttonNumber].SummoningCost)
        {
            if (logEnable)
                Debug.Log("召喚コストが足りません。　処理を中断します。");
            return false;
        }

        // すでに召喚中
        if (null != UnitInfoList[buttonNumber].SummonedUnit) return false;

        return true;
    }

    private BattleUnit CommonSummon(int buttonNumber)
    {
        if (!SummonedPermissionCheck(buttonNumber, true)) return null;

        Slider createCoolGauge = CreateUnitCoolGaugeList[buttonNumber];

        //召喚ボタン
        BattleUnit unit = m_PlayerSummonerUnit.SummonsAction(buttonNumber, Vector3.zero);
        unit.RegistHPGauge(m_CreateUnitHPGaugeList[buttonNumber], true, HPGaugeDestroyType.Hide);
        unit.AddSkillGauge(createCoolGauge);
        UnitInfoList[buttonNumber].SummonedUnit = unit;

        //召喚コストからポイントを使用
        m_SP_Gauge.value -= UnitInfoList[buttonNumber].SummoningCost;

        //召喚ポイントの表示
        SP_PercentGaugeTextUpdate();

        //召喚エフェクトの生成
        GameObject clickEffectPrefab = Instantiate(
                                         ResourceLoader.Load("Prefabs/Effects/Effect_skill_button_mark"))
                                       as GameObject;
        // タップ位置に出すものであるため、座標指定は行わず、親を召喚ボタンタップ位置への配置オブジェクトに
        GameUtility.InitTransform(
            m_TapEffectAnchorList[buttonNumber].transform, 
            clickEffectPrefab);
        GameUtility.SetSortingLayer(clickEffectPrefab, SortingLayerType.UI, 11);
        
        AudioPlayer.PlaySe2D(m_SummonCreateSeName, "Se2D", null);

        // The overlay is shown and the cost gauge hidden while the unit is out;
        // CoolDownGauge_Update shows the cost gauge again when the unit dies.
        m_SummonedScreenList[buttonNumber].SetActive(true);

        m_SummoningCostGaugeList[buttonNumber].gameObject.SetActive(false);

        // スキル情報はマスターデータから取る
        UnitContainer container =
            BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray[buttonNumber];

        // スキルを持つかどうか
        if (0 < container.UnitStatus.ActiveSkillID1)
        {
            //前回の召喚の時のアクティブスキル待機クールタイムの値を現在の召喚の値に設定する
            createCoolGauge.value = UnitInfoList[buttonNumber].ActiveSkillSaveCoolDownValue;
            // 有効化
            createCoolGauge.fillRect.gameObject.SetActive(true);
        }

        // ガイド更新を強制
        ForceGuideArrowUpdate = true;

        return unit;
    }

	// バトルスタート時の初期化
	private void InitializeSummonsButton()
    {
        UnitContainer[] unitContainerArray = BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray;

		AtlasManager.UnitIconDecorationAtlas atlas = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetUnitIconDecorationAtlas();

        int unitNum = unitContainerArray.Length;

        UnitInfoList = new UnitInfo[unitNum];

		// All eight per-slot lists must hold exactly five entries. Otherwise the component
		// disables itself, which stops Update, and returns before SP is filled.
		if( m_SummoningCostTextList.Count != 5
		 || m_SummoningCostGaugeList.Count != 5
		 || m_CreateUnitCoolGaugeList.Count != 5
		 || m_WeaponTypeIconList.Count != 5
		 || m_RarityBGList.Count != 5
		 || m_SummonsUnitIconList.Count != 5
		 || m_CreateUnitHPGaugeList.Count != 5 
         || m_TapEffectAnchorList.Count != 5 )
		{
			Debug.LogError(string.Format("SummoningCostsTextList " +
                                         "SummoningCostGaugeList " +
                                         "CreateUnitCoolGaugeList " +
                                         "WeaponTypeIconList " +
                                         "RarityBGList " +
                                         "SummonsUnitIconList " +
                                         "CreateUnitHPGaugeList " +
                                         "TapEffectAnchorList" +
										"のいずれかが {0}個設定されてないです。", 5));
			this.enabled = false;
			return;
		}

		// Each container's cost, cooldown interval and icons are copied into its slot. The skill
		// gauge maximum is the container's first SkillActionIntervalTimeList entry, in the units
		// that CoolDownGauge_Update fills at.
		for( int unitCount = 0; unitCount < unitNum; unitCount++ )
		{
			m_CreateButtonList[unitCount].SetActive(true);
            
			int cost = unitContainerArray[unitCount].UnitStatus.SummoningCost;
            
			float createUnitSeconds = unitContainerArray[unitCount].UnitStatus.CoolDownIntervalTime;
			float createUnitActionTimeSeconds = unitContainerArray[unitCount].UnitStatus.SkillActionIntervalTimeList[0];

			UnitInfoList[unitCount].SummonedUnit = null;
			UnitInfoList[unitCount].SummoningCost = cost;
			UnitInfoList[unitCount].ActiveSkillSaveCoolDownValue = 0;
			UnitInfoList[unitCount].ActiveSkillEnable = false;

            //コストテキストの設定
            m_SummoningCostTextList[unitCount].text = cost.ToString();
            m_SummoningCostTextList[unitCount].gameObject.SetActive(true);

            //コストゲージの設定
            m_SummoningCostGaugeList[unitCount].maxValue = 4;
            m_SummoningCostGaugeList[unitCount].value = cost;
            m_SummoningCostGaugeList[unitCount].gameObject.SetActive(true);

			//アクティブスキルゲージの設定
			m_CreateUnitCoolGaugeList[unitCount].value = 0;
			m_CreateUnitCoolGaugeList[unitCount].maxValue = createUnitActionTimeSeconds;
            m_CreateUnitCoolGaugeList[unitCount].gameObject.SetActive(true);

			//種族アイコンの設定
			m_WeaponTypeIconList[unitCount].sprite = atlas.GetWeaponTypeImg(unitContainerArray[unitCount].UnitStatus.WeaponType);
			
			//レア度テクスチャーの設定
			m_RarityBGList[unitCount].sprite = atlas.GetPanelImg(unitContainerArray[unitCount].UnitStatus.Rarity);
		
			//召喚ユニットのアイコン表示
			m_SummonsUnitIconList[unitCount].sprite = m_PlayerSummonerUnit.GetBattleUnitPrefab(unitCount).GetComponent<UnitInformation>().UnitIconSprite;

			//HPゲージ消しておく
			m_CreateUnitHPGaugeList[unitCount].gameObject.SetActive(false);
		}

        // Slots from unitNum up to the fifth are hidden; with 3 containers, slots 3 and 4 are
        // turned off.
        for( int unitCount = unitNum; unitCount < 5; unitCount++)
        {
            m_SummoningCostTextList[unitCount].gameObject.SetActive(false);
            m_SummoningCostGaugeList[unitCount].gameObject.SetActive(false);
            m_CreateUnitCoolGaugeList[unitCount].gameObject.SetActive(false);
            m_WeaponTypeIconList[unitCount].gameObject.SetActive(false);
            m_SummonsUnitIconList[unitCount].gameObject.SetActive(false);
            m_CreateUnitHPGaugeList[unitCount].gameObject.SetActive(false);
            m_TapEffectAnchorList[unitCount].gameObject.SetActive(false);
        }

		SP_GaugeFullRecovery();
	}

    private void SP_GaugeUpdate()
	{
		// SP grows only in Play, while unpaused and below the maximum; the counter does not
		// advance in any other case.
		if( !BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play) )
		{
			return;
		}

		if( BattleStageScene.BattleStageSceneInstance.IsPause )
		{
			return;
		}

		if( m_SP_Gauge.value == m_SP_Gauge.maxValue )
		{
			return;
		}

		m_SP_RecoveryCounter += GameSystem.Instance.TimeScale;

		// The threshold is in frames. With targetFrameRate 60 and interval 2.0 it is 120, so at
		// time scale 1 one SP is gained every 120 frames and at time scale 2 every 60. Resetting
		// to 0 drops any excess.
		if(m_SP_RecoveryCounter >= Application.targetFrameRate * m_SP_RecoveryIntervalTime)
		{
            ++m_SP_Gauge.value;
			SP_PercentGaugeTextUpdate();
			m_SP_RecoveryCounter = 0;
		}
	}

    //召喚ポイントテキストの表示を現在の値に合わせて更新する
    private void SP_PercentGaugeTextUpdate()
    {
        m_SP_PercentGaugeText.text = m_SP_Gauge.value.ToString();
    }

	// スキルのクールタイム管理
	// ポーズ中やスキル発動後に止めない為Updateから呼び出す。
	void CoolDownGauge_Update()
	{
        int unitNum = UnitInfoList.Length;

		if( !BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play) ||
			 BattleStageScene.BattleStageSceneInstance.IsPause ||
			!BattleStageScene.BattleStageSceneInstance.PermitSkillGaugeCharge )
		{
            // Continue,GameOver時ならユニットの死亡を確認しに来たいのでポーズ中じゃないかも確認する。
			if( BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Continue) ||
			    BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.GameOver)
			    )
			{
                // Outside active play, only Continue and GameOver are handled. Dead units get
                // their skill state reset, the cost gauge shown and SummonedUnit cleared, which
                // lets SummonedPermissionCheck accept the slot again.
                for (int unitCount = 0; unitCount < unitNum; unitCount++)
                {
                    BattleUnit unit = UnitInfoList[unitCount].SummonedUnit;
					if( unit != null && unit.UnitActionType == UnitActionType.Die )
					{
                        DisableSkillsAvailable(unitCount);
						CreateUnitCoolGaugeList[unitCount].fillRect.gameObject.SetActive(false);
						m_SummoningCostGaugeList[unitCount].gameObject.SetActive(true);
                        UnitInfoList[unitCount].SummonedUnit = null;
					}
                }
			}

			return;
		}

        for( int unitCount = 0; unitCount < unitNum; unitCount++ )
        {
            BattleUnit unit = UnitInfoList[unitCount].SummonedUnit;

            // 召喚ユニットが存在しているとき
            if (unit != null)
            {
                Slider gauge = CreateUnitCoolGaugeList[unitCount];

                // In play, a dead unit's skill display is reset and its cost gauge shown, but
                // SummonedUnit is not cleared in this branch.
                if (unit.UnitActionType == UnitActionType.Die)
                {
                    DisableSkillsAvailable(unitCount);
                    m_SummoningCostGaugeList[unitCount].gameObject.SetActive(true);
                    gauge.fillRect.gameObject.SetActive(false);
                    continue;
                }

                // スキル未保有時
                if (unit.GetActiveSkill(0) == null)
                {
                    continue;
                }

                // スキル発動可能時
                if (gauge.maxValue <= gauge.value)
                {
                    // EnableSkillsAvailable returns early once enabled, so calling it every frame
                    // while full changes state only once.
                    EnableSkillsAvailable(unitCount);
                }
                else
                {
                    // maxValue cancels out, so each frame adds TimeScale / targetFrameRate. At 60
                    // and time scale 1 that is 1/60, so a gauge with maxValue 10 fills in about
                    // 600 frames; maxValue acts as a duration in seconds at the target rate.
                    gauge.value += gauge.maxValue / (Application.targetFrameRate * gauge.maxValue) * GameSystem.Instance.TimeScale;
                    UnitInfoList[unitCount].ActiveSkillSaveCoolDownValue = gauge.value;
                }
            }
            else if (m_NotEnough_SP_TextList[unitCount].gameObject.activeSelf)
            {
                // 召喚可能になったときにテキスト非表示にする
                if (m_SP_Gauge.value >= UnitInfoList[unitCount].SummoningCost)
                {
                    m_NotEnough_SP_TextList[unitCount].gameObject.SetActive(false);
                    m_SummonedScreenList[unitCount].SetActive(false);
                }
            }
            else if (m_SP_Gauge.value < UnitInfoList[unitCount].SummoningCost
                     && null == UnitInfoList[unitCount].SummonedUnit)
            {
                m_NotEnough_SP_TextList[unitCount].gameObject.SetActive(true);
                m_SummonedScreenList[unitCount].SetActive(true);
            }
            else
            {
                m_SummonedScreenList[unitCount].SetActive(false);
            }
        }
	}

	// スキルボタンのコールバック
	public void SummonedUnitSkillAction(int unitNumber)
	{
		// 自動操作が入っているなら即終了する
		if(SingletonMonoBehaviour<PlayerAutoContorlUI>.Instance.IsAutoContorl())
		{
			// Taps are ignored under auto control; SummonedUnitAutoSkillAction calls the shared
			// method without this test.
			return;
		}
		CommonSummonedUnitAutoSkillAction(unitNumber);
	}

	// 全自動操作により、ユーザタッチを経ず呼ばれるスキルボタン呼び出し
	public void SummonedUnitAutoSkillAction(int unitNumber)
	{
		CommonSummonedUnitAutoSkillAction(unitNumber);
	}

	public void CommonSummonedUnitAutoSkillAction(int unitNumber)
    {
        // Requires a unit out, its skill marked ready and a skill held at index 0. A frozen,
        // weakened or knocked-back unit only gets the button push sound.
        if (UnitInfoList[unitNumber].SummonedUnit == null)
        {
            return;
        }

        if (!UnitInfoList[unitNumber].ActiveSkillEnable)
        {
            return;
        }

		if(!UnitInfoList[unitNumber].SummonedUnit.SkillsHoldingsCheck(0))
		{
			return;
		}

		if(UnitInfoList[unitNumber].SummonedUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze)
		   || UnitInfoList[unitNumber].SummonedUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak)
		   || UnitInfoList[unitNumber].SummonedUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack))
		{
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);
			return;
		}

        // Outside PvP, the skill depends on the grayscale fade. If the fade-in has not ended, the
        // request is dropped; otherwise FadeOut starts before the skill fires.
        if (!BattleStageScene.BattleStageSceneInstance.IsPvPMode)
        {
            // フェードが終わってないならフェード指示も指示待ちも行わずにここで終了する
            if (!SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.IsFadeInEnd())
            {
                return;
            }
            SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.FadeOut();
        }
		
		UnitInfoList[unitNumber].SummonedUnit.SkillAction(0);
		// Firing clears the ready state, which zeroes the gauge, so charging restarts from empty
		// on the next Update.
		DisableSkillsAvailable(unitNumber);
	}

    private void EnableSkillsAvailable(int unitNumber)
    {
        if (UnitInfoList.Length <= unitNumber) return; // 添え字範囲外

        // Guarded by ActiveSkillEnable, so this runs only on a change. It hides the gauge fill,
        // shows the ready effect and requests a guide refresh.
        if (UnitInfoList[unitNumber].ActiveSkillEnable) return; // 更新不要

        UnitInfoList[unitNumber].ActiveSkillEnable = true;
        CreateUnitCoolGaugeList[unitNumber].fillRect.gameObject.SetActive(false);
        SkillsAvailableList[unitNumber].SetActive(true);

        ForceGuideArrowUpdate = true; // ガイド表示の更新をリクエスト
    }

    private void DisableSkillsAvailable(int unitNumber)
    {
        if (UnitInfoList.Length <= unitNumber) return; // 添え字範囲外

        // Runs only if the skill was ready. Zeroing the gauge does not touch
        // ActiveSkillSaveCoolDownValue, so a unit that dies while ready resumes with a full gauge
        // on resummon.
        if (!UnitInfoList[unitNumber].ActiveSkillEnable) return; // 更新不要

        UnitInfoList[unitNumber].ActiveSkillEnable = false;
        CreateUnitCoolGaugeList[unitNumber].value = 0;
        CreateUnitCoolGaugeList[unitNumber].fillRect.gameObject.SetActive(true);
        SkillsAvailableList[unitNumber].SetActive(false);

        ForceGuideArrowUpdate = true; // ガイド表示の更新をリクエスト
    }

	/// アクティブスキルゲージを貯まっている状態にする
	public void ActiveSkillGaugeFull()
	{
        // Sets both the saved and the shown charge to the container's first interval, the value
        // InitializeSummonsButton used as maxValue. On the next Update every summoned unit with a
        // skill becomes ready, and empty slots restore a full gauge on their next summon.
        UnitContainer[] unitContainerArray = BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray;
        int unitNum = UnitInfoList.Length;

        for (int unitCount = 0; unitCount < unitNum; ++unitCount)
		{
			float value = unitContainerArray[unitCount].UnitStatus.SkillActionIntervalTimeList[0];
            UnitInfoList[unitCount].ActiveSkillSaveCoolDownValue = value;
			CreateUnitCoolGaugeList[unitCount].value = UnitInfoList[unitCount].ActiveSkillSaveCoolDownValue;
		}
	}

    /// SPゲージを貯まっている状態にする
    public void SP_GaugeFullRecovery()
    {
        // Also re-applies the configured maximum before filling, then refreshes the SP text.
        m_SP_Gauge.maxValue = m_SummonerMaxSP;
        m_SP_Gauge.value = m_SP_Gauge.maxValue;
        SP_PercentGaugeTextUpdate();
    }

    /// <summary>
    /// ガイド矢印の表示を更新するコルーチン
    /// </summary>
    private IEnumerator GuideArrowUpdateCoroutine()
    {
        // Remembers whether guides were on at the last evaluation, so turning them off triggers
        // one hide pass before the loop goes idle again.
        bool beforeGuideEnableFlag = false;
        while (true)
        {
            yield return null;

            bool nowGuideEnableFlag = SummonGuideArrowEnabled || SkillGuideArrowEnabled;
            // With guides off and no forced refresh, the loop checks again on the next frame
            // without the ten-frame pause.
            if (!ForceGuideArrowUpdate
             && !beforeGuideEnableFlag && !nowGuideEnableFlag)
            {
                continue;
            }

            ForceGuideArrowUpdate = false;
            beforeGuideEnableFlag = nowGuideEnableFlag;

            if (!nowGuideEnableFlag)   // ガイドをオフにした時
            {
                for (int i = 0; i < m_GuideArrowlist.Count; ++i)
                {
                    if (null == m_GuideArrowlist[i]) continue;
                    m_GuideArrowlist[i].SetActive(false);
                }
            }
            else
            {
                // Arrows are created on first use, one per guide anchor, and stay hidden until the
                // visibility pass below.
                if (0 == m_GuideArrowlist.Count)
                {
                    int anchorNum = m_GuideAnchorList.Count;
                    for (int i = 0; i < anchorNum; ++i)
                    {
                        GameObject guideArrow = Instantiate(
                                                  ResourceLoader.Load("Prefabs/UI/TutorialGuideArrow"))
                                                as GameObject;
                        GameUtility.InitTransform(
                            m_GuideAnchorList[i].transform,
                            guideArrow);
                        GameUtility.SetSortingLayer(guideArrow, SortingLayerType.UI, 2);
                        guideArrow.SetActive(false);
                        m_GuideArrowlist.Add(guideArrow);
                    }
                }


                // A slot's arrow shows when the skill guide is on and its ready effect is active,
                // or when the summon guide is on and the slot could be summoned right now.
                for (int i = 0; i < SkillsAvailableList.Count; ++i)
                {
                    if (null == m_GuideArrowlist[i]) continue;
                    m_GuideArrowlist[i].SetActive(
                        (SkillGuideArrowEnabled
                         && null != SkillsAvailableList[i]
                         && SkillsAvailableList[i].activeSelf)
                     || (SummonGuideArrowEnabled
                         && SummonedPermissionCheck(i, false)));
                }
            }

            // The post-decrement gives ten extra yields, so while guides are on, visibility is
            // re-evaluated about every eleven frames.
            int sleepCount = 10;
            while (0 < sleepCount--)
            {
                yield return null;
            }
        }
    }
}

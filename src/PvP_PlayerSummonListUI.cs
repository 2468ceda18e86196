/*
 * Drives the player's summon buttons in a PvP battle. One frame after Start it fetches the
 * summoner from the battle scene and fills each button's cost, icon, cooldown time and skill-gauge
 * maximum from the scene's spawn containers. SummonsAction creates a unit through the summoner,
 * hooks that slot's HP and skill sliders to it and starts a cooldown coroutine. Every Update,
 * SkillGaugeUpdate drains each living unit's skill gauge and fires the unit's first skill when the
 * gauge reaches zero, asking SkillGrayScaleManager to dim the screen when not in PvP mode. All
 * per-slot lists are indexed by button number, so each must hold at least one entry per spawn
 * container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class PvP_PlayerSummonListUI : SingletonMonoBehaviour<PvP_PlayerSummonListUI>
{
	//プレイヤー側の召喚者
	[SerializeField]
	private SummonerUnit m_PlayerSummonerUnit = null;
	//召喚ボタン表示Obj
	[SerializeField]
	private List<GameObject> m_SummonIconObjectList = null;
	//召喚hp表示Obj
	[SerializeField]
	private List<Slider> m_SummonHPGaugeList = null;
	//スキルゲージ表示Obj
	[SerializeField]
	private List<Slider> m_SummonIconCoolGaugeList = null;
	//召喚ユニットイメージ
	[SerializeField]
	private List<Image> m_SummonsUnitIconList = null;
	//各召喚ボタンのクールダウンタイム
	[SerializeField]
	private List<float> m_CoolDownIntervalTimeList = null;
	//各召喚ボタンの召喚ユニット
	[SerializeField]
	private List<GameObject> m_SummonedUnitList = null;
	//各召喚ボタンの召喚ユニットスクリプト
	[SerializeField]
	private List<BattleUnit> m_SummonedBattleUnitScriptList = null;
	//召喚ボタンアクションコスト
	[SerializeField]
	private List<int> m_SummoningCostList = new List<int>();
	//召喚ボタンアクションコスト表示text
	[SerializeField]
	private List<Text> m_SummoningCostTextList = null;
	//アクションインターバルタイム
	[SerializeField]
	private List<float> m_SkillActionIntervalTimeList = new List<float>();
	//スキルが発動可能のトリガー
	[SerializeField]
	private List<GameObject> m_SkillsAvailableList = new List<GameObject>();
	//死亡時のアイコン
	[SerializeField]
	private List<GameObject> m_DeathIconList = null;
	//召喚時のSE名
	[SerializeField]
	private string m_SummonCreateSeName = "SFX_summon_create";
	//スキル発動された召喚ユニットIndex
	private List<int> m_ActiveSkillInvocationNumberList = new List<int>();

	/// <summary>
	/// プロパティ
	/// </summary>
	public SummonerUnit PlayerSummonerUnit
	{
		// Write-only; PlayerSummonerLoad overwrites this value one frame after Start with the
		// scene's summoner.
		set
        {
			this.m_PlayerSummonerUnit = value;
        }
	}

    void Start ()
	{
        //召喚者読み込み。
        StartCoroutine(PlayerSummonerLoad());

        //スキル発動可能時のデフォルトエフェクト
        UnitContainer[] nUnitContainer = BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray;
        // Adds a 'skill ready' particle under each slot's marker object, one per spawn container,
        // so m_SkillsAvailableList needs at least that many entries.
        for (var i = 0;i < nUnitContainer.Length;i++)
		{
			//パーティクルデフォルト生成
			GameObject effect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_skill_button_full")) as GameObject;
			effect.transform.SetParent(this.m_SkillsAvailableList[i].transform);
			effect.transform.localPosition = Vector3.zero;
			effect.transform.localScale = Vector3.one;
            GameUtility.SetSortingLayer(effect, SortingLayerType.UI, 1);            
        }

        //召喚ユニットのクールゲージを無効にする。
        StartCoroutine(CreateUnitCoolGaugeListEnabledFalseCoroutine());
    }

    /// <summary>
    /// 召喚ユニットのクールダウンゲージを無効にするコルーチン
    /// </summary>
    /// <returns></returns>
    IEnumerator CreateUnitCoolGaugeListEnabledFalseCoroutine ()
	{
        // Resumes on the next frame, after that frame's Update has run.
        yield return null;

        // Disables only the Slider component; its GameObject stays active.
        for (var i = 0;i < this.m_SummonIconCoolGaugeList.Count;i++)
		{
			//無効にする。
			this.m_SummonIconCoolGaugeList[i].enabled = false;
        }
    }

    void Update ()
	{
        //Skillゲージの動き
        this.SkillGaugeUpdate();
	}

    /// <summary>
    /// 召喚するのメソッド
    /// </summary>
    /// <param name="buttonNumber">召喚ボタン番号</param>
    /// <returns>召喚したユニットをBattleUnitとして</returns>
    public BattleUnit SummonsAction (int buttonNumber)
	{
        //召喚者が設定されているか
        if (m_PlayerSummonerUnit == null)
		{
            // The summoner is set one frame after Start by PlayerSummonerLoad, or through the
            // PlayerSummonerUnit setter; until then every press ends here.
            Debug.LogWarning("SummonsButton(" + buttonNumber + ")" + this.gameObject.name + ".m_PlayerSummonerUnit = null;");
            return null;
        }

        //死んだのなら召喚できない。
        if (m_PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
        {
            // A dead summoner summons nothing, and no warning is logged.
            return null;
        }

        //指定された番号分のの召喚ユニットは設定されているか
        if (m_PlayerSummonerUnit.GetBattleUnitPrefabNum() < buttonNumber + 1)
		{
            // Example: with 3 prefabs, buttonNumber 3 needs 4 and is rejected, while 0 to 2 pass.
            Debug.LogWarning("指定された番号分の召喚ユニットは設定されていません。　処理を中断します。");
            return null;
        }

        //召喚済みなら召喚しない
        if (this.m_SummonedUnitList[buttonNumber])
        {
            // Unity's bool conversion treats a destroyed GameObject as false, so only a live unit
            // blocks a second summon and the slot can be reused once its unit is destroyed.
            return null;
        }

        //召喚者のメソッドをコール。召喚を開始する。
        BattleUnit nSummonBattleUnit = this.m_PlayerSummonerUnit.SummonsAction(buttonNumber, Vector3.zero);

        //召喚したユニットにhpゲージを付ける。
        nSummonBattleUnit.RegistHPGauge(this.m_SummonHPGaugeList[buttonNumber], true, HPGaugeDestroyType.Hide);

        //召喚したユニットにスキルゲージを付ける。
        nSummonBattleUnit.AddSkillGauge(this.m_SummonIconCoolGaugeList[buttonNumber]);

        //召喚したユニットをリストに格納する。
        this.m_SummonedUnitList[buttonNumber] = nSummonBattleUnit.gameObject;

        //召喚したユニットのスクリプトを格納する。
        this.m_SummonedBattleUnitScriptList[buttonNumber] = nSummonBattleUnit;

        //召喚したユニットのスキルゲージを満タンにする。
        this.m_SummonIconCoolGaugeList[buttonNumber].value = this.m_SummonIconCoolGaugeList[buttonNumber].maxValue;

		//召喚済み表示
		GameObject effect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_skill_button_mark")) as GameObject;
		// The mark effect is parented under the button icon, zeroed in place and put on the UI
		// sorting layer at order 1, like the ready effects made in Start.
		effect.transform.SetParent(this.m_SummonIconObjectList[buttonNumber].transform);
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
        GameUtility.SetSortingLayer(effect, SortingLayerType.UI, 1);

		//召喚のファンファーレ
		AudioPlayer.PlaySe2D(m_SummonCreateSeName, "Se2D", null);

        //次召喚可能時のクールダウンタイムが始まる
        StartCoroutine ( CoolDownCoroutineUpdate( buttonNumber ) );

        //召喚したのユニットのスクリプトを返す。
        return nSummonBattleUnit;
    }

    /// <summary>
    /// プレイヤー側の召喚者ロードメソッド
    /// </summary>
    /// <returns></returns>
    IEnumerator PlayerSummonerLoad ()
	{
        // Waits one frame before reading the scene's summoner, so SetSummonsButton runs after
        // Start has already added the ready effects.
        yield return null;

        // ステージ毎に変わる召喚者を読み込む
        this.m_PlayerSummonerUnit = SceneBase.GetInstance<BattleStageScene>().PlayerSummonerUnit;

        //召喚者の召喚ユニットのデータを反映する。
        this.SetSummonsButton();
    }

    /// <summary>
    /// 召喚ボタンに召喚ユニットのデータを表示
    /// </summary>
    public void SetSummonsButton () 
	{
        // Every value comes from the scene's spawn containers and the summoner's unit information
        // list under the same index i, so both must line up slot by slot with the UI lists.
        UnitContainer[] nUnitContainer = BattleStageScene.BattleStageSceneInstance.PlayerSpawnUnitContainerArray;
        for (int i = 0; i < nUnitContainer.Length; ++i) 
		{
            this.m_SummonIconObjectList [i].SetActive(true);
			this.m_CoolDownIntervalTimeList [i] = nUnitContainer [i].UnitStatus.CoolDownIntervalTime;
			this.m_SummoningCostTextList [i].text = nUnitContainer [i].UnitStatus.SummoningCost.ToString();
            // Cost and skill-interval values are appended rather than assigned, so index i matches
            // the slot only while these lists start empty.
            this.m_SummoningCostList.Add( nUnitContainer [i].UnitStatus.SummoningCost );
            // Only the first skill interval of each unit is used, so that list must hold at least
            // one entry.
            this.m_SkillActionIntervalTimeList.Add( nUnitContainer [i].UnitStatus.SkillActionIntervalTimeList[0] );
            // The slider's maximum is the skill interval in seconds; SkillGaugeUpdate drains it by
            // TimeScale / targetFrameRate per frame, so a maximum of 10 empties in 10 seconds at
            // scale 1.
            this.m_SummonIconCoolGaugeList [i].maxValue = this.m_SkillActionIntervalTimeList[i];
            this.m_SummonsUnitIconList [i].sprite = BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.SummonerBattleUnitInformationList[ i ].UnitIconSprite;
        }
    }

    /// <summary>
    /// クールダウンの待機時間の更新コルーチン
    /// </summary>
    /// <param name="coolDownNumber">召喚したユニットのIndex</param>
    /// <returns></returns>
    IEnumerator CoolDownCoroutineUpdate(int coolDownNumber)
	{
		//フレームカウント用
		float frameCount = 0f;

        // The loop lasts for the slot's interval taken from SetSummonsButton and ends early if the
        // scene enters Continue.
        float coolDownCount = this.m_CoolDownIntervalTimeList[coolDownNumber];

        while ( coolDownCount > 0f )
        {
            //プレイ中でないか一時停止中なら処理をしない。
            if ( !BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Play ) ||
                 BattleStageScene.BattleStageSceneInstance.IsPause )
            {
                //コンティニュー中は停止。
                if ( BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Continue ) )
                {
                    // Entering Continue ends the cooldown at once, even while paused.
                    break;
                }
                yield return null;
                continue;
            }

            //コンティニュー中は停止。
            if ( BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Continue ) )
            {
                //待機終了
                break;
            }

            //召喚ユニットがいなければゲージ上限まで貯める。
            if (this.m_SummonedUnitList[coolDownNumber] == null)
			{
                // While the cooldown runs and the slot's unit is gone, the gauge is held full;
                // coroutines resumed by yield return null run after Update, so this overrides the
                // zero that SkillGaugeUpdate writes in the same frame.
                if (this.m_SummonIconCoolGaugeList[coolDownNumber].value != this.m_SummonIconCoolGaugeList[coolDownNumber].maxValue)
				{
                    this.m_SummonIconCoolGaugeList[coolDownNumber].gameObject.SetActive(true);
                    this.m_SummonIconCoolGaugeList[coolDownNumber].value = this.m_SummonIconCoolGaugeList[coolDownNumber].maxValue;
                }
            }

            //経過フレームを数える
            frameCount += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
            if ( frameCount < Application.targetFrameRate ) 
            {
                 yield return  null;
                 continue;
            }

            //残り時間更新
            frameCount = 0f;
            // Frames add TimeScale until they reach targetFrameRate, then one second is taken off.
            // Example: interval 5 at 60 fps and scale 1 lasts 300 frames; at scale 0.5 it lasts
            // 600.
            coolDownCount -= 1f;
        }
	}

    /// <summary>
    /// SkillゲージとSkillEffectの動きメソッド
    /// </summary>
    void SkillGaugeUpdate ()
    {
        //プレイ中でないか一時停止中なら処理をしない。
        if ( !BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Play ) ||
             BattleStageScene.BattleStageSceneInstance.IsPause )
        {
            //コンティニュー中またはゲームオーバー時
            if ( BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.Continue ) ||
                 BattleStageScene.BattleStageSceneInstance.IsSelectStatus( BattleStageSceneStatus.GameOver ) )
            {
                //死亡したユニットのゲージを上限にする。
                for (var i = 0; i < this.m_SummonedUnitList.Count; i++)
                {
                    // Destroyed units compare equal to null through Unity's operator, so only
                    // units still present but in the Die state are handled here.
                    if (this.m_SummonedUnitList[i] != null && this.m_SummonedBattleUnitScriptList[i].UnitActionType == UnitActionType.Die)
                    {
                        if (this.m_SkillsAvailableList[i].activeSelf)
                        {
                            this.m_SkillsAvailableList[i].SetActive(false);
                        }
                        this.m_SummonIconCoolGaugeList[i].value = this.m_SummonIconCoolGaugeList[i].maxValue;
                    }
                }
            }
            // Outside Play, or while paused, gauges neither drain nor fire.
            return;
        }

        // Each slot takes exactly one branch: empty, dead, without skills, ready to fire, or
        // draining.
        for (var i = 0; i < this.m_SummonedUnitList.Count; i++)
		{
            //召喚ユニットは死ぬ　または　召喚しない
			if (this.m_SummonedUnitList[i] == null)
			{
				if (this.m_SummonIconCoolGaugeList[i].value != 0f)
				{
					// An empty slot shows a zero gauge, except while its cooldown coroutine keeps
					// it full.
					this.m_SummonIconCoolGaugeList[i].value = 0f;
				}
			}
			else if (this.m_SummonedBattleUnitScriptList[i].UnitActionType == UnitActionType.Die)
			{
				// The ready effect is hidden and the gauge filled once, while the death icon is
				// set every frame the unit stays dead.
				if (this.m_SkillsAvailableList[i].activeSelf)
				{
					this.m_SkillsAvailableList[i].SetActive(false);
					this.m_SummonIconCoolGaugeList[i].value = this.m_SummonIconCoolGaugeList[i].maxValue;
				}
                this.m_DeathIconList[i].SetActive(true);
			}	
			//召喚ユニットはスキルなし
			else if (this.m_SummonedBattleUnitScriptList[i].GetActiveSkillNum() == 0)
			{
			}
			//召喚ユニットのスキルは登録されていない
			else if (this.m_SummonedBattleUnitScriptList[i].GetActiveSkill(0) == null)
			{
			}
			//スキル発動の条件は満たした
			else if (!this.m_ActiveSkillInvocationNumberList.Contains(i) && this.m_SummonIconCoolGaugeList[i].value == 0f)
			{
				if (this.m_SummonedBattleUnitScriptList[i] == null)
				{
					continue;
				}

				//スキル発光中は実行不可
				if (SkillGrayScaleManager.Instance.IsDuringFade)
				{
					// While a gray-scale fade runs, this slot waits, and the other slots are still
					// checked.
					continue;
				}

				//スキルを保持していなければ終了
				if (!this.m_SummonedBattleUnitScriptList[i].SkillsHoldingsCheck(0))
				{
					// Unlike the other checks, this return ends the whole pass, so slots with
					// higher indices are skipped this frame.
					return;
				}

				//スキル発動不可
				if (this.m_SummonedBattleUnitScriptList[i].UnitActionType == UnitActionType.Die ||
					 this.m_SummonedBattleUnitScriptList[i].UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze) ||
					 this.m_SummonedBattleUnitScriptList[i].UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack) ||
					 this.m_SummonedBattleUnitScriptList[i].UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak))
				{
					// Frozen, knocked-back or weak units keep a zero gauge and retry every frame
					// until the state clears.
					continue;
				}

                //スキル発動毎のグレースケール更新スクリプトを動かす。
                if ( !BattleStageScene.BattleStageSceneInstance.IsPvPMode )
                {
                    // When not in PvP mode, the skill waits until the last fade-in has finished
                    // and then dims the screen with FadeOut.
                    if (!SkillGrayScaleManager.Instance.IsFadeInEnd())
                    {
                        return;
                    }
                    SkillGrayScaleManager.Instance.FadeOut();
                }               

                //召喚ユニットのスキル発動
                this.m_SummonedBattleUnitScriptList[i].SkillAction(0);

				//スキル発動された召喚ユニットIndex
				this.m_ActiveSkillInvocationNumberList.Add(i);
            }
			else
			{
				// m_ActiveSkillInvocationNumberList only ever grows, so once a slot has fired, its
				// gauge stops draining and that slot never fires again while this component lives,
				// even for a unit summoned into it later.
				if (m_ActiveSkillInvocationNumberList.Contains(i))
				{
					continue;
				}
				// Subtracts maxValue / (targetFrameRate × maxValue) × TimeScale, which equals
				// TimeScale / targetFrameRate: at 60 fps and scale 1 that is 1/60 per frame, so a
				// maximum of 8 empties in 480 frames. The Slider clamps at its minimum, so with
				// the default minimum the value lands on exactly 0 and the ready branch can match.
				this.m_SummonIconCoolGaugeList[i].value -= this.m_SummonIconCoolGaugeList[i].maxValue / (Application.targetFrameRate * this.m_SummonIconCoolGaugeList[i].maxValue) * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
			}
		}
    }
}

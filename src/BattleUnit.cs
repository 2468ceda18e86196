/*
 * Runs one battle unit from spawn to removal. Start sets up its HP gauge, facing, sorting order
 * and defense effect, and registers it in the shared static unit lists. Update then picks attack,
 * move or wait each frame, while a coroutine loop keeps animation speed, the per-frame damage flag
 * and the top gauge position in step. Combat goes through Impact, which filters the target, rolls
 * a hit judgment, computes a clamped number, applies damage or healing and may start an
 * abnormal-state coroutine tracked as an entry in UnitStatus.AbnormalStateTypeList. Dying plays an
 * animation, fades the unit out, waits for its spawned effects to clear and destroys the object,
 * whose OnDestroy removes it from the static lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// =============================================================================
// バトルシーンのみに登場するユニットクラス
// =============================================================================
/// <summary>
/// バトルシーンのみに登場するUnitBase継承クラス.
/// </summary>
public class BattleUnit : UnitBase
{
    /// <summary>HPゲージを常時表示するまでの時間.</summary>
    private const float SHOW_TOP_HP_GAUGE_INTERVAL_TIME = 1.0f;

    /// <summary>プレイヤーユニットか敵ユニットか.</summary>
    [SerializeField]
    protected Friend_or_Foe m_Friend_or_Foe = Friend_or_Foe.None;
    /// <summary>ユニットの動作タイプ.</summary>
    [SerializeField]
    protected UnitActionType m_UnitActionType;
    /// <summary>自分を召喚したユニットのゲームオブジェクト.</summary>
    [SerializeField]
    private SummonerUnit m_SummonerUnit = null;
    /// <summary>常時表示のHPゲージのスライダー.</summary>
    private Slider m_TopHPGauge = null;
    /// <summary>HPゲージ表示切り替え用フラグ.</summary>
    private bool m_HPGaugeActive = false;
    /// <summary>現在までにした通常攻撃の回数.</summary>
    private int m_AttackCount = 0;
    /// <summary>攻撃を受けているか.</summary>
    protected bool m_IsDamage = false;
    /// <summary>動作移動中かどうか.</summary>
    [SerializeField]
    protected bool m_IsMoveControl = false;
    /// <summary>待機中か.</summary>
    [SerializeField]
    private bool m_IsWaitAction = false;
    /// <summary>攻撃アクションが行われているか.</summary>
    [SerializeField]
    private bool m_IsAttackAction = false;
    /// <summary>被ダメージに対して使用するオブジェクト.</summary>
    [SerializeField]
    private GameObject m_DefenseObject = null;
    /// <summary>無敵状態かどうか.</summary>
    [SerializeField]
    protected bool m_IsInvincible = false;
    /// <summary>キャラクターのソート番号.</summary>
    [SerializeField]
    private int m_SortingOrder = 0;
    /// <summary>直前に行っていたアクションタイプ.</summary>
    [SerializeField]
    protected UnitActionType m_PreviousActionType;
    /// <summary>トップHPゲージ表示フラグ.</summary>
    private bool m_TopHPGaugeShowFlag = false;
    /// <summary>トップHPゲージを表示する時間.</summary>
    private float m_TopHPGaugeShowTime = 0.0f;
    /// <summary>HPゲージのスライダーのリスト.</summary>
    private List<Slider> m_HPGaugeList = new List<Slider>();
    /// <summary>HPゲージのスライダーのフラグリスト.</summary>
    private List<bool> m_HPGaugeAlwayShowFlagList = new List<bool>();
    /// <summary>HPゲージの削除処理リスト.</summary>
    private List<HPGaugeDestroyType> m_HPGaugeDestroyTypeList = new List<HPGaugeDestroyType>();
    /// <summary>スキルゲージのスライダーのリスト.</summary>
    [SerializeField]
    private List<Slider> m_SkillGauge = new List<Slider>();
    /// <summary>召喚するときの番号.</summary>
    [SerializeField]
    private int m_SummonNumber = -1;
    /// <summary>アニメーション制御に使用するマテリアルプロパティブロック.</summary>
    private MaterialPropertyBlock m_MaterialPropertyBlock = new MaterialPropertyBlock();
    /// <summary>生成中のエフェクトのリスト.</summary>
    [SerializeField]
    protected List<GameObject> m_CreateEffectList = new List<GameObject>();

    /// <summary>
    /// 指定した位置の補間デフォルトカラー.
    /// 補間の基本色
    /// </summary>
    protected static Color m_DefaultMaterialColor = new Color(0.5f, 0.5f, 0.5f);
    /// <summary>
    /// 指定した位置の補間ダメージカラー.
    /// 補間のダメージ色
    /// </summary>
    protected static Color m_DamageMaterialUPDownColor = new Color(0.5f, 0.41960785f, 0.3529412f);
    /// <summary>バトル中のユニットリスト.</summary>
    protected static List<BattleUnit> m_BattleUnitList = new List<BattleUnit>();
    /// <summary>バトル中のプレイヤー側ユニットリスト.</summary>
    protected static List<BattleUnit> m_PlayerBattleUnitList = new List<BattleUnit>();
    /// <summary>バトル中の敵側ユニットリスト.</summary>
    protected static List<BattleUnit> m_EnemyBattleUnitList = new List<BattleUnit>();
    /// <summary>敵側の反転値.</summary>
    protected static readonly Vector3 REVERSAL_SCALE = new Vector3(-1.0f, 1.0f, 1.0f);

    // =============================================================================
    // プロパティ.
    // =============================================================================
    /// <summary>プレイヤーユニットか敵ユニットか.</summary>
    public Friend_or_Foe Friend_or_Foe
    {
        get
        {
            return m_Friend_or_Foe;
        }
        set
        {
            // The side can only be assigned once, while it is still None. Later
            // assignments are logged and ignored, which keeps the static team lists consistent.
            if (Friend_or_Foe.None != m_Friend_or_Foe)
            {
                DebugLogWarning(gameObject.name + ".m_Friend_or_Foe = " + m_Friend_or_Foe.ToString() + "で既に設定済です。　処理を中断します。");
                return;
            }
            m_Friend_or_Foe = value;
        }
    }
    /// <summary>バトル中のユニットリスト.</summary>
    public static List<BattleUnit> BattleUnitList
    {
        // Returns the shared static list object itself, so anything a caller adds or removes
        // changes what every unit sees in its range and team checks. The same holds for the player
        // and enemy lists below.
        get { return m_BattleUnitList; }
    }
    /// <summary>バトル中のプレイヤー側ユニットリスト.</summary>
    public static List<BattleUnit> PlayerBattleUnitList
    {
        get { return m_PlayerBattleUnitList; }
    }
    /// <summary>バトル中の敵側ユニットリスト.</summary>
    public static List<BattleUnit> EnemyBattleUnitList
    {
        get { return m_EnemyBattleUnitList; }
    }
    /// <summary>ユニットの動作タイプ.</summary>
    public UnitActionType UnitActionType
    {
        // Read-only from outside; inside the class and subclasses the value changes only through
        // SetUnitActionType.
        get { return m_UnitActionType; }
    }
    /// <summary>UnitActionTypeを設定する.</summary>
    protected void SetUnitActionType(UnitActionType unitActionType)
    {
        // Only the field changes here and no animation starts. Callers such as WaitCoroutineCore
        // and SkillAction play or generate the matching visuals themselves.
        m_UnitActionType = unitActionType;
    }
    /// <summary>自分を召喚したユニットのゲームオブジェクト.</summary>
    public SummonerUnit SummonerUnit
    {
        // Write-only from outside. The stored summoner is read back only in RemoveUnitList, to
        // drop this unit from that summoner's SummonedBattleUnitList.
        set { m_SummonerUnit = value; }
    }
    /// <summary>HPゲージスライダーをリストに登録する.</summary>
    public void RegistHPGauge(Slider slider, bool alwayShow, HPGaugeDestroyType destroyType)
    {
        // Null and already registered sliders are ignored. The three parallel lists (sliders,
        // always-show flags, destroy types) stay index-aligned because all three are appended
        // together at the end and nothing here removes from them.
        if (null == slider)
        {
            return;
        }
        if (m_HPGaugeList.Contains(slider))
        {
            return;
        }
        // A slider is shown if gauges are currently switched on or it is marked always-show.
        // Before Start calls SetHPGaugeListActive(true), m_HPGaugeActive is false, so only
        // always-show sliders appear at first.
        slider.gameObject.SetActive(m_HPGaugeActive || alwayShow);
        // The range is taken from the status at registration time. HPGaugeUpdate writes only value
        // afterwards, so maxValue keeps the MaxHP read here.
        slider.maxValue = UnitStatus.MaxHP;
        slider.value = UnitStatus.HP;
        m_HPGaugeList.Add(slider);
        m_HPGaugeAlwayShowFlagList.Add(alwayShow);
        m_HPGaugeDestroyTypeList.Add(destroyType);
    }
    /// <summary>常時表示のHPゲージのスライダー.</summary>
    /// <value>The top HP gauge.</value>
    protected Slider TopHPGauge
    {
        get { return m_TopHPGauge; }
    }
    /// <summary>スキルゲージスライダーをリストに登録する.</summary>
    public void AddSkillGauge(Slider slider)
    {
        // Null and duplicate sliders are ignored. Sliders kept here are the ones CriticalSkill
        // raises for every unit on the attacker's team.
        if (null == slider)
        {
            return;
        }
        if (m_SkillGauge.Contains(slider))
        {
            return;
        }
        m_SkillGauge.Add(slider);
    }
    /// <summary>現在までにした通常攻撃の回数.</summary>
    public int AttackCount
    {
        // Counts started normal attacks. Attack increments it before its coroutine runs, so an
        // attack interrupted midway is still counted.
        get { return m_AttackCount; }
        private set { m_AttackCount = value; }
    }
    /// <summary>移動速度.</summary>
    public Vector3 MoveSpeed
    {
        get { return UnitStatus.MoveSpeed; }
    }
    /// <summary>前方ポイント位置.</summary>
    public Vector3 FrontPointPosition
    {
        // Every point position is read from UnitInformation at the moment of the call.
        // IsNormalAttackAreaTargetUnit and IsMove compare only their x values across units.
        get { return UnitInformation.FrontPointPosition; }
    }
    /// <summary>後方ポイント位置.</summary>
    public Vector3 BackPointPosition
    {
        get { return UnitInformation.BackPointPosition; }
    }
    /// <summary>中央ポイント位置.</summary>
    public Vector3 CenterPointPosition
    {
        get { return UnitInformation.CenterPointPosition; }
    }
    /// <summary>上方ポイント位置.</summary>
    public Vector3 TopPointPosition
    {
        get { return UnitInformation.TopPointPosition; }
    }
    /// <summary>下方ポイント位置.</summary>
    public Vector3 BottomPointPosition
    {
        get { return UnitInformation.BottomPointPosition; }
    }
    /// <summary>攻撃ポイント位置.</summary>
    public Vector3 AttackPointPosition
    {
        get { return UnitInformation.AttackPointPosition; }
    }
    /// <summary>スキルポイント１位置.</summary>
    public Vector3 SkillPoint_1_Position
    {
        get { return UnitInformation.SkillPoint_1_Position; }
    }
    /// <summary>スキルポイント２位置.</summary>
    public Vector3 SkillPoint_2_Position
    {
        get { return UnitInformation.SkillPoint_2_Position; }
    }
    /// <summary>HPゲージのポジション.</summary>
    public Vector3 HP_GaugePosition
    {
        get { return UnitInformation.HP_GaugePosition; }
    }
    /// <summary>動作移動中かどうか.</summary>
    public bool IsMoveControl
    {
        // Read by WaitCoroutine, which stops stepping its wait sequence as soon as this flag
        // becomes true.
        get { return m_IsMoveControl; }
    }
    /// <summary>待機中かどうか.</summary>
    /// <returns>
    /// <c>true</c>, if wait action was ised, <c>false</c> otherwise.
    /// </returns>
    public bool IsWaitAction()
    {
        // True for the whole life of a WaitCoroutine. SetActionWithWait refuses to start another
        // wait while it is set, and Update skips mode changes during it.
        return m_IsWaitAction;
    }
    /// <summary>攻撃アクション中かどうか.</summary>
    /// <returns><c>true</c>, if attack action was ised, <c>false</c> otherwise.</returns>
    public bool IsAttackAction()
    {
        // True while AttackCoroutine is driving the normal attack effect. Attack checks it so one
        // attack never overlaps another.
        return m_IsAttackAction;
    }
    /// <summary>アニメーション・当たり判定などが動いても.</summary>
    /// <value><c>true</c> if is invincible; otherwise, <c>false</c>.</value>
    public bool IsInvincible
    {
        // Set only by InvincibleCoroutine. Impact returns Neglect for a target while this is true,
        // so no damage, healing or abnormal state lands.
        get { return m_IsInvincible; }
    }
    /// <summary>キャラクターのソート番号.</summary>
    public int SortingOrder
    {
        // Computed once in Start from the unit's height on screen. Effects spawned on the body are
        // sorted one or two above it.
        get { return m_SortingOrder; }
    }
    /// <summary>直前に行っていたアクションタイプ.</summary>
    public UnitActionType PreviousActionType
    {
        // Written by AutoMove (Move) and by WaitCoroutineCore (Wait or Attack). WaitCoroutineCore
        // reads it to skip the pre-attack wait animations right after moving.
        get { return m_PreviousActionType; }
    }
    /// <summary>召喚されたユニットかどうかのチェック用召喚番号.</summary>
    public int SummonNumber
    {
        get { return m_SummonNumber; }
        // The default of -1 means unset, and any value of 0 or more locks it. For example,
        // assigning 3 and then 5 logs a warning and keeps 3. Assigning a negative value leaves it
        // open for a later assignment. Damage uses it as an index into the result damage lists.
        set
        {
            if (0 <= m_SummonNumber)
            {
                DebugLogWarning(name + " : " + "m_SummonNumberは既に設定されています。　処理をキャンセルします。");
                return;
            }
            m_SummonNumber = value;
        }
    }
    /// <summary>このオブジェクトが生成したエフェクトのリスト.</summary>
    public List<GameObject> CreateEffectList
    {
        // Exposed as the live list. DieAction waits until it is empty before destroying the
        // object, so whatever adds an effect here must also remove it.
        get { return m_CreateEffectList; }
    }





    // =============================================================================
    // ユニティイベント
    // =============================================================================
    /// <summary>起動完了直後実行メソッド.</summary>
    protected override void Awake()
    {
        // Defers entirely to the base class. Registration into the unit lists waits until Start,
        // so the side must be set before then.
        base.Awake();
    }
    /// <summary>初期処理.</summary>
    /// <returns>The start.</returns>
    protected override void Start()
    {
        // The order matters. The gauge is created first, the enemy flip and list registration
        // follow, then sorting, the defense effect, gauge visibility and the initial Wait state.
        // The coroutine loop starts last.
        base.Start();

        // Runs before SetHPGaugeListActive(true) below. The top gauge it registers is always-show,
        // so that later toggle leaves it alone.
        SetHP_Gauge();

        // 敵の反転処理
        if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
        {
            // Replaces the whole local scale with (-1, 1, 1), mirroring enemies horizontally.
            // WeakCoroutine and its restore step keep the same sign per side.
            gameObject.transform.localScale = REVERSAL_SCALE;
        }

        // =================================================
        // ユニットリストへの登録
        // =================================================
        AddUnitList();

        // =================================================
        // ちょっとした位置調整
        // =================================================
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, gameObject.transform.localPosition.y);
        // The line above copies y into z. A lower unit (smaller y) then gets a larger sorting
        // order and draws in front. With Screen.height 720, y = -100 gives 820 and y = 50 gives
        // 670.
        m_SortingOrder = Screen.height + (int)-gameObject.transform.localPosition.y;
        // Magic circles go on the background layer with no order. Every other class goes on the
        // game layer at the computed order, with its shadow one step below so the body covers it.
        switch (UnitStatus.UnitClassType)
        {
            // =====================================================================
            // 生成魔法陣
            // =====================================================================
            case UnitClassType.MagicCircle:
                GameUtility.SetSortingLayer(gameObject, SortingLayerType.Background);
                break;
            default:
                GameUtility.SetSortingLayer(gameObject, SortingLayerType.Game, m_SortingOrder);
                if (null != UnitInformation.ShadowTransform)
                {
                    GameUtility.SetSortingLayer(UnitInformation.ShadowTransform.gameObject, SortingLayerType.Game, m_SortingOrder - 1);
                }
                break;
        }

        // =====================================================================
        // ディフェンスの種類によってエフェクトをセットする
        // =====================================================================
        switch (UnitStatus.DefenseType)
        {
            // Only Fog and Shield spawn a defense effect. It is parented to the body at the
            // ctrl_center bone and sorted one above the unit. Other defense types leave
            // m_DefenseObject null.
            case DefenseType.Fog:
                m_DefenseObject = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_mist")) as GameObject;
                m_DefenseObject.transform.SetParent(UnitInformation.BodyTransform);
                m_DefenseObject.transform.localScale = Vector3.one;
                m_DefenseObject.transform.localPosition = GetBonePosition("ctrl_center");
                GameUtility.SetSortingLayer(m_DefenseObject, SortingLayerType.Game, m_SortingOrder + 1);
                break;
            case DefenseType.Shield:
                m_DefenseObject = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_shield")) as GameObject;
                m_DefenseObject.transform.SetParent(UnitInformation.BodyTransform);
                m_DefenseObject.transform.localScale = Vector3.one;
                m_DefenseObject.transform.localPosition = GetBonePosition("ctrl_center");
                GameUtility.SetSortingLayer(m_DefenseObject, SortingLayerType.Game, m_SortingOrder + 1);
                break;
        }

        // =================================================
        // HPゲージの表示状態を切り替える
        // =================================================
        SetHPGaugeListActive(true);

        // =================================================
        // デフォルトの状態に戻す
        // =================================================
        SetUnitActionType(UnitActionType.Wait);

        // =================================================
        // 基本的にはアクセスが減ると思われる処理なので
        // コルーチン型にして必要が無い場合は動作しないようにしておく.
        // 必要なときはコルーチンを抜ける.
        // =================================================
        StartCoroutine(CoroutineUpdate());
    }

    /// <summary>HPゲージスライダー設定.</summary>
    private void SetHP_Gauge()
    {
        // Magic circles get no top gauge, so m_TopHPGauge stays null. The null checks in
        // HPGaugeUpdate and TopHPGaugePositionUpdate then skip all top-gauge work for them.
        if (UnitClassType.MagicCircle == UnitStatus.UnitClassType)
        {
            return;
        }

        // 常時表示のHPゲージを生成する.
        var HPGauge = Instantiate(ResourceLoader.OneSceneInMemoryLoad("Prefabs/UI/UnitTopHPSlider")) as GameObject;
        var slider = HPGauge.GetComponent<Slider>();
        // Registered as always-show with the Destroy type. SetHPGaugeListActive therefore never
        // toggles it, and Die destroys it outright.
        RegistHPGauge(slider, true, HPGaugeDestroyType.Destroy);
        // HPゲージの表示位置は毎回更新して合わせる.
        HPGauge.transform.SetParent(BattleStageScene.BattleStageSceneInstance.HP_GaugeCanvas.transform);
        HPGauge.transform.localScale = Vector3.one;
        HPGauge.transform.localPosition = Vector3.zero;
        // Hidden right after RegistHPGauge activated it. From here on, only
        // TopHPGaugeShowCoroutine shows it, for a limited time after an HP change.
        HPGauge.SetActive(false);
        m_TopHPGauge = slider;
    }

    /// <summary>ユニットがスキルを使用しているか、死亡しているかどうか.</summary>
    public bool IsUnitActionSkill_or_Die()
    {
        // True while dying or using a skill. Wait loops, IsAI_Enabled and Impact all use this as
        // their main interrupt or immunity test.
        return (UnitActionType.Die == UnitActionType)
        || (UnitActionType.SpecialAttack == UnitActionType);
    }
    /// <summary>ユニットがスキルを使用しているか.</summary>
    public bool IsUnitActionSkill()
    {
        return (UnitActionType.SpecialAttack == UnitActionType);
    }
    /// <summary>ユニットが身動き停止、またはノックバック中かどうか.</summary>
    public bool IsFreeze_or_KnockBack()
    {
        // The empty-list shortcut gives the same result as the Contains checks below and simply
        // skips them.
        if (0 == UnitStatus.AbnormalStateTypeList.Count)
        {
            return false;
        }

        // True while a Freeze or KnockBack entry is present. Either one blocks movement, new waits
        // and skill activation.
        return UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze)
        || UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack);
    }
    /// <summary>ユニットが脱力しているかどうか.</summary>
    public bool IsWeak()
    {
        if (0 == UnitStatus.AbnormalStateTypeList.Count)
        {
            return false;
        }

        return UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak);
    }
    /// <summary>指定されたスキルが発動可能かどうか.</summary>
    public bool PossibleToActiveSkill(int skillNumber)
    {
        // スキル使用中は不可.
        if (UnitActionType.SpecialAttack == UnitActionType)
        {
            return false;
        }

        // 指定されたスキルをユニットが持っていない場合は発動不可.
        if (!SkillsHoldingsCheck(skillNumber))
        {
            return false;
        }

        // ユニットが通常攻撃範囲内にない場合は発動不可.
        if (!IsNormalAttackAreaTargetUnit())
        {
            return false;
        }

        // 凍結・ノックバック中は発動不可.
        if (IsFreeze_or_KnockBack())
        {
            return false;
        }

        // 脱力中も、発動不可.
        if (IsWeak())
        {
            return false;
        }

        return true;
    }

    /// <summary>動作切り替え前に待機モーションを表示(コルーチン呼び出し).</summary>
    /// <returns>The action with wait.</returns>
    public void SetActionWithWait(UnitActionType nextUnitActionType)
    {
        // Requests are dropped, not queued, when there is no skeleton, when a wait is already
        // running, or while frozen or knocked back. CheckModeChange simply asks again on a later
        // frame.
        if (null == SkeletonAnimation)
        {
            return;
        }
        if (IsWaitAction())
        {
            return;
        }
        // 凍結やノックバックは中断する.
        if (IsFreeze_or_KnockBack())
        {
            return;
        }
        StartCoroutine(WaitCoroutine(nextUnitActionType));
    }
    private IEnumerator WaitCoroutine(UnitActionType nextUnitActionType)
    {
        // Wraps the core so m_IsWaitAction covers its whole life. It also checks m_IsMoveControl
        // between steps and abandons the sequence once that turns true.
        m_IsWaitAction = true;
        var core = WaitCoroutineCore(nextUnitActionType);
        while (core.MoveNext())
        {
            // 動作移動を割り込める物にするならば動作中断.
            if (m_IsMoveControl)
            {
                // Breaking out leaves UnitActionType as whatever the core last set (usually Wait).
                // Only the wait flag is cleared after the loop.
                break;
            }
            yield return core.Current;
        }
        m_IsWaitAction = false;
    }
    private IEnumerator WaitCoroutineCore(UnitActionType nextUnitActionType)
    {
        // =====================================================================
        // 現状のモーションが終わるまで待つ.
        // =====================================================================
        SetUnitActionType(UnitActionType.Wait);
        AnimationPlay(UnitAnimationType.Wait, false);
        // Ends early on skill, death, freeze or knockback. If the next mode is Wait, it returns at
        // once and records Wait as the previous action. If it is Attack, it leaves without waiting
        // for the animation to finish. For Move, it waits for the full animation and then falls
        // through.
        while (IsPlayingSpineAnimation())
        {
            // スキルを使われた場合、スキル使用モードに移行する.
            // スキルを使われるとここで止まる事があったため.
            if (IsUnitActionSkill_or_Die() || IsFreeze_or_KnockBack())
            {
                yield break;
            }
            // 次のモードが待機ならば
            // 今のモーションが終了したらすぐに移行させる.
            if (UnitActionType.Wait == nextUnitActionType)
            {
                m_PreviousActionType = UnitActionType.Wait;
                yield break;
            }
            if (UnitActionType.Attack == nextUnitActionType)
            {
                break;
            }
            yield return null;
        }
        // =====================================================================
        // これから攻撃するなら行動切り替え前に必要な数の
        // 待機アニメーションを再生する.
        // =====================================================================
        if (UnitActionType.Attack == nextUnitActionType)
        {
            // The enum's integer value is used as the number of extra Wait animations to play
            // before attacking. A value of 2 plays two full Wait cycles.
            int attackSpanWaitType = (int)UnitStatus.AttackSpanWaitType;
            // =====================================================================
            // 直前が移動アクションだったならば待機モーションを省略
            // 召喚ユニットなら攻撃から移動を始める
            // =====================================================================
            if (UnitActionType.Move == m_PreviousActionType)
            {
                if (UnitType.BattleUnit == UnitStatus.UnitType)
                {
                    m_PreviousActionType = UnitActionType.Attack;
                }
                attackSpanWaitType = 0;
            }
            for (int i = 0; i < attackSpanWaitType; ++i)
            {
                AnimationPlay(UnitAnimationType.Wait, false);
                // Each frame during a wait cycle: while a target stays in range, keep waiting
                // unless frozen or knocked back. If the target leaves range, finish the current
                // animation and switch to Move instead of Attack.
                while (IsPlayingSpineAnimation())
                {
                    // =====================================================================
                    // 無敵状態中、その他一部の動作中は待機を中断する.
                    // =====================================================================
                    if (IsUnitActionSkill_or_Die())
                    {
                        yield break;
                    }
                    // =====================================================================
                    // 攻撃をしている途中に阻止される現象があったので
                    // 待ち時間中に再度通常攻撃範囲内にいるかをチェックする.
                    // =====================================================================
                    if (IsNormalAttackAreaTargetUnit())
                    {
                        if (IsFreeze_or_KnockBack())
                        {
                            yield break;
                        }
                        yield return null;
                    }
                    else
                    {
                        while (IsPlayingSpineAnimation())
                        {
                            // =====================================================================
                            // 無敵状態中、その他一部の動作中は待機を中断する.
                            // =====================================================================
                            if (IsUnitActionSkill_or_Die())
                            {
                                yield break;
                            }
                            // =====================================================================
                            // 発動できないならば発動できなくなった時点で再度正しいモードに移行させる.
                            // =====================================================================
                            if (IsFreeze_or_KnockBack())
                            {
                                yield break;
                            }
                            yield return null;
                        }
                        // Sets Move directly and returns, skipping the
                        // SetUnitActionType(nextUnitActionType) at the end. The loop on the next
                        // line gives the move animation.
                        SetUnitActionType(UnitActionType.Move);
                        AnimationPlay(UnitMoveAnimationType, true);
                        yield break;
                    }
                }//while (IsPlayingSpineAnimation())
            }//for (int i = 0; i < attackSpanWaitType; ++i)
        }//if (UnitActionType.Attack == nextUnitActionType)
        // Reached only when every wait step completed without interruption. The requested mode is
        // applied here.
        SetUnitActionType(nextUnitActionType);

        // 移動中ならば必要なアニメ再生
        if (UnitActionType.Move == this.UnitActionType)
        {
            AnimationPlay(UnitMoveAnimationType, true);
        }
    }

    /// <summary>ポーズ状態等でも制御メソッドが動いてしまうので.</summary>
    /// <returns>返却フラグ.</returns>
    protected bool IsAI_Enabled()
    {
        // 死んでいる・スキル使用・移動中ならば動作を中断する.
        if (IsUnitActionSkill_or_Die())
        {
            return false;
        }
        // 凍結・ノックバック中ならば動作を中断する.
        if (IsFreeze_or_KnockBack())
        {
            return false;
        }
        // ポーズ中ならば制御を中断する.
        if (BattleStageScene.BattleStageSceneInstance.IsPause)
        {
            return false;
        }
        // シーンの状態によって制御を行うか切り替える.
        switch (BattleStageScene.BattleStageSceneInstance.BattleStageSceneStatus)
        {
            case BattleStageSceneStatus.Wait:
            case BattleStageSceneStatus.MissionEffect:
            case BattleStageSceneStatus.Play:
                return true;
            default:
                return false;
        }
    }

    /// <summary>ゲーム実行中、毎フレーム（ユニティイベント更新処理）.<br />
    /// 描画出来ないオブジェクトの更新処理などは Update ではなくコルーチンで実行する.<br />
    /// Update は速度差が出て挙動がおかしいことがあるため、ここは一部の処理以外実行しないこと.<br />
    /// </summary>
    protected override void Update()
    {
        // base.Update runs before the gates, so base per-frame work continues even while this
        // unit's decision making is off.
        base.Update();

        // フリーズ状態、便直状態のいずれかならば動作を中断する.
        if (!IsAI_Enabled())
        {
            return;
        }
        // 待機中は以下の処理は行わない.
        if (IsWaitAction())
        {
            return;
        }

        // 通常攻撃近くに敵がいたら攻撃モードにし、
        // いなかったら移動モードに切り替える.
        CheckModeChange();

        // Move advances position every frame. Attack is called every frame, but it ignores calls
        // while an attack coroutine is still running.
        switch (UnitActionType)
        {
            case UnitActionType.Move:
                AutoMove();
                break;
            case UnitActionType.Attack:
                Attack();
                break;
        }
    }

    /// <summary>ゲーム実行中、毎フレーム（ユニティイベント更新処理）.<br />
    /// 描画処理関係の処理はこちらで行う.
    /// </summary>
    /// <returns>処理がない場合は実行したことがない限りは回らなくなる.</returns>
    protected IEnumerator CoroutineUpdate()
    {
        // Loops until the game object is gone. It refreshes animation speed, clears the one-frame
        // damage flag and repositions the top gauge, then yields a frame.
        while (gameObject != null)
        {
            // ステータス更新処理などは、ここで行なってください。
            AnimationTimeSceleUpdate();

            // =============================================================================
            // 諸々に使用するフラグ系はフレーム最後にリセットする.
            // =============================================================================
            m_IsDamage = false;
            TopHPGaugePositionUpdate();
            yield return null;
        }
    }
    /// <summary>常時表示するトップHPゲージ表示と更新コルーチン.</summary>
    /// <returns>戻り値.</returns>
    private IEnumerator TopHPGaugeShowCoroutine()
    {
        // m_TopHPGaugeShowTime is in frames and is set by HPGaugeUpdate. Each frame it drops by
        // the game TimeScale. With targetFrameRate 60 and a show time of 2, it starts at 120 and
        // hides after about 120 frames at TimeScale 1, or about 60 at TimeScale 2.
        m_TopHPGaugeShowFlag = true;
        TopHPGauge.gameObject.SetActive(true);
        // HPGaugeUpdate resets the remaining time while this loop runs, so repeated hits keep the
        // gauge up without starting a second coroutine.
        while (0.0f < m_TopHPGaugeShowTime)
        {
            m_TopHPGaugeShowTime -= GameSystem.Instance.TimeScale;
            yield return null;
        }
        // トップHPゲージが削除されていなければ非表示にする.
        if (null != TopHPGauge)
        {
            TopHPGauge.gameObject.SetActive(false);
        }
        // Clearing the flag lets the next HPGaugeUpdate start a fresh show coroutine.
        m_TopHPGaugeShowFlag = false;
    }

    /// <summary>アニメーション実行の一時停止・再生処理.
    /// ポーズ画面を開いたとき等に利用する.<br />
    /// <a href="http://jp.esotericsoftware.com/forum/ValidtrueinSpineAnimationStatechangestrueEve-2285">参考元1</a>
    /// <a href="http://jp.esotericsoftware.com/spine-api-reference#SkeletonAnimation">参考元2</a>
    /// </summary>
    /// <param name="isPause">Boolean型（true:一時停止 / false:再生）.</param>
    public void AnimationPause(bool isPause)
    {
        if (null == SkeletonAnimation)
        {
            return;
        }
        // Pausing sets valid to false and resuming sets it to true. No other animation state is
        // touched, and nothing happens without a skeleton.
        SkeletonAnimation.valid = !isPause;
    }
    /// <summary>アニメーションの速度更新処理.</summary>
    protected void AnimationTimeSceleUpdate()
    {
        // ヌルチェック.
        if (null == SkeletonAnimation)
        {
            return;
        }
        // ヌルチェック.
        if (null == SkeletonAnimation.state)
        {
            return;
        }
        // フリーズ中はアニメーションの動作を完全に止める.
        // ただし、処理を切った後はポーズ実行中じゃない限りはスキルのダッシュなどが起動しない.
        if (UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze))
        {
            if (GameSystem.Instance.TimeScale == 0.0f)
            {
                return;
            }
            SkeletonAnimation.state.TimeScale = 0.0f;
        }
        // ゲームスケールに合わせて動作する.
        else
        {
            // Copies the game TimeScale only when it differs. After a freeze ends, the next frame
            // therefore restores the spine scale from 0 to the current game speed.
            if (GameSystem.Instance.TimeScale == SkeletonAnimation.state.TimeScale)
            {
                return;
            }
            SkeletonAnimation.state.TimeScale = GameSystem.Instance.TimeScale;
        }
    }

    /// <summary>通常攻撃を行う.</summary>
    /// <returns>戻り値.</returns>
    protected void Attack()
    {
        // 攻撃中は重複発動させない.
        if (IsAttackAction())
        {
            // Only one attack runs at a time. The counter rises before the coroutine starts, so it
            // counts attacks that began.
            return;
        }
        ++AttackCount;
        StartCoroutine(AttackCoroutine());
    }
    private IEnumerator AttackCoroutine()
    {
        // 生成エフェクト終了まで待つ.
        var attackEffectCoroutine = BattleEffectGenerator.GenerateEffect(UnitInformation.NormalAttackEffectName, gameObject);
        m_IsAttackAction = true;
        // このコルーチンを使用中は割り込まれない.
        while (attackEffectCoroutine.MoveNext())
        {
            if (UnitActionType != UnitActionType.Attack)
            {
                DebugLog("攻撃処理中の強制割り込み発生！");
                break;
            }
            yield return attackEffectCoroutine.Current;
        }

        m_IsAttackAction = false;
    }

    /// <summary>そのユニットが持っている指定されたスキルを持っているかどうか.</summary>
    /// <returns><c>true</c>その番号のスキルが設定されている, <c>false</c> otherwise.</returns>
    public bool SkillsHoldingsCheck(int skillNumber)
    {
        // スキル番号外ならば判定しない.
        if ((0 > skillNumber)
        || (GetActiveSkillNum() <= skillNumber)
        )
        {
            return false;
        }
        return true;
    }

    /// <summary>指定したスキル発動.</summary>
    /// <returns>戻り値.</returns>
    /// <param name="skillNumber">発動するスキルの番号.</param>
    public void SkillAction(int skillNumber)
    {
        // スキル使用時は死亡モードに移行させない.
        if (UnitActionType.Die == this.UnitActionType)
        {
            return;
        }

        MasterActiveSkillRecord activeSkillData = GetActiveSkill(skillNumber);
        if (null == activeSkillData)
        {
            return;
        }
        this.DebugLog(gameObject.name + ".SkillAction(" + skillNumber + ")");
        // Only summoner units add to the team's vehicle active-skill use count, keyed by this
        // unit's side.
        if (UnitType.SummonerUnit == UnitStatus.UnitType)
        {
            BattleStageScene.BattleStageSceneInstance.IncrementTotalVehicleActiveSkillUseCount(Friend_or_Foe);
        }
        // 他アクションキャンセル
        SetUnitActionType(UnitActionType.SpecialAttack);
        // 生成
        StartCoroutine(BattleEffectGenerator.GenerateEffect(activeSkillData.resource_key, gameObject));

        // Two initiate effects are placed at the unit's position on the unit canvas. Both use
        // order Screen.height + 1 - y, one above the unit at that height: the bottom one on the
        // background layer and the top one on the game layer.
        var skillInitiateEffectBottom = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_skill_initiate_bottom")) as GameObject;
        skillInitiateEffectBottom.transform.parent = BattleStageScene.BattleStageSceneInstance.UnitCanvas.transform;
        skillInitiateEffectBottom.transform.localPosition = this.transform.localPosition;
        skillInitiateEffectBottom.transform.localScale = new Vector3(1, 1, 1);
        GameUtility.SetSortingLayer(skillInitiateEffectBottom, SortingLayerType.Background, Screen.height + 1 + (int)-skillInitiateEffectBottom.transform.localPosition.y);
        var skillInitiateEffectTop = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_skill_initiate_top")) as GameObject;
        skillInitiateEffectTop.transform.parent = BattleStageScene.BattleStageSceneInstance.UnitCanvas.transform;
        skillInitiateEffectTop.transform.localPosition = this.transform.localPosition;
        skillInitiateEffectTop.transform.localScale = new Vector3(1, 1, 1);
        GameUtility.SetSortingLayer(skillInitiateEffectTop, SortingLayerType.Game, Screen.height + 1 + (int)-skillInitiateEffectTop.transform.localPosition.y);
    }

    /// <summary>ユニットの通常・コアHPゲージ・上部のHPゲージ表示更新.</summary>
    /// <returns>戻り値</returns>
    public void HPGaugeUpdate()
    {
        // Every registered slider gets the current HP, including hidden ones. Their maxValue was
        // fixed at registration.
        for (int i = 0; i < m_HPGaugeList.Count; i++)
        {
            m_HPGaugeList[i].value = this.UnitStatus.HP;
        }
        // ヌルチェック.
        if (null == TopHPGauge)
        {
            return;
        }

        // The display time in frames is targetFrameRate times the scene's setting in seconds. A
        // running show coroutine reads this new value, which extends it.
        m_TopHPGaugeShowTime = Application.targetFrameRate * BattleStageScene.BattleStageSceneInstance.UnitTopHPGaugeShowTime;
        // まだ表示フラグが立っていない場合のみコルーチンを発動する.
        if (!m_TopHPGaugeShowFlag)
        {
            StartCoroutine(TopHPGaugeShowCoroutine());
        }
    }
    /// <summary>ユニットの全てのゲージのON/OFF切り替え処理.</summary>
    /// <param name="isActive">HPゲージ表示するならtrue.</param>
    private void SetHPGaugeListActive(bool isActive)
    {
        // The stored state also decides whether sliders registered later start visible.
        // Always-show sliders are skipped, so only toggleable gauges follow isActive.
        m_HPGaugeActive = isActive;
        for (int i = 0; i < m_HPGaugeList.Count; i++)
        {
            // 項目がtrueの場合は常に表示する.
            if (m_HPGaugeAlwayShowFlagList[i])
            {
                continue;
            }
            // 項目ごとの切り替え.
            m_HPGaugeList[i].gameObject.SetActive(isActive);
        }
    }

    /// <summary>自動移動設定処理.</summary>
    protected virtual void AutoMove()
    {
        // Moves a fixed step per frame, not per second, scaled by both the game TimeScale and
        // Unity's Time.timeScale. With MoveSpeed (2, 0, 0) and both scales at 1, a player unit
        // gains 2 on x each frame and an enemy loses 2. A unit on neither side does not move.
        if (IsFreeze_or_KnockBack())
        {
            return;
        }
        m_PreviousActionType = UnitActionType.Move;
        switch (m_Friend_or_Foe)
        {
            case Friend_or_Foe.Player:// 自ユニットが味方なら右に動く
                gameObject.transform.localPosition += MoveSpeed * GameSystem.Instance.TimeScale * Time.timeScale;
                break;
            case Friend_or_Foe.Enemy://自ユニットが敵なら左に動く
                gameObject.transform.localPosition -= MoveSpeed * GameSystem.Instance.TimeScale * Time.timeScale;
                break;
        }
    }

    /// <summary>自ユニット.<br />
    /// 通常攻撃モード（近くの敵めがけ攻撃する）<br />
    /// 移動モード（移動する）<br />
    /// 待機状態（次のモード移行が可能か確認する）<br />
    /// 次のモードへ移行する.
    /// </summary>
    private void CheckModeChange()
    {
        // =====================================================================
        // 通常攻撃範囲内に敵がいるか
        // =====================================================================
        if (true == BattleStageScene.BattleStageSceneInstance.PermitAttack
        && true == IsNormalAttackAreaTargetUnit())
        {
            if (UnitActionType != UnitActionType.Attack)
            {
                SetActionWithWait(UnitActionType.Attack);
            }
            return;
        }
        // =====================================================================
        // 敵の前線までの間の長さを使用して行っているのでここはどちらでもいい
        // （敵の情報が欲しかったに過ぎない）
        // =====================================================================
        if (true == BattleStageScene.BattleStageSceneInstance.PermitEnemyMove
        && true == IsMove())
        {
            if (UnitActionType != UnitActionType.Move)
            {
                SetActionWithWait(UnitActionType.Move);
            }
            return;
        }
        if (!IsWaitAction())
        {
            SetActionWithWait(UnitActionType.Wait);
        }
    }

    /// <summary>通常攻撃範囲内に居る対象ユニットがいるかどうか.</summary>
    /// <returns><c>true</c>対象ユニットがいる, <c>false</c> otherwise.</returns>
    public bool IsNormalAttackAreaTargetUnit()
    {
        // Player units look for enemies whose front point is strictly left of their own attack
        // point. With an attack point x of 100, an enemy front at 90 counts and one at 100 does
        // not. Dead units and magic circles are skipped.
        if (Friend_or_Foe.Player == this.Friend_or_Foe)
        {
            for (int i = 0; i < m_EnemyBattleUnitList.Count; ++i)
            {
                // 攻撃ポイント位置まで敵が来ていなければ通常攻撃範囲外.
                if (AttackPointPosition.x <= m_EnemyBattleUnitList[i].FrontPointPosition.x)
                {
                    continue;
                }
                if (UnitActionType.Die == m_EnemyBattleUnitList[i].UnitActionType)
                {
                    continue;
                }
                if (UnitClassType.MagicCircle == m_EnemyBattleUnitList[i].UnitStatus.UnitClassType)
                {
                    continue;
                }
                return true;
            }
        }
        else
        {
            // Enemy-side summoners never report a target in range, so they never enter Attack from
            // CheckModeChange. Any side other than Player takes this branch.
            if (UnitType.SummonerUnit == UnitStatus.UnitType)
            {
                return false;
            }
            // Mirrors the player check. A player unit counts when its front point is strictly
            // right of this unit's attack point.
            for (int i = 0; i < m_PlayerBattleUnitList.Count; ++i)
            {
                // 攻撃ポイント位置まで敵が来ていなければ通常攻撃範囲外.
                if (AttackPointPosition.x >= m_PlayerBattleUnitList[i].FrontPointPosition.x)
                {
                    continue;
                }
                if (UnitActionType.Die == m_PlayerBattleUnitList[i].UnitActionType)
                {
                    continue;
                }
                if (UnitClassType.MagicCircle == m_PlayerBattleUnitList[i].UnitStatus.UnitClassType)
                {
                    continue;
                }
                return true;
            }
        }
        return false;
    }
    /// <summary>移動中かどうか.</summary>
    /// <returns><c>true</c>通常攻撃範囲内に敵がいない.
    /// ，<c>false</c> otherwise.移動を切り替える.</returns>
    protected bool IsMove()
    {
        // Player units keep moving while their front point is left of the enemy summoner's front
        // point, and enemy units while theirs is right of the player summoner's. Both summoners
        // must exist on the scene.
        BattleStageScene scene = BattleStageScene.BattleStageSceneInstance;
        if (Friend_or_Foe.Player == this.Friend_or_Foe)
        {
            // 敵の拠点より手前にいる場合は移動する
            if (FrontPointPosition.x < scene.EnemySummonerUnit.FrontPointPosition.x)
            {
                return true;
            }
        }
        else
        {
            // 味方の拠点より手前にいる場合は移動する
            if (FrontPointPosition.x > scene.PlayerSummonerUnit.FrontPointPosition.x)
            {
                return true;
            }
        }
        // 移動切り替えにしない.
        return false;
    }

    // =============================================================================
    // ダメージ・状態異常系
    // =============================================================================
    /// <summary>弱点と属性による判定.</summary>
    /// <returns>判定結果</returns>
    private HitJudgmentType HitJudgment(BattleUnit targetUnit, ImpactType impactType)
    {
        // Random.Range with int arguments excludes the maximum, so each roll is 1 to 99. A roll
        // above 50 misses: 49 of the 99 values miss and 50 hit.
        int hitRate = 0;

        switch (impactType)
        {
            // Sword misses about half the time against Fog and Air and hits every other defense
            // type.
            case ImpactType.Sword:
                switch (targetUnit.UnitStatus.DefenseType)
                {
                    case DefenseType.Fog:
                    case DefenseType.Air:
                        hitRate = UnityEngine.Random.Range(1, 100);
                        if (hitRate > 50)
                        {
                            return HitJudgmentType.Miss;
                        }
                        break;
                    default:
                        break;
                }
                break;
            // Magic is always blocked by Shield and does damage otherwise.
            case ImpactType.Magic:
                switch (targetUnit.UnitStatus.DefenseType)
                {
                    // バリア
                    case DefenseType.Shield:
                        return HitJudgmentType.Shield;
                }
                break;
            // Bow is blocked by Shield, misses about half the time in Fog, and does damage against
            // other types.
            case ImpactType.Bow:
                switch (targetUnit.UnitStatus.DefenseType)
                {
                    case DefenseType.Shield:
                        return HitJudgmentType.Shield;
                    // ヘイトの煙
                    case DefenseType.Fog:
                        hitRate = UnityEngine.Random.Range(1, 100);
                        if (hitRate > 50)
                        {
                            return HitJudgmentType.Miss;
                        }
                        break;
                    default:
                        break;
                }
                break;
            // =====================================================================
            // 地上のみにダメージ
            // =====================================================================
            case ImpactType.GroundAll:
                // 空中無効
                if (DefenseType.Air == targetUnit.UnitStatus.DefenseType)
                {
                    return HitJudgmentType.Neglect;
                }
                break;
            // =====================================================================
            // 空中のみにダメージ
            // =====================================================================
            case ImpactType.AirAll:
                // 空中有効
                if (DefenseType.Air == targetUnit.UnitStatus.DefenseType)
                {
                    return HitJudgmentType.Damage;
                }
                return HitJudgmentType.Neglect;
            // =====================================================================
            // 地上・空中にダメージ
            // =====================================================================
            case ImpactType.HitAll:
                return HitJudgmentType.Damage;
            // =====================================================================
            // ターゲットユニットのHP回復
            // =====================================================================
            case ImpactType.Recovery:
                return HitJudgmentType.Recovery;
            // =====================================================================
            // 当たり判定なし
            // =====================================================================
            default:
                // Any impact type not handled above returns None with an error log. Impact's
                // switch treats None as a no-op.
                DebugLogError(name + " : " + "HitJudgmentType.Noneが選択されました。");
                return HitJudgmentType.None;
        }
        // Sword, Magic, Bow and GroundAll fall through to here when no special case applied.
        return HitJudgmentType.Damage;
    }

    // =============================================================================
    // ステータス計算
    // =============================================================================
    /// <summary>ユニットの各ステータスを各ステータスの影響値を利用して反映させた数値の計算処理.</summary>
    /// <param name="targetUnit">計算する元のユニット.</param>
    /// <param name="hitJudgmentType">ヒット判定.</param>
    /// <param name="calculationType">影響値を使用しないものは用意していません.</param>
    /// <param name="fixedValue">fixing計算タイプの場合により強くする.</param>
    /// <param name="influenceScale">影響度スケール.</param>
    private int NumberCalculation(BattleUnit targetUnit, HitJudgmentType hitJudgmentType, CalculationType calculationType, int fixedValue, float influenceScale)
    {
        bool criticalFlag = false;
        float criticalScale = 1.0f;
        // A critical multiplies the attack side by 1.5 inside Formula. The flag is forwarded so
        // CriticalSkill can react.
        if (CriticalJudgment(hitJudgmentType, calculationType))
        {
            criticalScale = 1.5f;
            criticalFlag = true;
        }

        int number = Formula(targetUnit, calculationType, fixedValue, influenceScale, 1.0f, criticalScale, HitJudgmentType.Recovery == hitJudgmentType);

        // 計算前と後で使用しているので、ここで表示用に調整する.
        if (9999 < number)
        {
            number = 9999;
        }
        else if (1 > number)
        {
            number = 1;
        }

        // クリティカルに反応して起動するスキル.
        CriticalSkill(targetUnit, calculationType, criticalFlag, number);

        return number;
    }
    /// <summary>実際のステータスの計算式.</summary>
    /// <param name="damagedTargetUnit">ダメージを受けるユニット.</param>
    /// <param name="calculationType">計算タイプ.</param>
    /// <param name="fixedValue">固定数計算タイプ専用の固定値.</param>
    /// <param name="influenceScale">影響度スケール.</param>
    /// <param name="defenseScale">防御スケール.デフォルト1.0f.</param>
    /// <param name="criticalScale">クリティカルスケール.デフォルト1.0f.</param>
    /// <param name="recoveryMode">回復モードかどうか.</param>
    private int Formula(BattleUnit damagedTargetUnit, CalculationType calculationType, int fixedValue, float influenceScale, float defenseScale, float criticalScale, bool recoveryMode)
    {
        // The result is (int)(myValue × influenceValue × (1 - targetValue × targetParsent)). The
        // cast truncates, and any calculation type not listed leaves myValue at 0, giving 0.
        float myValue = 0.0f;
        float influenceValue = 0.0f;
        float targetParsent = 0.0f;
        float targetValue = 0.0f;

        switch (calculationType)
        {
            // Only the two damage types apply defense. AP 200 with influence 1, critical 1.5 and
            // an attack scale sum of 1 gives 300. A target DP of 20 gives 0.2, and with a defense
            // scale and sum of 1 the result is 300 × 0.8 = 240.
            case CalculationType.NormalDamage:
            case CalculationType.ActiveSkillDamage:
                // パッシブ効果で変化するユニットステータス.
                myValue = UnitStatus.AP;
                influenceValue = influenceScale
                * criticalScale
                * PassiveSkillUtilitys.GetAttackScaleSum(this, damagedTargetUnit, recoveryMode);

                targetParsent = damagedTargetUnit.UnitStatus.DP * 0.01f;
                targetValue = defenseScale
                * PassiveSkillUtilitys.GetDefenseScaleSum(damagedTargetUnit);
                break;
            // The scale types below leave targetValue at 0, so the target's defense never reduces
            // their result.
            case CalculationType.AttackScale:
                // パッシブ効果で変化するユニットステータス.
                myValue = UnitStatus.AP;
                influenceValue = influenceScale
                * criticalScale
                * PassiveSkillUtilitys.GetAttackScaleSum(this, damagedTargetUnit, recoveryMode);
                break;
            case CalculationType.DefenseScale:
                // パッシブ効果で変化するユニットステータス.
                myValue = UnitStatus.DP;
                influenceValue = influenceScale
                * PassiveSkillUtilitys.GetDefenseScaleSum(this);
                break;
            case CalculationType.RecoveryScale:
                myValue = UnitStatus.HPRecoveryPerSec;
                influenceValue = influenceScale;
                break;
            case CalculationType.MAX_HP_Scale:
                myValue = UnitStatus.MaxHP;
                influenceValue = influenceScale;
                break;
            // 一定値ダメージの計算（影響値無視）
            case CalculationType.FixingDamage:
                myValue = fixedValue;
                influenceValue = 1.0f;
                break;
            // 一定値ダメージの計算（影響値有効）
            case CalculationType.NumberScale:
                myValue = fixedValue;
                influenceValue = influenceScale;
                break;
        }
        float oneDamage = myValue * influenceValue;
        float targetDefense = targetValue * targetParsent;
        // 計算結果のダメージ.
        return (int)(oneDamage * (1.0f - targetDefense));
    }

    /// <summary>クリティカル発動に反応するスキル.</summary>
    /// <param name="targetUnit">クリティカル対象のユニット.</param>
    /// <param name="calculationType">計算タイプ.</param>
    /// <param name="isCritical">クリティカルならtrue.</param>
    /// <param name="damage">クリティカルの与えた値.</param>
    private void CriticalSkill(BattleUnit targetUnit, CalculationType calculationType, bool isCritical, int damage)
    {
        // Gated in order by PvP mode, a critical result and a normal attack. Only normal-attack
        // criticals outside PvP trigger anything here.
        if (BattleStageScene.BattleStageSceneInstance.IsPvPMode)
        {
            return;
        }
        // クリティカルで無けれは関係ない.
        if (!isCritical)
        {
            return;
        }
        // 通常攻撃ではなかったら抜ける.
        if (CalculationType.NormalDamage != calculationType)
        {
            return;
        }

        // パッシブ相手ユニットに与えたダメージの量で発動.
        switch (UnitStatus.PassiveSkillType)
        {
            // クリティカルの数値に応じてHP回復.
            case PassiveSkillType.CriticalHealingLv1:
            case PassiveSkillType.CriticalHealingLv2:
            case PassiveSkillType.CriticalHealingLv3:
            case PassiveSkillType.CriticalHealingLv4:
                // The heal is damage multiplied by the passive's value. With a value of 0.1, a
                // 500-damage critical heals 50. Note that it heals this unit, the attacker.
                Healing(this, (int)(damage * PassiveSkillValue.Instance.GetSelectPassiveSkillValue(UnitStatus.PassiveSkillType)));
                break;
            default:
                break;
        }

        // 与えて回復なのでここで終わる.
        if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
        {
            return;
        }

        var data = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();
        var teamList = data.GetSelectPassiveSkillTypeTeamList(Friend_or_Foe);
        float scaleSum = 0.0f;
        // Adds the values of every critical-hasting passive held on this side. If the team holds
        // entries worth 5 and 3, each gauge gains 8.
        for (int i = 0; i < teamList.Count; ++i)
        {
            switch (teamList[i])
            {
                case PassiveSkillType.CriticalHastingsStrikeLv1:
                case PassiveSkillType.CriticalHastingsStrikeLv2:
                case PassiveSkillType.CriticalHastingsStrikeLv3:
                case PassiveSkillType.CriticalHastingsStrikeLv4:
                    scaleSum += PassiveSkillValue.Instance.GetSelectPassiveSkillValue(teamList[i]);
                    break;
                default:
                    break;
            }
        }
        // With no matching passive on the team, the gauges are left unchanged.
        if (0.0f == scaleSum)
        {
            return;
        }

        // クリティカルが起これば、スキルゲージが加算される.
        var List = GetTeamList();
        // Every skill gauge of every unit on the team is raised and capped at its own maxValue.
        for (int i = 0; i < List.Count; ++i)
        {
            for (int j = 0; j < List[i].m_SkillGauge.Count; ++j)
            {
                var slider = List[i].m_SkillGauge[j];
                slider.value += scaleSum;
                // ゲージは最大値を越えさせない.
                if (slider.value > slider.maxValue)
                {
                    slider.value = slider.maxValue;
                }
            }
        }
    }

    /// <summary>ユニットが敵ユニットにダメージを与えたり、プレイヤー側の使用者が敵に攻撃して自分が敵にダメージを受けるなどを
    /// 想定している関係でユニット関係の処理を一つのメソッドにまとめている&lt;br /&gt;
    /// ユニットダメージ処理関係.</summary>
    /// <param name="targetUnit">自分から見たターゲットのユニット.</param>
    /// <param name="damage">ダメージ.</param>
    private void Damage(BattleUnit targetUnit, int damage)
    {
        // Bookkeeping and HP loss are separate steps. Result statistics are recorded even when the
        // boss rule below then blocks the HP change.
        BattleStageScene mainSceneInstance = BattleStageScene.BattleStageSceneInstance;

        // =====================================================================
        // 自分の攻撃
        // =====================================================================
        if (this != targetUnit)
        {
            if (Friend_or_Foe.Player == m_Friend_or_Foe)
            {
                // The attacker's SummonNumber indexes the result list, so a player unit that deals
                // damage needs a number set through SummonNumber.
                mainSceneInstance.RefResultData.m_AttackDamageList[SummonNumber] += damage;

                if (SingletonMonoBehaviour<BattleStageScoreUI>.Instance != null)
                {
                    SingletonMonoBehaviour<BattleStageScoreUI>.Instance.ScoreUpdate(damage);
                }
            }
            // 攻撃をしているかつ自分が召喚しているならば総合値を上げる.
            if (Friend_or_Foe.Player == targetUnit.Friend_or_Foe)
            {
                mainSceneInstance.RefResultData.m_DamageList[targetUnit.SummonNumber] += damage;
            }
        }

        // In the defend-castle mission, bosses lose no HP and show no hit visuals.
        if (BattleStageSceneMissionType.MissionDefendCastle == mainSceneInstance.BattleStageSceneMissionType
        && targetUnit.UnitStatus.IsBoss)
        {
            return;
        }

        targetUnit.UnitStatus.HP -= damage;
        // Order matters here. DamageMaterialColorControl is called while m_IsDamage is still
        // false, so the first hit of a frame starts a flash. Setting the flag right after keeps
        // later hits in the same frame from starting more.
        targetUnit.DamageEffect();
        targetUnit.DamageMaterialColorControl(0.2f, 3, 0.3f);
        targetUnit.m_IsDamage = true;
        if (null != SingletonMonoBehaviour<BattleStageDebugDamageLogUI>.Instance)
        {
            SingletonMonoBehaviour<BattleStageDebugDamageLogUI>.Instance.AddDamageLog(name + " ATK " + targetUnit.name + " : " + damage + "dmg");
        }
        targetUnit.HPGaugeUpdate();

        // In tutorial mode a player-side hero's HP never drops below 10, so it cannot die from
        // damage here.
        if (BattleStageScene.BattleStageSceneInstance.IsTutorialMode)
        {
            if (UnitClassType.Hero == targetUnit.UnitStatus.UnitClassType
            && Friend_or_Foe.Player == targetUnit.Friend_or_Foe)
            {
                if( targetUnit.UnitStatus.HP < 10 )
                {
                    targetUnit.UnitStatus.HP = 10;
                }
            }
        }

        // Positive HP ends processing here. Otherwise HP is clamped to 0, and Die runs unless the
        // debug no-death switch is on.
        if (0 < targetUnit.UnitStatus.HP)
        {
            return;
        }
        targetUnit.UnitStatus.HP = 0;

        if (BattleStageDebugUI.IsUnit_Not_To_Die)
        {
            return;
        }
        targetUnit.Die();
    }

    /// <summary>回復処理.</summary>
    /// <param name="targetUnit">回復する対象のユニット.</param>
    /// <param name="healingValue">回復する力.</param>
    public void Healing(BattleUnit targetUnit, int healingValue)
    {
        // Adds directly to the target's HP and refreshes its gauges. The heal number comes from
        // NumberCalculation or from CriticalSkill.
        targetUnit.UnitStatus.HP += healingValue;
        targetUnit.HPGaugeUpdate();
    }

    /// <summary>状態以上:毒の計算.</summary>
    /// <param name="selectStatusParameters">選択ステータス</param>
    /// <param name="time">計算時間.</param>
    /// <param name="damageIntervalTime">ダメージ間隔.</param>
    /// <param name="scale">影響度スケール.</param>
    public void Poison(int selectStatusParameters, float time, float damageIntervalTime, float scale)
    {
        // Each call starts an independent coroutine. Overlap between poisons is resolved inside
        // the coroutines through the shared state list.
        StartCoroutine(PoisonCoroutine(selectStatusParameters, time, damageIntervalTime, scale));
    }
    /// <summary>状態以上:毒の計算コルーチン.</summary>
    /// <param name="time">計算時間.</param>
    /// <param name="damageIntervalTime">ダメージ間隔.</param>
    /// <param name="scale">影響度スケール.</param>
    /// <returns>戻り値.</returns>
    private IEnumerator PoisonCoroutine(int selectStatusParameters, float time, float damageIntervalTime, float scale)
    {
        // Adds its own Poison entry first. If another poison is already present, it waits one
        // frame and then carries on; it does not stop here.
        UnitStatus.AbnormalStateTypeList.Add(AbnormalStateType.Poison);
        // =====================================================================
        // 被った場合、ダメージは被るが1つ上から上書きする.
        // =====================================================================
        int poisonCount = 0;
        for (int i = 0; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
        {
            if (AbnormalStateType.Poison == UnitStatus.AbnormalStateTypeList[i])
            {
                ++poisonCount;
            }
            if (1 < poisonCount)
            {
                yield return null;
                break;
            }
        }

        // The durations become frame counts. With targetFrameRate 60, time 3 and interval 1 give
        // 180 frames and a tick every 60 frames, which is three ticks.
        time *= Application.targetFrameRate;
        damageIntervalTime *= Application.targetFrameRate;
        // The tick damage is computed once from the fixed stat and scale passed in. It is not
        // clamped, and later stat changes do not affect it.
        int damage = Formula(this, CalculationType.NumberScale, selectStatusParameters, scale, 0.0f, 1.0f, false);

        // =====================================================================
        // 毒演出エフェクト
        // =====================================================================
        var statusPoisonEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_poison", false)) as GameObject;
        statusPoisonEffect.transform.SetParent(UnitInformation.BodyTransform);
        statusPoisonEffect.transform.localScale = Vector3.one;
        statusPoisonEffect.transform.localPosition = GetBonePosition("ctrl_center");
        GameUtility.SetSortingLayer(statusPoisonEffect, SortingLayerType.Game, m_SortingOrder + 1);
        AudioPlayer.PlaySe2D("SFX_debuff_poison_hit", "Se2D");

        // =====================================================================
        // 毒
        // =====================================================================
        float timeCounter = 0.0f;
        float damageCounter = 0.0f;
        while (timeCounter < time)
        {
            if (UnitActionType.Die == UnitActionType)
            {
                Destroy(statusPoisonEffect);
                yield break;
            }
            // Paused frames and any scene status other than Play yield without counting, so they
            // do not use up the poison's duration.
            if (!BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play)
            || BattleStageScene.BattleStageSceneInstance.IsPause
            )
            {
                yield return null;
                continue;
            }
            // When two Poison entries exist, whichever running poison coroutine checks first
            // removes one entry, destroys its effect and ends. That leaves a single poison
            // running.
            poisonCount = 0;
            for (int i = 0; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
            {
                if (AbnormalStateType.Poison == UnitStatus.AbnormalStateTypeList[i])
                {
                    ++poisonCount;
                }
                if (1 < poisonCount)
                {
                    // エフェクトを終了させる.
                    Destroy(statusPoisonEffect);
                    UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Poison);
                    yield break;
                }
            }
            ++timeCounter;
            ++damageCounter;
            // damageCounter reaches the interval on the frame that ticks. With an interval of 60,
            // ticks land on counted frames 60, 120 and 180.
            if (damageCounter < damageIntervalTime)
            {
                yield return null;
                continue;
            }
            var bodyEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_poison", false)) as GameObject;
            bodyEffect.transform.SetParent(UnitInformation.BodyTransform);
            bodyEffect.transform.localScale = Vector3.one;
            bodyEffect.transform.localPosition = GetBonePosition("ctrl_center");
            GameUtility.SetSortingLayer(bodyEffect, SortingLayerType.Game, m_SortingOrder + 1);

            // Damage with this unit as both attacker and target skips the result statistics and
            // can kill the unit through Die.
            CreateHitEffect(this, HitJudgmentType.Damage, damage);
            Damage(this, damage);
            damageCounter = 0.0f;
            yield return null;
        }
        // Reached only after the full duration. This removes one Poison entry.
        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Poison);
    }

    /// <summary>状態以上:脱力の計算.</summary>
    private void Weak(float time, float scaleAnimationTime)
    {
        // Starts the weak coroutine. The scaleAnimationTime argument is converted to frames there
        // but not read afterwards.
        StartCoroutine(WeakCoroutine(time, scaleAnimationTime));
    }
    /// <summary>状態以上:脱力の計算コルーチン.</summary>
    /// <param name="time">時間.</param>
    /// <returns>戻り値.</returns>
    private IEnumerator WeakCoroutine(float time, float scaleAnimationTime)
    {
        // Adds its own Weak entry. A duplicate found at start costs one frame and does not stop
        // this coroutine.
        UnitStatus.AbnormalStateTypeList.Add(AbnormalStateType.Weak);
        int i = 0;
        int weakCount = 0;
        // =====================================================================
        // 被った場合被らないようにして上書きする.
        // =====================================================================
        for (; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
        {
            if (AbnormalStateType.Weak == UnitStatus.AbnormalStateTypeList[i])
            {
                ++weakCount;
            }
            if (1 < weakCount)
            {
                yield return null;
                break;
            }
        }

        // =====================================================================
        // 脱力をうけた演出
        // =====================================================================
        var statusWeakEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_weak", false)) as GameObject;
        statusWeakEffect.transform.SetParent(UnitInformation.BodyTransform);
        statusWeakEffect.transform.localScale = Vector3.one;
        statusWeakEffect.transform.localPosition = GetBonePosition("ctrl_center");
        GameUtility.SetSortingLayer(statusWeakEffect, SortingLayerType.Game, m_SortingOrder + 1);
        AudioPlayer.PlaySe2D("SFX_debuff_weak_hit", "Se2D");
        // The unit shrinks to half size, keeping the negative x sign for enemies so they still
        // face left.
        if (Friend_or_Foe.Player == m_Friend_or_Foe)
        {
            transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        }
        else if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
        {
            transform.localScale = new Vector3(-0.5f, 0.5f, 0.5f);
        }

        time *= Application.targetFrameRate;
        scaleAnimationTime *= Application.targetFrameRate;
        float timeCounter = 0.0f;
        while (timeCounter < time)
        {
            // Dying ends the weak state without removing the entry or restoring the scale.
            if (UnitActionType.Die == UnitActionType)
            {
                yield break;
            }
            if (!BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play)
            || BattleStageScene.BattleStageSceneInstance.IsPause
            )
            {
                yield return null;
                continue;
            }
            // When two Weak entries exist, whichever running weak coroutine checks first removes
            // one entry and ends. Its effect object is not destroyed, and the scale is not
            // restored.
            weakCount = 0;
            for (i = 0; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
            {
                if (AbnormalStateType.Weak == UnitStatus.AbnormalStateTypeList[i])
                {
                    ++weakCount;
                }
                if (1 < weakCount)
                {
                    UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Weak);
                    yield break;
                }
            }
            ++timeCounter;
            yield return null;
        }
        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Weak);

        // =====================================================================
        // 元に戻るエフェクト
        // =====================================================================
        var statusWeakHealEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_weak", false)) as GameObject;
        statusWeakHealEffect.transform.SetParent(UnitInformation.BodyTransform);
        statusWeakHealEffect.transform.localScale = Vector3.one;
        statusWeakHealEffect.transform.localPosition = GetBonePosition("ctrl_center");
        GameUtility.SetSortingLayer(statusWeakHealEffect, SortingLayerType.Game, m_SortingOrder + 1);
        // Full size is restored only when the full duration has run out, matching the mirror set
        // in Start.
        if (Friend_or_Foe.Player == m_Friend_or_Foe)
        {
            transform.localScale = new Vector3(1, 1, 1);
        }
        else if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
        {
            transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    /// <summary>状態以上:凍結の計算.</summary>
    private void Freeze(float time)
    {
        StartCoroutine(FreezeCoroutine(time));
    }
    /// <summary>状態以上:凍結の計算コルーチン.</summary>
    /// <param name="time">時間.</param>
    /// <returns>戻り値.</returns>
    private IEnumerator FreezeCoroutine(float time)
    {
        // =====================================================================
        // 凍結をうけた演出
        // =====================================================================
        var statusFreezeEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_freeze", false)) as GameObject;
        statusFreezeEffect.transform.SetParent(UnitInformation.BodyTransform);
        statusFreezeEffect.transform.localScale = Vector3.one;
        statusFreezeEffect.transform.localPosition = GetBonePosition("ctrl_center");
        GameUtility.SetSortingLayer(statusFreezeEffect, SortingLayerType.Game, m_SortingOrder + 2);
        AudioPlayer.PlaySe2D("SFX_debuff_freeze_hit", "Se2D");

        UnitStatus.AbnormalStateTypeList.Add(AbnormalStateType.Freeze);
        int i = 0;
        int freezeCount = 0;
        // =====================================================================
        // 被った場合被らないようにして上書きする.
        // =====================================================================
        for (; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
        {
            if (AbnormalStateType.Freeze == UnitStatus.AbnormalStateTypeList[i])
            {
                ++freezeCount;
            }
            if (1 < freezeCount)
            {
                yield return null;
                break;
            }
        }
        GameObject statusFreezeEndEffect = null;
        time *= Application.targetFrameRate;
        float timeCounter = 0.0f;
        // Unlike poison and weak, the timer is held only by pause and not by other scene statuses.
        while (timeCounter < time)
        {
            // =====================================================================
            // 元に戻るエフェクト
            // =====================================================================
            if (UnitActionType.Die == UnitActionType)
            {
                UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Freeze);
                Destroy(statusFreezeEffect);
                statusFreezeEndEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_freeze_end", false)) as GameObject;
                statusFreezeEndEffect.transform.SetParent(UnitInformation.BodyTransform);
                statusFreezeEndEffect.transform.localScale = Vector3.one;
                statusFreezeEndEffect.transform.localPosition = GetBonePosition("ctrl_center");
                GameUtility.SetSortingLayer(statusFreezeEndEffect, SortingLayerType.Game, m_SortingOrder + 2);
                yield break;
            }
            if (BattleStageScene.BattleStageSceneInstance.IsPause)
            {
                yield return null;
                continue;
            }
            // When two Freeze entries exist, whichever running freeze coroutine checks first
            // removes one entry, destroys its effect and ends without an end effect or a wait
            // request.
            freezeCount = 0;
            for (i = 0; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
            {
                if (AbnormalStateType.Freeze == UnitStatus.AbnormalStateTypeList[i])
                {
                    ++freezeCount;
                }
                if (1 < freezeCount)
                {
                    DebugLog(name + "フリーズ処理が被ったので先にかかったフリーズ処理を中断します。");
                    UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Freeze);
                    Destroy(statusFreezeEffect);
                    yield break;
                }
            }
            ++timeCounter;
            yield return null;
        }
        Destroy(statusFreezeEffect);
        statusFreezeEndEffect = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_status_freeze_end", false)) as GameObject;
        statusFreezeEndEffect.transform.SetParent(UnitInformation.BodyTransform);
        statusFreezeEndEffect.transform.localScale = Vector3.one;
        statusFreezeEndEffect.transform.localPosition = GetBonePosition("ctrl_center");
        GameUtility.SetSortingLayer(statusFreezeEndEffect, SortingLayerType.Game, m_SortingOrder + 2);
        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.Freeze);
        // This wait request is dropped by SetActionWithWait if another Freeze or KnockBack entry
        // is still present.
        SetActionWithWait(UnitActionType.Wait);
    }

    /// <summary>状態異常:ノックバックの計算.</summary>
    private void KnockBack(float knockbackMoveTime)
    {
        // No knockback is started without a skeleton, so no KnockBack entry is added.
        if (null == SkeletonAnimation)
        {
            return;
        }
        StartCoroutine(KnockBackCoroutine(knockbackMoveTime));
    }
    /// <summary>状態異常:ノックバックの計算コルーチン.</summary>
    /// <param name="knockbackMoveTime">ノックバック移動にかかる時間.</param>
    /// <returns>戻り値.</returns>
    private IEnumerator KnockBackCoroutine(float knockbackMoveTime)
    {
        // Adds a KnockBack entry. The duplicate scans in this coroutine count Freeze entries, so
        // it stops early only when two Freeze entries are present.
        UnitStatus.AbnormalStateTypeList.Add(AbnormalStateType.KnockBack);
        int i = 0;
        int knockbackCount = 0;
        // =====================================================================
        // 被った場合被らないようにして上書きする.
        // =====================================================================
        for (; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
        {
            if (AbnormalStateType.Freeze == UnitStatus.AbnormalStateTypeList[i])
            {
                ++knockbackCount;
            }
            if (1 < knockbackCount)
            {
                yield return null;
                break;
            }
        }

        knockbackMoveTime *= Application.targetFrameRate;
        Vector3 targetPosition = Vector3.zero;
        // The target lies 400 units behind the unit, left for players and right for enemies. A
        // unit on neither side gets a target of the origin.
        if (Friend_or_Foe.Player == m_Friend_or_Foe)
        {
            targetPosition = transform.localPosition + new Vector3(-400.0f, 0.0f, 0.0f);
        }
        else if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
        {
            targetPosition = transform.localPosition + new Vector3(400.0f, 0.0f, 0.0f);
        }
        // =====================================================================
        // 効果音
        // =====================================================================
        AudioPlayer.PlaySe2D("SFX_debuff_knockback_hit", "Se2D");
        // A frozen unit is pushed back without playing the damage animation.
        if (!UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze))
        {
            AnimationPlay(UnitAnimationType.Damage, false);
        }
        Vector3 speed = Vector3.zero;
        float timeCounter = 0.0f;
        while (timeCounter < knockbackMoveTime)
        {
            if (BattleStageScene.BattleStageSceneInstance.IsPause)
            {
                yield return null;
                continue;
            }
            knockbackCount = 0;
            for (i = 0; i < UnitStatus.AbnormalStateTypeList.Count; ++i)
            {
                if (AbnormalStateType.Freeze == UnitStatus.AbnormalStateTypeList[i])
                {
                    ++knockbackCount;
                }
                if (1 < knockbackCount)
                {
                    UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.KnockBack);
                    yield break;
                }
            }
            // Moves toward the target with a smoothing time of 0.3 and the velocity carried in
            // speed. The loop lasts knockbackMoveTime × targetFrameRate frames, which is 60 frames
            // at 60 fps for the 1.0 that AbnormalState passes.
            transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPosition, ref speed, 0.3f);
            // ユニットの移動制限位置を越えないようにする.
            if (null != SingletonMonoBehaviour<BattleStageBackground>.Instance)
            {
                // Crossing the stage's left limit (players) or right limit (enemies) snaps the
                // unit to that limit and ends the knockback early.
                if (Friend_or_Foe.Player == m_Friend_or_Foe)
                {
                    if (SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x > transform.localPosition.x)
                    {
                        transform.localPosition = new Vector3(SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x, transform.localPosition.y, transform.localPosition.z);
                        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.KnockBack);
                        DebugLog("左移動制限によりノックバック終了");
                        yield break;
                    }
                }
                else if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
                {
                    if (SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitRightMoveLimit.localPosition.x < transform.localPosition.x)
                    {
                        transform.localPosition = new Vector3(SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitRightMoveLimit.localPosition.x, transform.localPosition.y, transform.localPosition.z);
                        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.KnockBack);
                        DebugLog("右移動制限によりノックバック終了");
                        yield break;
                    }
                }
            }

            ++timeCounter;
            yield return null;
        }
        // Removes the KnockBack entry so Impact accepts hits on this unit again. It then requests
        // Wait to resume normal decisions.
        UnitStatus.AbnormalStateTypeList.Remove(AbnormalStateType.KnockBack);
        SetActionWithWait(UnitActionType.Wait);
    }

    /// <summary>クリティカルかどうかの判定計算.</summary>
    /// <param name="hitJudgmentType">ヒット判定.</param>
    /// <param name="calculationType">影響値を使用しないものは用意していません.</param>
    private bool CriticalJudgment(HitJudgmentType hitJudgmentType, CalculationType calculationType)
    {
        // Fixed damage and healing never crit. Otherwise a roll of 1 to 99 crits when it is at or
        // below CP × the critical scale sum. With CP 10 and a sum of 1, rolls 1 to 10 crit, which
        // is 10 of 99.
        if (CalculationType.FixingDamage == calculationType
        || HitJudgmentType.Recovery == hitJudgmentType)
        {
            return false;
        }
        float judgmentValue = UnityEngine.Random.Range(1, 100);
        if (judgmentValue <= UnitStatus.CP * PassiveSkillUtilitys.GetCriticalScaleSum(this))
        {
            return true;
        }
        return false;
    }

    /// <summary>ユニットが攻撃などのアクションが成功すると生成するヒットエフェクトのパターン差分があるならば
    /// コルーチンにして実行する</summary>
    private void CreateHitEffect(BattleUnit targetUnit, HitJudgmentType hitJudgmentType, int number)
    {
        // Only Damage and Recovery produce a number. Miss and Shield create nothing visible here.
        switch (hitJudgmentType)
        {
            case HitJudgmentType.Damage:
                CreateNumberEffect(targetUnit, number, hitJudgmentType);
                break;
            case HitJudgmentType.Recovery:
                CreateNumberEffect(targetUnit, number, hitJudgmentType);
                break;
            // 攻撃を外した場合
            case HitJudgmentType.Miss:
                break;
            // 脱力の盾
            case HitJudgmentType.Shield:
                break;
            default:
                break;
        }
    }

    /// <summary>数字エフェクト生成メソッド.</summary>
    /// <param name="targetUnit">数字のエフェクトを出す対象のユニット.</param>
    /// <param name="number">表示させる数.</param>
    /// <param name="hitJudgmentType">ヒット判定.</param>
    private static void CreateNumberEffect(BattleUnit targetUnit, int number, HitJudgmentType hitJudgmentType)
    {
        GameObject numberEffectPrefab = null;
        switch (hitJudgmentType)
        {
            // タメージ
            case HitJudgmentType.Damage:
                // The prefab depends on the judgment: damage uses one number effect and recovery
                // another. Any other type logs an error and returns without creating anything.
                numberEffectPrefab = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_damage")) as GameObject;
                break;
            // 回復
            case HitJudgmentType.Recovery:
                numberEffectPrefab = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_heal_amount")) as GameObject;
                break;
            default:
                targetUnit.DebugLogError("BattleUnit.cs : CreateNumberEffectメソッドにダメージ・回復以外のHitJudgmentTypeが渡されました。処理を中断します。");
                return;
        }

        // エフェクトプレハブ読み込みに失敗した場合.
        if (null == numberEffectPrefab)
        {
            targetUnit.DebugLogError(targetUnit.name + " HitJudgmentType : " + hitJudgmentType.ToString() + " : " + "対象の数字エフェクトプレハブの読み込みに失敗しました。処理を中断します。");
            return;
        }
        // 共通.
        numberEffectPrefab.transform.SetParent(BattleStageScene.BattleStageSceneInstance.NumberEffectCanvas.transform);
        numberEffectPrefab.transform.localScale = Vector3.one;
        numberEffectPrefab.transform.localPosition = targetUnit.transform.localPosition;
        // The number is shifted left 20 units for each digit short of four. 58 has two digits and
        // moves 40 left, while 9999 stays put. Five or more digits cause no shift.
        Vector3 calculationValue = new Vector3(20.0f, 0.0f, 0.0f);
        // 桁数に合わせて移動させる.
        for (int i = 0, max = 4 - number.ToString().Length; i < max; ++i)
        {
            numberEffectPrefab.transform.localPosition -= calculationValue;
        }
        SpriteNumberControl spriteNumberControl = numberEffectPrefab.GetComponent<SpriteNumberControl>();
        if (null == spriteNumberControl)
        {
            targetUnit.DebugLogError(numberEffectPrefab.name + "SpriteNumberControlがAddComponentされていません。");
        }
        spriteNumberControl.SpriteNumberSetting(number);
    }

    /// <summary>影響判定処理を行うかどうかの処理.</summary>
    private bool ImpactPermissionCheck(BattleUnit targetUnit)
    {
        // =====================================================================
        // シーンの状態の影響でダメージが起こらないようにするチェック
        // =====================================================================
        if (BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Clear))
        {
            // No impact applies after the stage is cleared or lost, and magic circles never take
            // impacts.
            return false;
        }
        if (BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.GameOver))
        {
            return false;
        }
        // =====================================================================
        // 影響判定が起こらないようにするチェック
        // =====================================================================
        if (UnitClassType.MagicCircle == targetUnit.UnitStatus.UnitClassType)
        {
            return false;
        }
        return true;
    }

    /// <summary>状態異常の影響が出るか出ないかのチェック.</summary>
    private bool AbnormalStatePermissionCheck(BattleUnit targetUnit)
    {
        // In the ready-battle mission, summoners on both sides are immune to abnormal states. In
        // the defeat-portal mission, only the enemy summoner is.
        BattleStageSceneMissionType missionType = BattleStageScene.BattleStageSceneInstance.BattleStageSceneMissionType;
        switch (missionType)
        {
            case BattleStageSceneMissionType.MissionReadyBattle:
                if (UnitType.SummonerUnit == targetUnit.UnitStatus.UnitType)
                {
                    return false;
                }
                break;
            case BattleStageSceneMissionType.MissionDefeatPortal:
                if (Friend_or_Foe.Enemy == targetUnit.m_Friend_or_Foe
                    && UnitType.SummonerUnit == targetUnit.UnitStatus.UnitType)
                {
                    return false;
                }
                break;
            default:
                break;
        }
        return true;
    }
    /// <summary>相手ユニットに影響を及ぼす.</summary>
    /// <param name="targetUnit">影響を及ぼすユニット.</param>
    /// <param name="impactType">影響タイプ</param>
    /// <param name="abnormalStateType">状態異常タイプ.</param>
    /// <param name="calculationType">影響値を使用しないものはNoDamageを使用.</param>
    /// <param name="fixedValue">固定差分計算時に反映させたい値.</param>
    /// <param name="influenceScale">影響度スケール.</param>
    /// <param name="stateAbnormalTime">状態異常:異常時間.</param>
    /// <param name="stateAnomalousEffectsIntervalTime">状態異常:異常効果間隔時間.</param>
    /// <param name="stateAbnormalNumberScale">状態異常:数字の影響具合スケール.</param>
    /// <param name="stateAbnormalCalculationType">状態異常:計算式.</param>
    /// <param name="activeSkillHitAbnormalProbability">アクティブスキルで発動した場合の影響判定.</param>
    public HitJudgmentType Impact(
        BattleUnit targetUnit,
        ImpactType impactType,
        AbnormalStateType abnormalStateType,
        CalculationType calculationType,
        int fixedValue,
        float influenceScale,
        float stateAbnormalTime,
        float stateAnomalousEffectsIntervalTime,
        float stateAbnormalNumberScale,
        CalculationType stateAbnormalCalculationType,
        float activeSkillHitAbnormalProbability
    )
    {
        // =====================================================================
        // 計算判定を飛ばしていい場合はこの時点で返す.
        // =====================================================================
        if (!ImpactPermissionCheck(targetUnit))
        {
            // The filters run in order: scene and target class, invincibility, target using a
            // skill or dying, then an active knockback. Each returns Neglect before any roll.
            return HitJudgmentType.Neglect;
        }
        // =====================================================================
        // ひっとが行われない条件では影響判定1つも行わない.
        // =====================================================================
        if (targetUnit.IsInvincible)
        {
            return HitJudgmentType.Neglect;
        }
        if (targetUnit.IsUnitActionSkill_or_Die())
        {
            return HitJudgmentType.Neglect;
        }
        if (targetUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack))
        {
            return HitJudgmentType.Neglect;
        }
        HitJudgmentType hitJudgment = HitJudgment(targetUnit, impactType);
        switch (hitJudgment)
        {
            //   盾などで防がれるとき・
            case HitJudgmentType.Miss:
            // A miss or block shows nothing and returns at once, so no abnormal state is tried.
            case HitJudgmentType.Shield:
                CreateHitEffect(targetUnit, hitJudgment, 0);
                return hitJudgment;
            // ダメージ判定　及び　回復判定
            case HitJudgmentType.Damage:
                int value;
                // ダメージ計算
                if (CalculationType.NoDamage != calculationType)
                {
                    value = NumberCalculation(targetUnit, hitJudgment, calculationType, fixedValue, influenceScale);
                    CreateHitEffect(targetUnit, hitJudgment, value);
                    Damage(targetUnit, value);
                }
                // 死んでたら止める.
                if (UnitActionType.Die == targetUnit.UnitActionType)
                {
                    return hitJudgment;
                }

                // =====================================================================
                // 状態異常が起こる前に再度チェック
                // =====================================================================
                if (!AbnormalStatePermissionCheck(targetUnit))
                {
                    return hitJudgment;
                }

                // =====================================================================
                // 対人戦でアクティブスキルで阻害系の確率が0の場合は影響判定全てを中断する
                // （他の阻害系の確率を払ったが、アクティブスキルで阻害系の確率が0にしない場合がないので）
                // =====================================================================
                if (BattleStageScene.BattleStageSceneInstance.IsPvPMode)
                {
                    if (0.0f == activeSkillHitAbnormalProbability)
                    {
                        return hitJudgment;
                    }
                }

                AbnormalState(targetUnit, calculationType, abnormalStateType, stateAbnormalTime, stateAnomalousEffectsIntervalTime, stateAbnormalNumberScale, stateAbnormalCalculationType, activeSkillHitAbnormalProbability);
                break;
            // HP回復
            case HitJudgmentType.Recovery:
                // Recovery runs through the same calculation and clamp, so the heal is at least 1
                // and at most 9999.
                value = NumberCalculation(targetUnit, hitJudgment, calculationType, fixedValue, influenceScale);
                CreateHitEffect(targetUnit, hitJudgment, value);
                Healing(targetUnit, value);
                break;
            // Neglect, None and anything else return the judgment unchanged with no effect.
            default:
                break;
        }

        return hitJudgment;
    }
    /// <summary>状態異常処理.</summary>
    /// <param name="calculationType">影響値を使用しないものはNoDamageを使用.</param>
    /// <param name="abnormalStateType">異常状態タイプ.</param>
    /// <param name="stateAbnormalTime">状態異常:異常時間.</param>
    /// <param name="stateAnomalousEffectsIntervalTime">状態異常:異常効果間隔時間.</param>
    /// <param name="stateAbnormalNumberScale">状態異常:数字の影響具合スケール.</param>
    /// <param name="stateAbnormalCalculationType">状態異常:計算式.</param>
    /// <param name="activeSkillHitAbnormalProbability">アクティブスキルで発動した場合の影響判定.</param>
    private void AbnormalState(BattleUnit targetUnit, CalculationType calculationType, AbnormalStateType abnormalStateType, float stateAbnormalTime, float stateAnomalousEffectsIntervalTime, float stateAbnormalNumberScale, CalculationType stateCalculationType, float activeSkillHitAbnormalProbability)
    {
        // =====================================================================
        // 通常攻撃でダメージを与えた時のみパッシブスキルが有効になる.
        // =====================================================================
        if (CalculationType.NormalDamage == calculationType)
        {
            // Normal attacks ignore the passed abnormal type and parameters and use this unit's
            // passive skill instead. A passive without an abnormal state ends here.
            abnormalStateType = PassiveSkillUtilitys.GetAbnormalStateType(UnitStatus.PassiveSkillType);
            float passiveHitProbability = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.PassiveSkillValue.GetSelectPassiveAbnormalHitProbability(UnitStatus.PassiveSkillType);
            if (AbnormalStateType.Normal == abnormalStateType)
            {
                return;
            }
            // The state applies when the probability is at least a roll of 1 to 99. A probability
            // of 30 passes on 30 of 99 rolls, 0 never passes, and 100 always does.
            if (passiveHitProbability < UnityEngine.Random.Range(1, 100))
            {
                return;
            }
            // =====================================================================
            // パッシブだった場合、必要になる値を上書きする
            // =====================================================================
            stateAbnormalTime = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.PassiveSkillValue.GetSelectPassiveAbnormalDuration(UnitStatus.PassiveSkillType);
            stateAnomalousEffectsIntervalTime = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.PassiveSkillValue.GetSelectPassiveAbnormalEffectInterval(UnitStatus.PassiveSkillType);
            stateAbnormalNumberScale = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.PassiveSkillValue.GetSelectPassiveSkillValue(UnitStatus.PassiveSkillType);
            stateCalculationType = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.PassiveSkillValue.GetSelectPassiveAbnormalCalculationType(UnitStatus.PassiveSkillType);
        }
        else
        {
            if (AbnormalStateType.Normal == abnormalStateType)
            {
                return;
            }
            // Skill attacks keep the passed type and parameters and roll against the passed
            // probability the same way.
            if (activeSkillHitAbnormalProbability < UnityEngine.Random.Range(1, 100))
            {
                return;
            }
        }
        // 相手が特定のパッシブスキルを持っていたら表示しない.
        var data = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();
        // Passives held by anyone on the target's side can block a state for the whole team, in
        // addition to the target's own blocking passive.
        var passiveSkillTypeList = data.GetSelectPassiveSkillTypeTeamList(targetUnit.Friend_or_Foe);
        switch (abnormalStateType)
        {
            // =====================================================================
            // 毒
            // =====================================================================
            case AbnormalStateType.Poison:
                if (PassiveSkillType.PoisonBreak == targetUnit.UnitStatus.PassiveSkillType)
                {
                    break;
                }
                if (passiveSkillTypeList.Contains(PassiveSkillType.PoisonBreakTeam))
                {
                    break;
                }
                // The poison base comes from this attacking unit's status, AP or MaxHP. The scale
                // is applied later by PoisonCoroutine.
                switch (stateCalculationType)
                {
                    // =====================================================================
                    // 攻撃力固定関係
                    // =====================================================================
                    case CalculationType.AttackScale:
                        targetUnit.Poison(UnitStatus.AP, stateAbnormalTime, stateAnomalousEffectsIntervalTime, stateAbnormalNumberScale);
                        break;
                    // =====================================================================
                    // 最大HP関係
                    // =====================================================================
                    case CalculationType.MAX_HP_Scale:
                        targetUnit.Poison(UnitStatus.MaxHP, stateAbnormalTime, stateAnomalousEffectsIntervalTime, stateAbnormalNumberScale);
                        break;
                    default:
                        DebugLogError(name + "ポイズン処理で攻撃力・最大HP以外での計算式または計算式タイプが指定されています。 : " + calculationType.ToString());
                        break;
                }
                break;
            // =====================================================================
            // 脱力
            // =====================================================================
            case AbnormalStateType.Weak:
                if (PassiveSkillType.WeakBreak == targetUnit.UnitStatus.PassiveSkillType)
                {
                    break;
                }
                if (passiveSkillTypeList.Contains(PassiveSkillType.WeakBreakTeam))
                {
                    break;
                }
                targetUnit.Weak(stateAbnormalTime, 1.0f);
                break;
            // =====================================================================
            // 凍結
            // =====================================================================
            case AbnormalStateType.Freeze:
                if (PassiveSkillType.FreezeBreak == targetUnit.UnitStatus.PassiveSkillType)
                {
                    break;
                }
                if (passiveSkillTypeList.Contains(PassiveSkillType.FreezeBreakTeam))
                {
                    break;
                }
                targetUnit.Freeze(stateAbnormalTime);
                break;
            // =====================================================================
            // ノックバック
            // =====================================================================
            case AbnormalStateType.KnockBack:
                if (PassiveSkillType.KnockbackBreak == targetUnit.UnitStatus.PassiveSkillType)
                {
                    break;
                }
                if (passiveSkillTypeList.Contains(PassiveSkillType.KnockbackBreakTeam))
                {
                    break;
                }
                // Knockback always uses a movement time of 1.0 and ignores the passed duration.
                targetUnit.KnockBack(1.0f);
                break;
            default:
                break;
        }
    }
    /// <summary>ユニットが召喚したユニットリストを返す.</summary>
    public List<BattleUnit> GetTeamList()
    {
        // Returns the live static list for the side. A unit on neither side gets null and an error
        // log.
        if (Friend_or_Foe.Player == m_Friend_or_Foe)
            return PlayerBattleUnitList;
        if (Friend_or_Foe.Enemy == m_Friend_or_Foe)
            return EnemyBattleUnitList;
        DebugLogError(name + " : " + "プレイヤー側・敵側以外のm_Friend_or_Foeが設定されています。nullを返します。");
        return null;
    }
    /// <summary>HPゲージポジションの更新処理.</summary>
    private void TopHPGaugePositionUpdate()
    {
        // Skipped for units without a top gauge. While paused, the gauge stays where it was.
        if (null == TopHPGauge)
        {
            return;
        }
        // ポーズ状態ならば位置調整を行わない.
        if (!BattleStageScene.BattleStageSceneInstance.IsPause)
        {
            TopHPGauge.gameObject.transform.localPosition = HP_GaugePosition;
        }
    }

    /// <summary>死亡処理.</summary>
    /// <returns>戻り値.</returns>
    public void Die()
    {
        // 死んでるモードの時は処理を実行しないようにする.
        if (UnitActionType.Die == UnitActionType)
        {
            // The guard makes repeated calls harmless. Setting Die first also stops AI decisions,
            // wait loops and incoming impacts for this unit.
            return;
        }
        SetUnitActionType(UnitActionType.Die);
        Destroy(m_DefenseObject);
        StartCoroutine(DieAction());
        // =====================================================================
        // 死亡処理が呼ばれたら、消去予約入るか非表示になる物をすべてそうする
        // =====================================================================
        for (int i = 0; i < m_HPGaugeList.Count; ++i)
        {
            // The index-aligned destroy-type list decides each gauge's fate. Destroy removes the
            // gauge object and Hide only deactivates it; other types are left alone.
            switch (m_HPGaugeDestroyTypeList[i])
            {
                case HPGaugeDestroyType.Destroy:
                    if (null != m_HPGaugeList[i])
                    {
                        Destroy(m_HPGaugeList[i].gameObject);
                    }
                    break;
                case HPGaugeDestroyType.Hide:
                    if (null != m_HPGaugeList[i])
                    {
                        m_HPGaugeList[i].gameObject.SetActive(false);
                    }
                    break;
                default:
                    break;
            }
        }

        // Each death is counted once per side, because the guard above blocks repeat calls. Bosses
        // also add to the boss death count.
        BattleStageScene.BattleStageSceneInstance.IncrementTotalDiedCount(Friend_or_Foe);
        if (UnitStatus.IsBoss)
        {
            BattleStageScene.BattleStageSceneInstance.IncrementTotalBossDiedCount(Friend_or_Foe);
        }
    }
    /// <summary>死亡時の演出アクション処理部分.</summary>
    protected virtual IEnumerator DieAction()
    {
        if (UnitStatus.IsBoss)
        {
            BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
            AudioPlayer.PlaySe2D(battleStageScene.BattleStageInfoContainer.BossScreamName, "Se2D");
        }
        if (DefenseType.Air == UnitStatus.DefenseType)
        {
            AudioPlayer.PlaySe2D("SFX_die_air", "Se2D");
        }
        else
        {
            AudioPlayer.PlaySe2D("SFX_die_ground", "Se2D");
        }
        // The shadow bone position is copied every frame while the death animation plays, so the
        // shadow follows the body.
        AnimationPlay(UnitAnimationType.Die, false);
        // スパインが終わるまで待つ
        while (IsPlayingSpineAnimation())
        {
            // 影の位置をスパインを追従させる.
            // スパインに倒す動きを加えると変になるため.
            if (null != UnitInformation.ShadowTransform)
            {
                UnitInformation.ShadowTransform.localPosition = GetBonePosition("ctrl_shadow");
            }
            yield return null;
        }

        // Alpha drops by subValue times the combined time scale each frame while the loop counter
        // rises by that same factor. At 60 fps with both scales at 1, the fade takes 60 frames;
        // doubling the scale halves that.
        float subValue = 1.0f / Application.targetFrameRate;
        float alpha = 1.0f;
        for (var i = 0.0f; i < Application.targetFrameRate; i += GameSystem.Instance.TimeScale * Time.timeScale)
        {
            alpha -= subValue * GameSystem.Instance.TimeScale * Time.timeScale;
            SetAlpha(alpha);
            yield return null;
        }
        // Forces alpha to exactly 0 in case the loop stopped slightly above it, then hides the
        // body.
        SetAlpha(0.0f);
        UnitInformation.BodyTransform.gameObject.SetActive(false);

        // =====================================================================
        // 死亡時にオブジェクトが生成したエフェクトが残っているならば削除完了まで待つ.
        // =====================================================================
        while (0 < m_CreateEffectList.Count)
        {
            yield return null;
        }

        Destroy();
    }
    /// <summary>バトルユニットリストに自分を登録.</summary>
    private void AddUnitList()
    {
        // Every unit joins the all-units list. The side list is chosen by the side at Start time,
        // so a side assigned later never places the unit in a side list.
        m_BattleUnitList.Add(this);

        switch (m_Friend_or_Foe)
        {
            case Friend_or_Foe.Player:// プレイヤー
                m_PlayerBattleUnitList.Add(this);
                break;
            case Friend_or_Foe.Enemy:// エネミー
                m_EnemyBattleUnitList.Add(this);
                break;
            default:
                DebugLogWarning(gameObject.name + "プレイヤー側でも敵側でもないユニットが生成されました。");
                break;
        }
    }
    /// <summary>バトルユニットリストから自分を削除.</summary>
    private void RemoveUnitList()
    {
        // The mirror of AddUnitList. It also detaches the unit from its summoner's list when a
        // summoner was set.
        m_BattleUnitList.Remove(this);
        if (null != m_SummonerUnit)
        {
            m_SummonerUnit.SummonedBattleUnitList.Remove(this);
        }
        switch (m_Friend_or_Foe)
        {
            case Friend_or_Foe.Player:// プレイヤー
                m_PlayerBattleUnitList.Remove(this);
                break;
            case Friend_or_Foe.Enemy:// エネミー
                m_EnemyBattleUnitList.Remove(this);
                break;
            default:
                DebugLogWarning(gameObject.name + "プレイヤー側でも敵側でもないユニットが削除されました。");
                break;
        }
    }

    /// <summary>無敵状態にする(コルーチン呼び出し).</summary>
    /// <returns>戻り値</returns>
    public void Invincible(float time, int divisionNumber, float flashingValue)
    {
        // Each call starts a coroutine. One that starts while another invincibility is active logs
        // an error and ends without effect.
        StartCoroutine(InvincibleCoroutine(time, divisionNumber, flashingValue));
    }
    private IEnumerator InvincibleCoroutine(float time, int divisionNumber, float flashingValue)
    {
        // 無敵を行っている場合は無敵状態にしない.
        if (m_IsInvincible)
        {
            DebugLogError(name + " : " + "無敵状態中に無敵状態にするメソッドが呼ばれました。キャンセルします。");
            yield break;
        }
        m_IsInvincible = true;

        // The duration becomes frames, split into half-flash intervals. With time 1, 60 fps and
        // divisionNumber 3, that is 60 frames with 10 per half. The weight rises by flashingValue
        // each frame for 10 frames, holds for one frame while flipping direction, then falls.
        float intervalTime = time * Application.targetFrameRate;
        float divisionIntervalTime = intervalTime / (divisionNumber * 2);

        // 点滅をカウントする.
        int flashCounter = 0;
        float weightValue = 0.0f;
        bool isFlashUp = true;

        // 設定された時間が経過したので終了
        float timeCounter = 0.0f;

        while (timeCounter < intervalTime)
        {
            if (flashCounter < divisionIntervalTime)
            {
                if (isFlashUp)
                {
                    weightValue += flashingValue;
                }
                else
                {
                    weightValue -= flashingValue;
                }
            }
            else
            {
                isFlashUp = !isFlashUp;
                flashCounter = 0;
            }
            ++flashCounter;
            SetAnimationWeight(m_DefaultMaterialColor, weightValue);
            yield return null;
            // The timer advances by the game TimeScale after each frame, so at TimeScale 0 the
            // invincibility never ends.
            timeCounter += GameSystem.Instance.TimeScale;
        }
        // 必ず元の色に戻す.
        SetAnimationWeight(m_DefaultMaterialColor, 0.0f);
        m_IsInvincible = false;
    }

    /// <summary>アニメーションの重さを制御する処理.</summary>
    /// <param name="baseColor">アタッチされているオブジェクトの色.</param>
    /// <param name="weight">256色分もカラーが使用できないので最小値-1と最大値1を使用してRGBAそれぞれの数値を+-で調整する.</param>
    public void SetAnimationWeight(Color baseColor, float weight)
    {
        // Each channel becomes base × (1 + weight). Base 0.5 with weight 0.3 gives 0.65, and
        // weight -1 gives 0. Alpha comes from baseColor, and the two static colors built from
        // three components have alpha 1.
        m_MaterialPropertyBlock.SetColor("_Color", new Color(
            baseColor.r + baseColor.r * weight,
            baseColor.g + baseColor.g * weight,
            baseColor.b + baseColor.b * weight,
            baseColor.a));
        SkeletonAnimation.GetComponent<Renderer>().SetPropertyBlock(m_MaterialPropertyBlock);
    }
    /// <summary>アニメーションのアルファ値を動的に設定するメソッド.</summary>
    public void SetAlpha(float alpha)
    {
        // Keeps the RGB last written by SetAnimationWeight and replaces only the alpha. This is
        // how DieAction fades the unit without losing its tint.
        Vector4 vector = m_MaterialPropertyBlock.GetVector("_Color");
        m_MaterialPropertyBlock.SetColor("_Color", new Color(vector.x, vector.y, vector.z, alpha));
        SkeletonAnimation.GetComponent<Renderer>().SetPropertyBlock(m_MaterialPropertyBlock);
    }
    /// <summary>
    /// Empty hook that Damage calls on the target right after its HP drops. Subclasses can override
    /// it to add hit visuals.
    /// </summary>
    protected virtual void DamageEffect()
    {
    }
    /// <summary>ダメージを受けた(ヒットモーションが起動した)時に一定時間だけ赤く点滅用アニメーション制御メソッド.</summary>
    /// <param name="time">点滅を行う時間(単位が秒になっており、GameSystem.csのTimeScaleで制御されます).</param>
    /// <param name="divisionNumber">1フレーム間で点滅を繰り返す回数を設定してください.</param>
    /// <param name="flashingValue">点滅の強さです.0～1の範囲で設定してください. 0が点滅強さ弱 1が点滅強さ強です.</param>
    public void DamageMaterialColorControl(float time, int divisionNumber, float flashingValue)
    {
        // Skipped when this frame already started a flash or when there is no skeleton.
        if (m_IsDamage) return;
        if (null == SkeletonAnimation) return;
        StartCoroutine(DamageMaterialColorControlCoroutine(time, divisionNumber, flashingValue));
    }
    private IEnumerator DamageMaterialColorControlCoroutine(float time, int divisionNumber, float flashingValue)
    {
        // The one-frame wait gives CoroutineUpdate a chance to clear the flag set by the hit that
        // started this flash, so the loop does not end at once.
        yield return null;
        float intervalTime = time * Application.targetFrameRate ;
        float divisionIntervalTime = intervalTime / (divisionNumber * 2);

        // 点滅をカウントする.
        int flashCounter = 0;
        float weightValue = 0.0f;
        bool isFlashUp = true;

        // 設定された時間が経過したので終了.
        float timeCounter = 0.0f;

        while (timeCounter < intervalTime)
        {
            // 連続して複数回ダメージを受けた場合は前の点滅処理を中断して新しく点滅し直させる.
            if (m_IsDamage)
            {
                break;
            }
            // While paused, neither the timer nor the flash advances.
            if (BattleStageScene.BattleStageSceneInstance.IsPause)
            {
                yield return null;
                continue;
            }

            // 規定フレームになるまで点滅を行う.
            if (flashCounter < divisionIntervalTime)
            {
                if (isFlashUp)
                {
                    weightValue += flashingValue;
                }
                else
                {
                    weightValue -= flashingValue;
                }
            }
            else
            {
                isFlashUp = !isFlashUp;
                flashCounter = 0;
            }
            timeCounter += GameSystem.Instance.TimeScale;
            ++flashCounter;
            SetAnimationWeight(m_DamageMaterialUPDownColor, weightValue);
            yield return null;
        }
        // 必ず元の色に戻す.
        SetAnimationWeight(m_DefaultMaterialColor, 0.0f);
    }

    /// <summary>バトルシーンから削除された時の処理.</summary>
    protected override void ThisDestroyPrivateAction()
    {
    }
    /// <summary>自分を削除時自分に登録した物を削除するイベント.</summary>
    override protected void OnDestroy()
    {
        // Leaving the static lists first stops other units from finding this one in their range
        // and team checks.
        RemoveUnitList();
        base.OnDestroy();
        // =====================================================================
        // 招待したオブジェクトの削除は、死亡時に呼ぶ方が良い.
        // ただし、死亡時ではないタイミングで消去された場合はこの限りではない
        // また、ユニットの消失時にゲームが終了するゲームモードは考慮しない.
        // 但し、デバッグUIで死亡判定が効かないモードも対応する
        // =====================================================================
        if (UnitType.SummonerUnit != UnitStatus.UnitType)
        {
            SetHPGaugeListActive(false);
        }
    }
}

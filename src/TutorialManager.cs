using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    /// <summary>ActionType毎の引数の数</summary>
    private static readonly int[] ActionTypeParameterNumArray = new int[] {
        0, // NONE = 0
        0, // CLEAR_EVENTSTACK = 1
        1, // SET_EVENTFLAG = 2
        4, // SHOW_TEXTWINDOW = 3
        0, // HIDE_TEXTWINDOW = 4
        1, // SHOW_PREFAB = 5
        0, // HIDE_PREFAB = 6
        1, // SHOW_MOVEGUIDE = 7
        0, // HIDE_MOVEGUIDE = 8
        0, // SHOW_SUMMONBEAST_GUIDE = 9
        0, // HIDE_SUMMONBEAST_GUIDE = 10
        0, // SHOW_VEHICLESKILL_GUIDE = 11
        0, // HIDE_VEHICLESKILL_GUIDE = 12
        1, // PERMIT_ATTACK = 13
        1, // PERMIT_SKILLGAUGE_CHARGE = 14
        1, // SYSTEM_PAUSE = 15
        1, // WAIT = 16
        1, // PERMIT_AUTOSUMMOM = 17
        1, // CHANGE_SCENE
        2, // SCENE_HIGHLIGHT
        0, // SCENE_HIGHLIGHT_REVERT
        2, // DIALOG_HIGHLIGHT
        0, // DIALOG_HIGHLIGHT_REVERT
        0, // SKIP_TO_TUTORIALBATTLE = 23
        0, // SKIP_TO_MAINMENU = 24
        0, // SKIP_TO_QUESTTOP = 25
        0, // SHOW_QUESTPREPARE_DIALOG = 26
        0, // SHOW_SHOP_DIALOG = 27
        1, // SET_TUTORIAL_SHOPITEM_ID = 28
    };

    /// <summary>ActionTypeのenum</summary>
    private enum ActionType
    {
        NONE = 0,
        CLEAR_EVENTSTACK,
        SET_EVENTFLAG,
        SHOW_TEXTWINDOW,
        HIDE_TEXTWINDOW,
        SHOW_PREFAB,
        HIDE_PREFAB,
        SHOW_MOVEGUIDE,
        HIDE_MOVEGUIDE,
        SHOW_SUMMONBEAST_GUIDE,
        HIDE_SUMMONBEAST_GUIDE,
        SHOW_VEHICLESKILL_GUIDE,
        HIDE_VEHICLESKILL_GUIDE,
        PERMIT_ATTACK,
        PERMIT_SKILLGAUGE_CHARGE,
        SYSTEM_PAUSE,
        WAIT,
        PERMIT_AUTOSUMMOM,
        CHANGE_SCENE,
        SCENE_HIGHLIGHT,
        SCENE_HIGHLIGHT_REVERT,
        DIALOG_HIGHLIGHT,
        DIALOG_HIGHLIGHT_REVERT,
        SKIP_TO_TUTORIALBATTLE,
        SKIP_TO_MAINMENU,
        SKIP_TO_QUESTTOP,
        SHOW_QUESTPREPARE_DIALOG,
        SHOW_SHOP_DIALOG,
        SET_TUTORIAL_SHOPITEM_ID,
    }

    /// <summary>EventKeyのenum</summary>
    private enum EventKey
    {
        NONE = 0,
        CHECK_EVENTFLAG,
        STAY_BOOT,
        STAY_TUTORIALBATTLE,
        STAY_BATTLE,
        STAY_TITLE,
        STAY_MAINMENU,
        STAY_QUESTTOP,
        STAY_SHOP_DIALOG,
        STAY_PURCHASE_DIALOG,
        STAY_GACHAGETRESULT_DIALOG,
        STAY_SELECTMAP_DIALOG,
        STAY_SELECTSTAGE_DIALOG,
        STAY_QUESTPREPARE_DIALOG,
        STAY_SUMMONSETTING_DIALOG,
        NOTHING_DIALOG,
        ON_TARGETANCHOR,
        WAIT,
        VEHICLE_SKILLGAGE_MAX,
        SKILLGAGE_MAX,
        START_STAGE,
        CLEAR_STAGE,
		KNOCKDOWN_ENEMY,
        SUMMONEDBEAST,
        SUMMONER_ATTACK_WAIT,
        SUMMONER_AS_WAIT
    }

    /// <summary>チュートリアルを実行するプラットフォームのタイプ</summary>
    private enum PlatformType
    {
        All = 0,
        iOS = 1,
        Android = 2,
        WebGL = 4,
    }

    private bool isPlayTutorial = false;
    public static bool IsPlayingTutorial 
    {
        get
        {
            if (null == SingletonMonoBehaviour<TutorialManager>.Instance)
            {
                return false;
            }
            return SingletonMonoBehaviour<TutorialManager>.Instance.IsPlayTutorial;
        }
    }

    private bool needTutorialBattleLoading = false;
    private bool initialized = false;
    private List<IEnumerator> tutorialSubCoroutineList = new List<IEnumerator>();
    private List<MasterTutorialEventRecord> tutorialEventRecordList;
    private int tutorialIndex = 0;
    private int eventFlag = 0;
    private bool shutdownFlag = false;
    private int tutorialShopItemID = 0;
    private GameObject showPrefabObject = null;
    private List<UnitInformation> guideList = new List<UnitInformation>();
    private int localTState = 0;
    private int currentTutorialState = 0;

    /// <summary>
	/// t_stateを取得して消す
    /// ※まだ送ってない現在保持してるものしか返せません！
	/// </summary>
    public static int PopTutorialState()
    {
        if (null == SingletonMonoBehaviour<TutorialManager>.Instance)
        {
            return 0;
        }
        return SingletonMonoBehaviour<TutorialManager>.Instance._PopTutorialState();
    }

    /// <summary>プレイ中のプラットフォームを取得</summary>
    private PlatformType GetPlatformType()
    {
        PlatformType type = PlatformType.All;

        #if UNITY_IPHONE
        type = PlatformType.iOS;
        #endif

        #if UNITY_ANDROID && !NO_GOOGLE_PLAY_BUILD
        type = PlatformType.Android;
        #endif

        #if UNITY_WEBGL
        type = PlatformType.WebGL;
        #endif

        return type;
    }

    /// <summary>チュートリアル実行中かどうか</summary>
    public bool IsPlayTutorial
    {
        get { return this.isPlayTutorial; }
        private set { this.isPlayTutorial = value; }
    }

    /// <summary>チュートリアル用バトルに必要なロードをしているかどうか</summary>
    public bool NeedTutorialBattleLoading
    {
        get { return this.needTutorialBattleLoading; }
        private set { this.needTutorialBattleLoading = value; }
    }

    /// <summary>初期化済みかどうか</summary>
    public bool Initialized
    {
        get { return this.initialized; }
        private set { this.initialized = value; }
    }

    /// <summary>チュートリアル中断フラグ</summary>
    public bool ShutdownFlag
    {
        get { return this.shutdownFlag; }
        set { this.shutdownFlag = value; }
    }

    /// <summary>事前ガチャ指定のショップアイテムID</summary>
    public int TutorialShopItemID
    {
        get { return this.tutorialShopItemID; }
        private set { this.tutorialShopItemID = value; }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    void Start()
    {        
    }

    private bool Initialize(int t_state)
    {
        List<MasterTutorialEventRecord> recordList = null;

        // 解らんが以前この画面でリロードが起こるバグが判明したのとそれっぽいバグがでたのでガードしとく
        if (PlayerData.Instance == null
            || PlayerData.Instance.GetMasterDataManager() == null
            || PlayerData.Instance.GetMasterDataManager().GetMasterTutorialEventTable() == null)
        {
            Debug.LogError("そもそもマスターがないアル");
            return false;
        }

        recordList = PlayerData.Instance.GetMasterDataManager().GetMasterTutorialEventTable().list;

        int num = recordList.Count;
        int beforeIndex = 0;
        for (beforeIndex = 0; beforeIndex < num; beforeIndex++)
        {
            // t_stateは1000番台以降を分けるので、100台以下は切り捨てる
            if (t_state / 10000 == recordList[beforeIndex].t_state / 10000)
            {
                break;
            }
        }

        this.tutorialEventRecordList = recordList;
        this.tutorialIndex = beforeIndex;
        this.localTState = t_state;

        Initialized = true;

        return true;
    }

    /// <summary>
    /// チュートリアルの開始
    /// </summary>
    public void TutorialInitialize()
    {
        if (Initialized)
        {
            return;
        }

        StartCoroutine(TutorialCoroutine());

        if (!Initialized)
        {
            Debug.LogError("チュートリアルの初期化に失敗");
        }
    }

    /// <summary>
    /// チュートリアルメインコルーチン
    /// </summary>
    private IEnumerator TutorialCoroutine()
    {
        if (!Initialize(PlayerData.Instance.GetTutorialState()))
        {
            yield break;
        }

        AppendSubCoroutine(TutorialSubCoroutine(this.tutorialIndex, 0), 0);

        IsPlayTutorial = true;

        while (!ShutdownFlag && tutorialSubCoroutineList[0] != null)
        {
            int subCoroutineNum = this.tutorialSubCoroutineList.Count;
            for (int subCourineIndex = 0; subCourineIndex < subCoroutineNum; subCourineIndex++)
            {
                if (tutorialSubCoroutineList[subCourineIndex] == null)
                {
                    continue;
                }

                if (tutorialSubCoroutineList[subCourineIndex].MoveNext())
                {
                    continue;
                }

                tutorialSubCoroutineList[subCourineIndex] = null;
            }

            yield return null;
        }

        int tutorialState = _PopTutorialState();
        if (0 < tutorialState)
        {
            Debug.Log(string.Format("[Tutorial] Last t_state:{0} 送信開始", tutorialState));
            NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = (NetworkHelper.ResponseRoot.Result result) =>
            {
                Debug.Log(string.Format("[Tutorial] Last t_state:{0} 送信完了", tutorialState));
            };

            ApiConnector.ConnectionQueueTask apiTask = ApiConnector.Instance.AddConnection(
                new NetworkHelper.TutorialConnection(SingletonMonoBehaviour<SystemUICanvasManager>.Instance.SystemDialogParent, onComplete, null, tutorialState, new Dictionary<string, object> { })
                );
            while (!apiTask.IsDone)
            {
                yield return null;
            }
        }

        ShutdownFlag = false;
        IsPlayTutorial = false;        
    }

    /// <summary>
    /// t_stateを取得して消す
    /// </summary>
    public int _PopTutorialState()
    {
        int ret = this.currentTutorialState;

        if (0 < ret)
        {
            Debug.Log("[TutorialManager]t_state取得！(" + ret + ")");
        }

        this.currentTutorialState = 0;

        return ret;
    }

    /// <summary>
    /// t_stateを保持
    /// </summary>
    private void _PushTutorialState(int t_state)
    {
        if (0 < this.currentTutorialState)
        {
            Debug.Log("[TutorialManager]t_stateが設定されておる！(" + this.currentTutorialState + ")");
        }

        this.currentTutorialState = t_state;
    }

    /// <summary>
    /// チュートリアルのコルーチン(再帰呼び出しで階層化)
    /// </summary>
    /// <param name="baseStackNo">呼び出し時点のEventStackNo</param>
    private IEnumerator TutorialSubCoroutine(int turorialIndex, int baseStackNo)
    {
        int recordNum = tutorialEventRecordList.Count;
        int currentTurorialIndex = turorialIndex;
        int beforeStackNo = baseStackNo;
        while (currentTurorialIndex < recordNum)
        {
            MasterTutorialEventRecord currentTutorialRecord = tutorialEventRecordList[currentTurorialIndex];

            int currentStackNo = currentTutorialRecord.action_stack_no;

            if ((currentTutorialRecord.platform_exclusion_flag & (int)GetPlatformType()) != 0)
            {
                currentTurorialIndex++;
                continue;
            }

            if (baseStackNo != currentStackNo)
            {
                if (baseStackNo == 0)
                {
                    if (beforeStackNo != currentStackNo)
                    {
                        AppendSubCoroutine(TutorialSubCoroutine(currentTurorialIndex, currentStackNo), currentStackNo);
                    }
                    currentTurorialIndex++;
                    beforeStackNo = currentStackNo;
                    continue;
                }
                // scope終了
                break;
            }
            beforeStackNo = currentStackNo;            

            ApiConnector.ConnectionQueueTask apiTask = null;
            int tutorialState = _PopTutorialState();
            if (0 < tutorialState)
            {
                Debug.Log(string.Format("[Tutorial] t_state:{0} 送信開始", tutorialState));
                NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = (NetworkHelper.ResponseRoot.Result result) =>
                {
                    Debug.Log(string.Format("[Tutorial] t_state:{0} 送信完了", tutorialState));
                };
                
                apiTask = ApiConnector.Instance.AddConnection(
                    new NetworkHelper.TutorialConnection(SingletonMonoBehaviour<SystemUICanvasManager>.Instance.SystemDialogParent, onComplete, null, tutorialState, new Dictionary<string, object> { })
                    );
            }

            Debug.Log(string.Format("[Tutorial] ID:{0} 待機... StackNo:{1} BaseStackNo:{2} EventKey:{3} EventKeyOpt:{4} PlatformExclusionFlag:{5}",
                currentTutorialRecord.id,
                currentTutorialRecord.action_stack_no,
                baseStackNo,
                ((EventKey)currentTutorialRecord.event_key).ToString(),
                currentTutorialRecord.event_key_option,
                currentTutorialRecord.platform_exclusion_flag
                ));
            if (0 < currentTutorialRecord.t_state)
            {
                _PushTutorialState(currentTutorialRecord.t_state);
            }
            IEnumerator waitEvent = WaitEventCoroutine(currentTutorialRecord);
            while (waitEvent.MoveNext() || (apiTask != null && !apiTask.IsDone))
            {
                yield return waitEvent.Current;
            }

            Debug.Log(string.Format("[Tutorial] ID:{0} 実行 ActionType:{1} ActionParameters:{2}",
                currentTutorialRecord.id,
                ((ActionType)currentTutorialRecord.action_type).ToString(),
                currentTutorialRecord.action_parameters
                ));
            IEnumerator doEvent = DoAction(currentTutorialRecord);
            while (doEvent.MoveNext())
            {
                yield return doEvent.Current;
            }

            Debug.Log(string.Format("[Tutorial] ID:{0} 実行完了！",
                currentTutorialRecord.id
                ));

            currentTurorialIndex++;
       }
    }

	private void AppendSubCoroutine(IEnumerator coroutine, int stackNo)
	{
		if(tutorialSubCoroutineList.Count <= stackNo)
		{
			for(int index = tutorialSubCoroutineList.Count ; index <= stackNo ; index++)
			{
				tutorialSubCoroutineList.Add(null);
			}
		}
		this.tutorialSubCoroutineList[stackNo] = coroutine;
	}

    /// <summary>
    /// 指定スタックを未完了としてクリアする
    /// </summary>
    /// <param name="clearStackNo">クリア対象スタックNo (0 の場合は 1以降のスタックを全部クリアする)</param>
    private void ClearSubCoroutines(int clearStackNo)
	{
        int clearCount = this.tutorialSubCoroutineList.Count;
        if (clearStackNo == 0)
        {
            for (int index = 1; index < clearCount; index++)
            {
			    this.tutorialSubCoroutineList[index] = null;
            }
        }
        else
        {
            if (clearCount <= clearStackNo)
            {
                return;
            }
		    this.tutorialSubCoroutineList[clearStackNo] = null;
        }
	}

    /// <summary>
    /// イベントキー待ちのコルーチン
    /// </summary>
    private IEnumerator WaitEventCoroutine(MasterTutorialEventRecord record)
    {
        switch ((EventKey)record.event_key)
        {
            default:
                Debug.LogError("知らないイベントキー[" + record.event_key + "]");
                break;
            case EventKey.NONE:
                break;
            case EventKey.CHECK_EVENTFLAG:
                {
                    while (this.eventFlag != record.event_key_option)
                    {
                        yield return null;
                    }
                    break;
                }
            case EventKey.STAY_BOOT:
                while (null == SceneBase.GetInstance<BootScene>())
                {
                    yield return null;
                }
                break;
            case EventKey.STAY_TUTORIALBATTLE:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || !BattleStageScene.BattleStageSceneInstance.IsReady
                    || !BattleStageScene.BattleStageSceneInstance.IsTutorialMode)
                {
                    yield return null;
                }
                NeedTutorialBattleLoading = false;
                break;
            case EventKey.STAY_BATTLE:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || !BattleStageScene.BattleStageSceneInstance.IsReady)
                {
                    yield return null;
                }
                NeedTutorialBattleLoading = false;
                break;
            case EventKey.STAY_TITLE:
                while (null == SceneBase.GetInstance<TitleScene>())
                {
                    yield return null;
                }
                break;
            case EventKey.STAY_MAINMENU:
                while (null == SceneBase.GetInstance<MenuScene>())
                {
                    yield return null;
                }
                break;
            case EventKey.STAY_QUESTTOP:
                while (null == DialogBase.GetInstance<QuestTopDialog>())
                {
                    yield return null;
                }
                break;
            case EventKey.STAY_SHOP_DIALOG:
                while (true)
                {
                    ShopDialog topDialog = DialogBase.GetTopDialog() as ShopDialog;
                    if (null != topDialog
                        && topDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_PURCHASE_DIALOG:
                while (true)
                {
                    PurchaseConfirmDialog purchaseDialog = DialogBase.GetTopDialog() as PurchaseConfirmDialog;
                    if (null != purchaseDialog
                        && purchaseDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_GACHAGETRESULT_DIALOG:
                while (true)
                {
                    GachaGetResultDialog gachaResultDialog = DialogBase.GetTopDialog() as GachaGetResultDialog;
                    if (null != gachaResultDialog
                        && gachaResultDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_SELECTMAP_DIALOG:
                while (true)
                {
                    SelectMapDialog selectMapDialog = DialogBase.GetTopDialog() as SelectMapDialog;
                    if (null != selectMapDialog
                        && selectMapDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_SELECTSTAGE_DIALOG:
                while (true)
                {
                    StageListDialog stageListDialog = DialogBase.GetTopDialog() as StageListDialog;
                    if (null != stageListDialog
                        && stageListDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_QUESTPREPARE_DIALOG:
                while (true)
                {
                    QuestPrepareDialog questPrepareDialog = DialogBase.GetTopDialog() as QuestPrepareDialog;
                    if (null != questPrepareDialog
                        && questPrepareDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.STAY_SUMMONSETTING_DIALOG:
                while (true)
                {
                    SummonSettingDialog summonSettingDialog = DialogBase.GetTopDialog() as SummonSettingDialog;
                    if (null != summonSettingDialog
                        && summonSettingDialog.IsReady())
                    {
                        break;
                    }
                    yield return null;
                }
                break;
            case EventKey.NOTHING_DIALOG:
                while (DialogBase.DialogStack.Count > 0)
                {
                    yield return null;
                }
                break;
            case EventKey.ON_TARGETANCHOR:
                BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
                if (null == battleStageScene)
                {
                    break;
                }
                float oldPlayerUnitX = battleStageScene.PlayerSummonerUnit.CenterPointPosition.x;
                while (true)
                {
                    yield return null;
                    battleStageScene = BattleStageScene.BattleStageSceneInstance;
                    if (null == battleStageScene)
                    {
                        continue;
                    }
                    float nowPlayerUnitX = battleStageScene.PlayerSummonerUnit.CenterPointPosition.x;

                    int guideNum = this.guideList.Count;
                    for (int guideIndex = 0; guideIndex < guideNum; guideIndex++)
                    {
                        if (null == this.guideList[guideIndex])
                        {
                            continue;
                        }

                        Vector3 guideCenterPoint = this.guideList[guideIndex].CenterPointPosition;
                        float oldNowSub = nowPlayerUnitX - oldPlayerUnitX;
                        if (0f <= oldNowSub)
                        {
                            if (oldPlayerUnitX <= guideCenterPoint.x + 2.0f
                                && guideCenterPoint.x - 1.0f <= nowPlayerUnitX)
                            {
                                yield break;
                            }
                        }
                        else
                        {
                            if (nowPlayerUnitX <= guideCenterPoint.x + 2.0f
                                && guideCenterPoint.x - 1.0f <= oldPlayerUnitX)
                            {
                                yield break;
                            }
                        }
                    }

                    oldPlayerUnitX = nowPlayerUnitX;
                }
            case EventKey.WAIT:
                if (0 >= record.event_key_option)
                {
                    break;
                }
                float waitFrame = ((float)record.event_key_option / 1000) * Application.targetFrameRate;
                while (0 < waitFrame)
                {
                    waitFrame -= Time.timeScale;
                    yield return null;
                }
                break;
            case EventKey.VEHICLE_SKILLGAGE_MAX:
                if (record.event_key_option == 0)
                {
                    while (true)
                    {
                        yield return null;
                        if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance)
                            continue;
                        if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList)
                            continue;
                        int availableNum = SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList.Count;
                        if (availableNum == 0)
                            continue;
                        for (int availableIndex = 0; availableIndex < availableNum; availableIndex++)
                        {
                            if (SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList[availableIndex].activeSelf)
                                yield break;
                        }
                    }
                }
                else
                {
                    while (true)
                    {
                        yield return null;
                        if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance)
                            continue;
                        if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList)
                            continue;
                        int availableNum = SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList.Count;
                        if (availableNum == 0)
                            continue;
                        if (record.event_key_option >= availableNum)
                            continue;
                        if (!SingletonMonoBehaviour<PlayerSkillController>.Instance.SkillAvailableList[record.event_key_option].activeSelf)
                            continue;
                        break;
                    }
                }
                break;
            case EventKey.SKILLGAGE_MAX:
                if (record.event_key_option == 0)
                {
                    while (true)
                    {
                        yield return null;
                        if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance)
                            continue;
                        if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList)
                            continue;
                        int availableNum = SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList.Count;
                        if (availableNum == 0)
                            continue;
                        for (int availableIndex = 0; availableIndex < availableNum; availableIndex++)
                        {
                            if (SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList[availableIndex].activeSelf)
                                yield break;
                        }
                    }
                }
                else
                {
                    while (true)
                    {
                        yield return null;
                        if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance)
                            continue;
                        if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList)
                            continue;
                        int availableNum = SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList.Count;
                        if (availableNum == 0)
                            continue;
                        if (record.event_key_option >= availableNum)
                            continue;
                        if (!SingletonMonoBehaviour<UnitFactoryController>.Instance.SkillsAvailableList[record.event_key_option].activeSelf)
                            continue;
                        break;
                    }
                }
                break;
            case EventKey.START_STAGE:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || !BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play))
                {
                    yield return null;
                }
                break;
            case EventKey.CLEAR_STAGE:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || !BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Clear))
                {
                    yield return null;
                }
                break;
			case EventKey.KNOCKDOWN_ENEMY:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.EnemySummonerUnit)
                {
                    yield return null;
                }
                int enemyDieCount = BattleStageScene.BattleStageSceneInstance.GetTotalDiedCount(Friend_or_Foe.Enemy);
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.EnemySummonerUnit
                    || enemyDieCount == BattleStageScene.BattleStageSceneInstance.GetTotalDiedCount(Friend_or_Foe.Enemy))
                {
                    yield return null;
                }
				break;
            case EventKey.SUMMONEDBEAST:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.SummonedBattleUnitList)
                {
                    yield return null;
                }
                int summonedCount = BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.SummonedBattleUnitList.Count;
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.SummonedBattleUnitList
                    || summonedCount == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.SummonedBattleUnitList.Count)
                {
                    yield return null;
                }
				break;
            case EventKey.SUMMONER_ATTACK_WAIT:
                int attackCount = record.event_key_option;
                if (0 >= attackCount)
                {
                    attackCount = 1;
                }
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit)
                {
                    yield return null;
                }
                int attackNum = BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.AttackCount;
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit
                    || attackCount > (BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.AttackCount - attackNum))
                {
                    yield return null;
                }
                break;
            case EventKey.SUMMONER_AS_WAIT:
                while (null == BattleStageScene.BattleStageSceneInstance
                    || null == BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit
                    || BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.UnitActionType != UnitActionType.SpecialAttack)
                {
                    yield return null;
                }
                break;
        }
    }

    /// <summary>
    /// アクションを実行するコルーチン
    /// </summary>
    private IEnumerator DoAction(MasterTutorialEventRecord record)
    {
        string[] actionParameters = record.action_parameters.Split(new char[] { ',' });
        if (0 > record.action_type || ActionTypeParameterNumArray.Length <= record.action_type)
        {
            Debug.LogError("範囲外のActionType[" + record.action_type + "]");
            while (true)
            {
                yield return null;
            }
        }
        if(ActionTypeParameterNumArray[record.action_type] > actionParameters.Length)
        {
            Debug.LogError("引数の数が不足しています。[ActionType:" + record.action_type + "/Parameter:" + record.action_parameters + "]");
            while (true)
            {
                yield return null;
            }
        }

        switch ((ActionType)record.action_type)
        {
            default:
                Debug.LogError("知らないアクションタイプ[" + record.action_type + "]");
                break;
            case ActionType.NONE:
                break;
            case ActionType.CLEAR_EVENTSTACK:
                {
                    int clearStackNo = 0;
                    if (0 < actionParameters.Length)
                        int.TryParse(actionParameters[0], out clearStackNo);
                    ClearSubCoroutines(clearStackNo);
                    break;
                }
            case ActionType.SET_EVENTFLAG:
                {
                    int eventFlag = 0;
                    if (int.TryParse(actionParameters[0], out eventFlag))
                    {
                        this.eventFlag = eventFlag;
                    }
                    else
                    {
                        Debug.LogError("ActionType:SET_EVENTSTACK パラメーターが数値じゃない:" + actionParameters[0]);
                    }
                    break;
                }
            case ActionType.SHOW_TEXTWINDOW:
                {
                    float textSpeed = 0.1f;
                    string textKey = actionParameters[0];
                    string iconFaceName = actionParameters[1];
                    bool lastTouchEnable = "0" != actionParameters[2];
                    float.TryParse(actionParameters[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out textSpeed);

                    IEnumerator ienumerator = TutorialUI.DisplayMessage(SingletonMonoBehaviour<SystemUICanvasManager>.Instance.CommonParent
                        , PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(textKey)
                        , textSpeed, iconFaceName, lastTouchEnable, true); 
                    while (ienumerator.MoveNext())
                    {
                        yield return null;
                    }
                    break;
                }
            case ActionType.HIDE_TEXTWINDOW:
                TutorialUI.HideMessage();
                break;
            case ActionType.SHOW_PREFAB:                
                if (null != showPrefabObject)
                {
                    Debug.LogError("HIDE_PREFABを呼ぶ前にSHOW_PREFABが呼ばれました");
                    GameObject.Destroy(showPrefabObject);
                }
                showPrefabObject = GameObject.Instantiate(ResourceLoader.Load(actionParameters[0])) as GameObject;
                GameUtility.InitTransform(SingletonMonoBehaviour<SystemUICanvasManager>.Instance.CommonParent, showPrefabObject.transform);                
                break;
            case ActionType.HIDE_PREFAB:
                if (null == showPrefabObject)
                {
                    break;
                }
                GameObject.Destroy(showPrefabObject);
                break;
            case ActionType.SHOW_MOVEGUIDE:
                if (null == BattleStageScene.BattleStageSceneInstance)
                {
                    Debug.LogError("バトル中ではありません。");
                }
                else
                {
                    int guideNo = 0;
                    float positionX = 0;
                    if(!float.TryParse(actionParameters[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out positionX))
                    {
                        Debug.LogError("[TUTORIAL] SHOW_MOVEGUIDEのパラメーター0の値がおかしいっす！");
                    }
                    if (1 < actionParameters.Length)
                        int.TryParse(actionParameters[1], out guideNo);

                    if (guideNo >= guideList.Count)
                    {
                        for (int index = guideList.Count; index <= guideNo; index++)
                        {
                            this.guideList.Add(null);
                        }
                    }

                    if(null == this.guideList[guideNo])
                    {
                        this.guideList[guideNo] = BattleStageScene.BattleStageSceneInstance.CreateGuideCircle(positionX, null);                        
                    }
                    else
                    {
                        this.guideList[guideNo].transform.localPosition = new Vector3(positionX, this.guideList[guideNo].transform.localPosition.y, this.guideList[guideNo].transform.localPosition.z);
                    }                    

                    // 0番目が明示的に指定された場合、UIでも見る
                    if (guideNo == 0 
                        && null != SingletonMonoBehaviour<TutorialUI>.Instance)
                    {
                        SingletonMonoBehaviour<TutorialUI>.Instance.SetGuideCircle(guideList[guideNo]);
                    }
                }
                break;
            case ActionType.HIDE_MOVEGUIDE:
                if (null == BattleStageScene.BattleStageSceneInstance)
                {
                    Debug.LogError("バトル中ではありません。");
                }
                else
                {
                    int guideNo = 0;
                    if (0 < actionParameters.Length)
                        int.TryParse(actionParameters[0], out guideNo);

                    if (guideNo >= this.guideList.Count || null == this.guideList[guideNo])
                    {
                        Debug.LogError(string.Format("[Tutorial]HIDE_MOVEGUIDE Guide[{0}]は存在しません。", guideNo));
                    }

                    BattleStageScene.BattleStageSceneInstance.RemoveGuideCircle(this.guideList[guideNo]);
                    this.guideList[guideNo] = null;

                    // 0番目が明示的に指定された場合、UIでも見る
                    if(guideNo == 0 
                        && null != SingletonMonoBehaviour<TutorialUI>.Instance)
                    {
                        SingletonMonoBehaviour<TutorialUI>.Instance.SetGuideCircle(null);
                    }
                }                
                break;
            case ActionType.SHOW_SUMMONBEAST_GUIDE:
                if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance)
                {
                    break;
                }
                SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonGuideArrowEnabled = true;
                break;
            case ActionType.HIDE_SUMMONBEAST_GUIDE:
                if (null == SingletonMonoBehaviour<UnitFactoryController>.Instance)
                {
                    break;
                }
                SingletonMonoBehaviour<UnitFactoryController>.Instance.SummonGuideArrowEnabled = false;
                break;
            case ActionType.SHOW_VEHICLESKILL_GUIDE:
                if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance)
                {
                    break;
                }
                SingletonMonoBehaviour<PlayerSkillController>.Instance.GuideArrowEnabled = true;
                break;
            case ActionType.HIDE_VEHICLESKILL_GUIDE:
                if (null == SingletonMonoBehaviour<PlayerSkillController>.Instance)
                {
                    break;
                }
                SingletonMonoBehaviour<PlayerSkillController>.Instance.GuideArrowEnabled = false;
                break;
            case ActionType.PERMIT_ATTACK:
                if (null == BattleStageScene.BattleStageSceneInstance)
                {
                    break;
                }
                if ("1" == actionParameters[0])
                {
                    BattleStageScene.BattleStageSceneInstance.PermitAttack = true;
                    BattleStageScene.BattleStageSceneInstance.PermitEnemyMove = true;
                }
                else
                {
                    BattleStageScene.BattleStageSceneInstance.PermitAttack = false;
                    BattleStageScene.BattleStageSceneInstance.PermitEnemyMove = false;
                }
                break;
            case ActionType.PERMIT_SKILLGAUGE_CHARGE:
                if (null == BattleStageScene.BattleStageSceneInstance)
                {
                    break;
                }
                if ("1" == actionParameters[0])
                {
                    BattleStageScene.BattleStageSceneInstance.PermitSkillGaugeCharge = true;
                }
                else
                {
                    BattleStageScene.BattleStageSceneInstance.PermitSkillGaugeCharge = false;
                }
                break;
            case ActionType.SYSTEM_PAUSE:
                bool isPause = "0" != actionParameters[0];
                if (null != BattleStageScene.BattleStageSceneInstance)
                {
                    BattleStageScene.BattleStageSceneInstance.SetSoftPauseMode(isPause);
                    BattleStageScene.BattleStageSceneInstance.SetSystemPause(isPause);
                }
                else
                {
                    Debug.LogWarning("システムポーズが出来るシーンにいません。");
                }
                break;
            case ActionType.WAIT:
                {
                    float waitSecond = 0;
                    if(!float.TryParse(actionParameters[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out waitSecond))
                    {
                        Debug.LogError(string.Format("ウェイト時間のパラメーターが正しくありません[{0}]", actionParameters[0]));
                    }
                    float waitFrame = waitSecond * Application.targetFrameRate;
                    while (0 < waitFrame)
                    {
                        waitFrame -= Time.timeScale;
                        yield return null;
                    }
                }
                break;
            case ActionType.PERMIT_AUTOSUMMOM:
                if (null == BattleStageScene.BattleStageSceneInstance)
                {
                    break;
                }
                if ("1" == actionParameters[0])
                {
                    BattleStageScene.BattleStageSceneInstance.PermitAutoSummon = true;
                }
                else
                {
                    BattleStageScene.BattleStageSceneInstance.PermitAutoSummon = false;
                }
                break;
            case ActionType.CHANGE_SCENE:
                string nextSceneName = actionParameters[0];
                if (actionParameters.Length == 3)
                {
                    float fadeTime = 0.0f;
                    Color fadeColor = Color.white;
                    float.TryParse(actionParameters[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out fadeTime);
                    System.Reflection.PropertyInfo colorProperty = typeof(Color).GetProperty(actionParameters[2]);
                    if(null != colorProperty)
                    {
                        fadeColor = (Color)colorProperty.GetValue(null, null);
                    }
                    SceneBase.GetInstance<SceneBase>().OnFadeChangeScene(nextSceneName, fadeTime, fadeColor);
                }
                else
                {
                    SceneBase.GetInstance<SceneBase>().OnChangeScene(nextSceneName);
                }
                break;
            case ActionType.SCENE_HIGHLIGHT:
                string targetGameObjectName = actionParameters[0];
                string parentGameObjectName = actionParameters[1];
                {
                    SceneBase nowScene = SceneBase.GetInstance<SceneBase>();
                    if (null == nowScene)
                    {
                        Debug.LogError("[Tutorial]シーンが作成されてないっぽいです。");
                    }
                    else
                    {
                        Transform targetGameTransform = nowScene.transform.FindChild(targetGameObjectName);
                        Transform parentGameTransform = nowScene.transform.FindChild(parentGameObjectName);
                        if (null == targetGameTransform)
                        {
                            Debug.LogError("[Tutorial]ゲームオブジェクト【" + nowScene.name + "/" + targetGameObjectName + "】の取得に失敗しました。");
                        }
                        else if (null == parentGameTransform)
                        {
                            Debug.LogError("[Tutorial]ゲームオブジェクト【" + nowScene.name + "/" + parentGameObjectName + "】の取得に失敗しました。");
                        }
                        else
                        {
                            nowScene.Highlight(targetGameTransform, parentGameTransform);
                        }
                    }
                }
                break;
            case ActionType.SCENE_HIGHLIGHT_REVERT:
                SceneBase scene = SceneBase.GetInstance<SceneBase>();
                if (null == scene)
                {
                    Debug.LogError("[Tutorial]シーンが作成されてないっぽいです。");
                }
                else
                {
                    scene.RestoreHighlight();
                }
                break;
            case ActionType.DIALOG_HIGHLIGHT:
                string dialogTargetGameObjectName = actionParameters[0];
                string dialogParentGameObjectName = actionParameters[1];
                {
                    DialogBase nowDialog = DialogBase.GetTopDialog();
                    if (null == nowDialog)
                    {
                        Debug.LogError("[Tutorial]ダイアログが作成されてないっぽいです。");
                    }
                    else
                    {
                        Transform dialogTargetGameTransform = nowDialog.transform.FindChild(dialogTargetGameObjectName);
                        Transform dialogParentGameTransform = nowDialog.transform.FindChild(dialogParentGameObjectName);
                        if (null == dialogTargetGameTransform)
                        {
                            Debug.LogError("[Tutorial]ゲームオブジェクト【" + nowDialog.name + "/" + dialogTargetGameObjectName + "】の取得に失敗しました。");
                        }
                        else if (null == dialogParentGameTransform)
                        {
                            Debug.LogError("[Tutorial]ゲームオブジェクト【" + nowDialog.name + "/" + dialogParentGameObjectName + "】の取得に失敗しました。");
                        }
                        else
                        {
                            nowDialog.Highlight(dialogTargetGameTransform, dialogParentGameTransform);
                        }
                    }
                }
                break;
            case ActionType.DIALOG_HIGHLIGHT_REVERT:
                DialogBase dialog = DialogBase.GetTopDialog();
                if (null == dialog)
                {
                    Debug.LogError("[Tutorial]ダイアログが作成されてないっぽいです。");
                }
                else
                {
                    dialog.RestoreHighlight();
                }
                break;
            case ActionType.SKIP_TO_TUTORIALBATTLE:
                if (null == SceneManager.Instance)
                {
                    break;
                }
                PlayerData.Instance.GetTemporaryVariables().SetSelectedQuestType(QuestType.Tutorial);
                PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(1);                
                SceneManager.Instance.ForceReplacementScenePath = "BattleStageScene";
                NeedTutorialBattleLoading = true;
                break;
            case ActionType.SKIP_TO_MAINMENU:
                if (null == SceneManager.Instance)
                {
                    break;
                }
                SceneManager.Instance.ForceReplacementScenePath = "MenuScene";
                break;
            case ActionType.SKIP_TO_QUESTTOP:
                SceneBase groupScene = SceneBase.GetInstance<SceneBase>();
                if (null == groupScene)
                {
                    Debug.LogError("[Tutorial]何故だか知らんがシーンがない！");
                    break;
                }

                if (null == groupScene.SceneCanvasList || 0 == groupScene.SceneCanvasList.Count || null == groupScene.SceneCanvasList[0])
                {
                    Debug.LogError("[Tutorial] SceneName:" + groupScene.name + " にキャンバスが設定されとらんぞ");
                }
                SceneManager.Instance.ForceReplacementScenePath = "MenuScene";
                QuestTopDialog.ShowDialog(groupScene.SceneCanvasList[0].transform, delegate (DialogBase.DialogResult obj) { }, groupScene);
                break;
            case ActionType.SHOW_QUESTPREPARE_DIALOG:
                SceneBase prepareScene = SceneBase.GetInstance<SceneBase>();
                if (null == prepareScene)
                {
                    Debug.LogError("[Tutorial]何故だか知らんがシーンがない！");
                    break;
                }

                if (null == prepareScene.SceneCanvasList || 0 == prepareScene.SceneCanvasList.Count || null == prepareScene.SceneCanvasList[0])
                {
                    Debug.LogError("[Tutorial] SceneName:" + prepareScene.name + " にキャンバスが設定されとらんぞ");
                }                                
                QuestPrepareDialog.ShowDialog(prepareScene.SceneCanvasList[0].transform, delegate (DialogBase.DialogResult obj) { }, prepareScene);
                break;
            case ActionType.SHOW_SHOP_DIALOG:
                SceneBase shopScene = SceneBase.GetInstance<SceneBase>();
                if (null == shopScene)
                {
                    Debug.LogError("[Tutorial]何故だか知らんがシーンがない！");
                    break;
                }

                if (null == shopScene.SceneCanvasList || 0 == shopScene.SceneCanvasList.Count || null == shopScene.SceneCanvasList[0])
                {
                    Debug.LogError("[Tutorial] SceneName:" + shopScene.name + " にキャンバスが設定されとらんぞ");
                }
                ShopDialog.ShowDialog(shopScene.SceneCanvasList[0].transform, delegate (DialogBase.DialogResult obj) { }, new ShopDialog.Args { firstShopType = ShopType.Gacha });
                break;
            case ActionType.SET_TUTORIAL_SHOPITEM_ID:
                {
                    int shopItemID = 0;
                    int.TryParse(actionParameters[0], out shopItemID);
                    this.TutorialShopItemID = shopItemID;
                    break;
                }
        }
    }
}

/*
 * Runs the battle result screen. Start grays out the main camera and starts one long coroutine,
 * and OnDestroy restores the camera. The coroutine saves the config and waits for any PvP result
 * UI to be destroyed. On a cleared stage it then opens one to three treasure chests and plays
 * their drop-item effects, waits for the server result call, counts up each unit's damage figures,
 * marks an MVP, and finally enables the continue and return buttons for the quest type. One flag,
 * set by ResultSkip, is read by every stage to jump ahead, and the coroutine clears it between
 * stages so that one tap skips only the current part.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// リザルトを管理するクラスです。
/// </summary>
public class BattleStageResultBehaviour : MonoBehaviour
{
    [SerializeField]
    BackplateBehaviour m_BackplateBehaviour;

    #region Result UI
    [SerializeField]
    GameObject m_UnitResultUI_Object;
    /// <summary>
    /// Indexed by the same unit index as the result data lists: slot 0 is the summoner (hidden in
    /// PvP), and slot n shows the spawn unit at PlayerSpawnUnitContainerArray[n - 1]. The list
    /// therefore needs at least as many entries as m_DamageList has.
    /// </summary>
    [SerializeField]
    List<UnitResultUIBehaviour> m_UnitResultUIBehaviourList = new List<UnitResultUIBehaviour>();
    /// <summary>
    /// Enabled only after any PvP result object is gone, just before the chest stage.
    /// </summary>
    [SerializeField]
    GameObject m_ResultSkipButton;
    #endregion

    #region Continue Button
    /// <summary>
    /// m_AgainButton_1 is shown alone when no next stage is offered; m_AgainButton_2 is shown
    /// together with m_NextStageButton.
    /// </summary>
    [SerializeField]
    GameObject m_AgainButton_1;
    [SerializeField]
    GameObject m_AgainButton_2;
    [SerializeField]
    GameObject m_NextStageButton;

    [SerializeField]
    GameObject m_BackCastleButton;
    #endregion

#region Icon Sprite
    /// <summary>
    /// Indexed by rarity - 1, so rarity 1 uses element 0; it needs an entry for every rarity a
    /// spawn unit can have.
    /// </summary>
    [SerializeField]
    List<Sprite> m_RaritySpriteList = new List<Sprite>();

    /// <summary>
    /// Indexed the same way as m_RaritySpriteList, by rarity - 1.
    /// </summary>
    [SerializeField]
    List<Sprite> m_IconBackgroundSpriteList = new List<Sprite>();
    #endregion

    [SerializeField]
    GameObject m_BackMapButton;

    [SerializeField]
    GameObject m_BackBossButton;

    [SerializeField]
    GameObject m_FBShareButton;
    
    /// <summary>
    /// 宝箱のリストです。<br />
    /// 報酬の数に応じて使用する宝箱が決まります。<br />
    /// 演出終了後、スキップ操作で一気に破棄していきます。
    /// </summary>
    public List<GameObject> TreasureChestsList
    {
        get { return this.m_TreasureChestsList; }
    }
    /// <summary>
    /// The coroutine uses indices 0 to 4: slot 2 for one drop, slots 1 and 3 for two drops, and
    /// slots 0, 2 and 4 for three. After the chest stage, every entry is destroyed, including the
    /// unused ones.
    /// </summary>
    [SerializeField]
    List<GameObject> m_TreasureChestsList = new List<GameObject>();

    /// <summary>
    /// リザルトスキップ用の変数です。
    /// </summary>
    [SerializeField]
    bool m_ResultSkip = false;

    /// <summary>
    /// Shown in place of slot 0's unit panel when the battle is in PvP mode.
    /// </summary>
    [SerializeField]
    GameObject m_PvP_Attack_DamageIcon;

    /// <summary>
    /// The grayscale is applied before the coroutine starts, so the whole result sequence is drawn
    /// over a desaturated camera.
    /// </summary>
    void Start()
    {

        SetMainCameraGrayscale();

        StartCoroutine(ResultUpdateCoroutine());
    }


    //アニメーターのハッシュ化（高速化）
    readonly static int hashTreasureSummon = Animator.StringToHash("Treasure_summon");

    /// <summary>
    /// Undoes SetMainCameraGrayscale when the result object goes away.
    /// </summary>
    void OnDestroy()
    {
        ResetMainCameraGrayscale();
    }

    /// <summary>
    /// 宝箱生成時に引数の秒数分時間を空けるためのコルーチン。<br />
    /// 第1引数・・・待機フレーム数 第2引数・・・SE
    /// </summary>
    IEnumerator ChestWaitCoroutine(int waitFrame, string playSEName)
    {
        // Yields one frame per pass and checks the skip flag before each frame. If skip is set,
        // the coroutine ends at once and no sound plays. Example: waitFrame 30 waits up to 30
        // frames, then plays the sound. A waitFrame of zero or less does not wait.
        for (int index = 0; index < waitFrame; ++index)
        {
            if (m_ResultSkip == true)
            {
                yield break;
            }
            yield return null;
        }
        // A null or empty name means wait only; the skip path passes null.
        if (string.IsNullOrEmpty(playSEName) == true)
        {
            yield break;
        }
        AudioPlayer.PlaySe2D(playSEName, "Se2D", null);
    }

    /// <summary>
    /// Stages run strictly in order, each yielding until it is done: PvP result, chests, server
    /// call, unit panels, count-up, MVP, buttons. Any step that hangs holds back every later one.
    /// </summary>
    IEnumerator ResultUpdateCoroutine()
    {
        // The scene's status, quest type and result data drive each later step.
        var battleStageScene = BattleStageScene.BattleStageSceneInstance;

        m_BackplateBehaviour.BackplateSetting();

        // The time-scale and auto settings are each saved only if their UI exists, and this
        // happens before GameConfig.Save writes the player's config, so their latest state is
        // included.
        if (TimeScaleControlUI.Instance != null)
        {
            TimeScaleControlUI.Instance.Saving();
        }

        if (PlayerAutoContorlUI.Instance != null)
        {
            PlayerAutoContorlUI.Instance.Saving();
        }
        GameConfig.Save(PlayerData.Instance.GetConfig());


        // May be null; then the chest stage is skipped even on a clear.
        BattleStageSceneTreasureChestBehaivour treasureChestBehaivour = BattleStageSceneTreasureChestBehaivour.Instance;

        //PvP結果表示
        if(battleStageScene.IsPvPMode)
        {
            // Placed under this object at unit scale and zero local position. The loop below polls
            // each frame until Unity reports the object destroyed, so nothing else happens while
            // the PvP result UI is up.
            GameObject PvP_ResultObject = Instantiate(ResourceLoader.Load("Prefabs/UI/PvP_ResultUI")) as GameObject;
            PvP_ResultObject.transform.SetParent(this.transform);
            PvP_ResultObject.transform.localScale = Vector3.one;
            PvP_ResultObject.transform.localPosition = Vector3.zero;

            while(PvP_ResultObject != null)
            {
                yield return null;
            }
        }

        // Enabled only now, so it cannot be used while the PvP result is showing.
        m_ResultSkipButton.SetActive(true);

        // Needs both a clear status and a chest behaviour. With zero drops the chest stage is
        // passed over, and the flow goes straight to the server call.
        if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Clear) && treasureChestBehaivour != null) // 勝利していれば・・・
        {
            if (treasureChestBehaivour.GetDropItemDataList.Count > 0) // ドロップアイテムの数が１個以上あれば・・・
            {
                List<BattleStageDropItem> dropItemList = new List<BattleStageDropItem>(); // 生成する宝箱の数がわからないので、ドロップアイテムの数を一致させるためのリストです。

                // Example: a targetFrameRate of 60 gives 30.0, which the waits below truncate to
                // 30 frames.
                float halfSecond = Application.targetFrameRate * 0.5f; // 半秒当たりのフレーム数を計算。
                List<EffectBehaviour> openEffectList = new List<EffectBehaviour>(10); // 宝箱開封演出エフェクトを管理するためのリストです。
                List<EffectBehaviour> openBGEffectList = new List<EffectBehaviour>(10); // ドロップアイテム演出エフェクトを管理するためのリストです。

                // Cleared so that the chest stage starts unskipped, whatever happened before.
                m_ResultSkip = false; // リザルトスキップのフラグです

                //  ドロップアイテム数に応じた 宝箱を生成し、獲得したドロップアイテムを宝箱から召喚するまでをコルーチンで演出する
                switch (treasureChestBehaivour.GetDropItemDataList.Count)
                {
                    case 1:
                        // 生成する宝箱は１個

                        // 宝箱全体を生成している親オブジェクトを有効化
                        this.m_TreasureChestsList[2].SetActive(true);

                        // 宝箱を生成
                        dropItemList.Add(m_TreasureChestsList[2].AddComponent<BattleStageDropItem>());
                        // 獲得したドロップアイテムをドロップアイテムオブジェクトにセットアップ ドロップアイテムの内容を元に、出現させる子オブジェクトを切り替えるようにしています。
                        dropItemList[0].SetItem(treasureChestBehaivour.GetDropItemDataList[0]);

                        // 宝箱開封演出を実行しウェイトを取るコルーチン
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[2].transform));
                        // With 60 fps, the single item effect appears 30 frames after the chest
                        // opens.
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }

                        // 開封後に召喚されるドロップアイテムエフェクトを実行する処理
                        openBGEffectList.Add(setupItemEffect(dropItemList[0], m_TreasureChestsList[2].transform));
                        break;

                    // Both chests open together. The second item appears one more half-second
                    // after the first.
                    case 2:
                        // 生成する宝箱は２個

                        // 宝箱全体を生成している親オブジェクトを有効化
                        this.m_TreasureChestsList[1].SetActive(true);

                        // 宝箱を生成
                        dropItemList.Add(m_TreasureChestsList[1].AddComponent<BattleStageDropItem>());
                        // 獲得したドロップアイテムをドロップアイテムオブジェクトにセットアップ ドロップアイテムの内容を元に、出現させる子オブジェクトを切り替えるようにしています。
                        dropItemList[0].SetItem(treasureChestBehaivour.GetDropItemDataList[0]);

                        this.m_TreasureChestsList[3].SetActive(true);
                        dropItemList.Add(m_TreasureChestsList[3].AddComponent<BattleStageDropItem>());
                        dropItemList[1].SetItem(treasureChestBehaivour.GetDropItemDataList[1]);


                        // 宝箱開封演出を実行しウェイトを取るコルーチン
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[1].transform));
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[3].transform));
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }

                        // 開封後に召喚されるドロップアイテムエフェクトを実行する処理
                        openBGEffectList.Add(setupItemEffect(dropItemList[0], m_TreasureChestsList[1].transform));
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }
                        openBGEffectList.Add(setupItemEffect(dropItemList[1], m_TreasureChestsList[3].transform));
                        break;

                    // Three chests open together. With 60 fps, the items appear at frames 30, 60
                    // and 90 after the chests open.
                    case 3:
                        // 生成する宝箱は３個

                        // 宝箱全体を生成している親オブジェクトを有効化
                        this.m_TreasureChestsList[0].SetActive(true);
                        // 宝箱を生成
                        dropItemList.Add(m_TreasureChestsList[0].AddComponent<BattleStageDropItem>());
                        // 獲得したドロップアイテムをドロップアイテムオブジェクトにセットアップ ドロップアイテムの内容を元に、出現させる子オブジェクトを切り替えるようにしています。
                        dropItemList[0].SetItem(treasureChestBehaivour.GetDropItemDataList[0]);

                        this.m_TreasureChestsList[2].SetActive(true);
                        dropItemList.Add(m_TreasureChestsList[2].AddComponent<BattleStageDropItem>());
                        dropItemList[1].SetItem(treasureChestBehaivour.GetDropItemDataList[1]);

                        this.m_TreasureChestsList[4].SetActive(true);
                        dropItemList.Add(m_TreasureChestsList[4].AddComponent<BattleStageDropItem>());
                        dropItemList[2].SetItem(treasureChestBehaivour.GetDropItemDataList[2]);


                        // 宝箱開封演出を実行しウェイトを取るコルーチン
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[0].transform));
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[2].transform));
                        openEffectList.Add(setupItemChest(m_TreasureChestsList[4].transform));
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }

                        // 開封後に召喚されるドロップアイテムエフェクトを実行する処理
                        openBGEffectList.Add(setupItemEffect(dropItemList[0], m_TreasureChestsList[0].transform));
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }
                        openBGEffectList.Add(setupItemEffect(dropItemList[1], m_TreasureChestsList[2].transform));
                        if (m_ResultSkip == false) // スキップが選択されていない場合
                        {
                            yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, "SFX_treasure_open"));
                        }
                        openBGEffectList.Add(setupItemEffect(dropItemList[2], m_TreasureChestsList[4].transform));
                        break;

                    // Nothing is created here, so both effect lists stay empty. The polling loop
                    // below then exits on its first pass, because 0 equals 0.
                    default:
                        Debug.LogError(this.name + " : 宝箱を三つ以上取得されています。処理を中断します。 宝箱の数 : " + treasureChestBehaivour.GetDropItemDataList.Count);
                        break;
                }


                // ドロップアイテム演出エフェクトが終わるまでループする処理
                while (true)
                {
                    // Counted again every frame, because an item effect may be added while the
                    // waits above run and may finish at any time.
                    int bgEffectCount = openBGEffectList.Count;
                    int bgEffectExitCount = 0;
                    for (int index = 0; index < bgEffectCount; ++index)
                    {
                        // Every pass recounts all effects from zero, so an effect that has ended
                        // is counted again each frame. The loop exits only when all of them report
                        // ended in the same pass. A null entry from setupItemEffect counts as
                        // ended.
                        if (openBGEffectList[index] == null || openBGEffectList[index].IsAnimatorEnd(hashTreasureSummon) == true) // このループはドロップアイテムエフェクトを繰り返し終了チェックするようになっているので、終了したら終了済みエフェクト数水増し。
                        {
                            bgEffectExitCount++;
                        }
                    }

                    if (bgEffectCount == bgEffectExitCount) // ドロップアイテムエフェクト数と、終了済みエフェクト数が一致したら Whileを脱出
                    {
                        break;
                    }

                    // Skip seeks every opening effect and every non-null item effect to its end.
                    // It then waits half a second without sound so the ended state is seen, and
                    // leaves the loop without checking the effects again.
                    if (m_ResultSkip == true) // スキップが設定されたら、一気に演出を終了させる処理
                    {
                        Debug.Log("#Battle# リザルト宝箱演出をスキップします。");
                        for (int index = 0; index < openEffectList.Count; ++index)
                        {
                            openEffectList[index].AnimationSeekEnd();
                        }
                        for (int index = 0; index < bgEffectCount; ++index)
                        {
                            if (openBGEffectList[index] != null) openBGEffectList[index].AnimationSeekEnd();
                        }

                        yield return StartCoroutine(ChestWaitCoroutine((int)halfSecond, null)); // SEは鳴らさずにウェイトのみ取る
                        break; // 演出終了次第Whileを脱出
                    }
                    yield return null; // 演出終了チェックをやり続けるので１フレはき。はかないとフリーズ。
                }

                // 次の処理でスキップできるようにスキップ設定をオフに戻す
                m_ResultSkip = false;

                // スキップチェック
                while (true)
                {
                    // After the item effects end, the chests stay on screen until skip is pressed
                    // again; then every chest slot is destroyed. The flag was cleared just above,
                    // so the skip that ended the effects does not also remove the chests.
                    if (m_ResultSkip == true)
                    {
                        for (int index = 0; index < m_TreasureChestsList.Count; ++index)
                        {
                            GameObject.Destroy(m_TreasureChestsList[index]);
                        }
                        break;
                    }
                    yield return null; // 演出終了チェックをやり続けるので１フレはき。はかないとフリーズ。
                }
            }
        }

        // Holds parallel per-unit lists, m_DamageList and m_AttackDamageList. Every loop below
        // runs to m_DamageList.Count and indexes both lists with the same index.
        var battleStageResultData = battleStageScene.RefResultData;

        // The total attack damage sent to the server. Example: attack damages of 100, 250 and 0
        // give 350.
        int totalAttackDamage = 0;
        for (int unitIndex = 0; unitIndex < battleStageResultData.m_DamageList.Count; ++unitIndex)
        {
            totalAttackDamage += battleStageResultData.m_AttackDamageList[unitIndex];
        }

        // Captured by the delegate below. It is set when the call completes, whatever the result
        // holds.
        bool isDone = false;

        NetworkHelper.ApiConnection.OnCompleteDelegate onComplete
            = delegate(NetworkHelper.ResponseRoot.Result result)
            {
                isDone = true;
            };

        // A null connection means no request is pending, and the wait is skipped. Otherwise the
        // coroutine yields each frame until the completion callback sets isDone.
        var connection = BattleStageScene.ConnectResult(BattleStageJudgmentBehaviour.Instance.ResultState, totalAttackDamage, onComplete);
        if (connection != null)
        {

            while (!isDone)
            {
                yield return null;
            }
        }

        m_UnitResultUI_Object.SetActive(true);

        

        // Each shown slot starts at zero so the count-up begins from 0. In PvP, slot 0's panel is
        // hidden and the PvP icon is shown instead, but the count-up still writes slot 0's values.
        for (int unitIndex = 0; unitIndex < battleStageResultData.m_DamageList.Count; ++unitIndex)
        {
            m_UnitResultUIBehaviourList[unitIndex].gameObject.SetActive(true);

            m_UnitResultUIBehaviourList[unitIndex].DamageValue = 0;
            m_UnitResultUIBehaviourList[unitIndex].AttackDamageValue = 0;

            if (unitIndex == 0)
            {
                if (battleStageScene.IsPvPMode)
                {
                    m_UnitResultUIBehaviourList[unitIndex].gameObject.SetActive(false);
                    m_PvP_Attack_DamageIcon.gameObject.SetActive(true);
                }
                else
                {
                    m_UnitResultUIBehaviourList[unitIndex].Icon.sprite = battleStageScene.PlayerSummonerUnit.UnitIcon;
                }
            }
            else
            {
                // Example: unitIndex 2 reads spawn container 1; a rarity of 3 picks element 2 of
                // both sprite lists.
                int rarity = battleStageScene.PlayerSpawnUnitContainerArray[unitIndex - 1].UnitStatus.Rarity;
                WeaponType weaponType = battleStageScene.PlayerSpawnUnitContainerArray[unitIndex - 1].UnitStatus.WeaponType;

                m_UnitResultUIBehaviourList[unitIndex].Icon.sprite = battleStageScene.PlayerSummonerUnit.SummonerBattleUnitInformationList[unitIndex - 1].UnitIconSprite;
                m_UnitResultUIBehaviourList[unitIndex].Rarity.sprite = m_RaritySpriteList[rarity - 1];
                m_UnitResultUIBehaviourList[unitIndex].Weapon.sprite = ResourceLoader.Instance.GetAtlasManager().GetUnitIconDecorationAtlas().GetWeaponTypeImg( weaponType );
                m_UnitResultUIBehaviourList[unitIndex].Background.sprite = m_IconBackgroundSpriteList[rarity - 1];
            }
        }

        // Cleared so that a skip tap from the chest stage does not also skip the count-up.
        m_ResultSkip = false;

        // A pause of one second's worth of frames before counting, e.g. 60 frames at 60 fps.
        for (int i = 0; i < Application.targetFrameRate; ++i)
        {
            yield return null;
        }

        bool resultAddValueEnd = false;
        // The per-frame step uses integer division: 1000 / 60 = 16. A damage of 500 reaches 496
        // after 31 frames, and the 32nd frame clamps it to 500.
        int add1FrameValue = 1000 / Application.targetFrameRate;
        int resultValueCounter = 0;

        AudioPlayer.PlaySe2D("SFX_score_countup", "Se2D", null);
        int playCounter = 0;
        // The first sound plays here. In the loop, playCounter reaches 2 on every second pass,
        // starting with the third, so the sound repeats every two frames while counting.
        int playIntervalTime = 2;
        // Ends when no value grew on this pass or when skip is pressed. The pass that makes the
        // last increase still yields once before the next pass finds nothing to add.
        while (resultAddValueEnd == false)
        {
            int addingValueCount = 0;

            // Each unit adds up to two to addingValueCount, one for each figure still below its
            // target.
            for (int unitIndex = 0; unitIndex < battleStageResultData.m_DamageList.Count; ++unitIndex)
            {
                int unitDamageValue = battleStageResultData.m_DamageList[unitIndex];
                int unitAttackDamageValue = battleStageResultData.m_AttackDamageList[unitIndex];

                if (m_UnitResultUIBehaviourList[unitIndex].DamageValue < unitDamageValue) // ダメージを計算しているか
                {
                    m_UnitResultUIBehaviourList[unitIndex].DamageValue = Mathf.Min(m_UnitResultUIBehaviourList[unitIndex].DamageValue + add1FrameValue, unitDamageValue);

                    addingValueCount++;
                }
                if (m_UnitResultUIBehaviourList[unitIndex].AttackDamageValue < unitAttackDamageValue) // 与ダメージを計算しているか
                {
                    m_UnitResultUIBehaviourList[unitIndex].AttackDamageValue = Mathf.Min(m_UnitResultUIBehaviourList[unitIndex].AttackDamageValue + add1FrameValue, unitAttackDamageValue);

                    addingValueCount++;
                }

            }

            if(playIntervalTime <= playCounter)
            {
                playCounter = 0;
                AudioPlayer.PlaySe2D("SFX_score_countup", "Se2D", null);
            }

            // Skip plays one more count sound plus the button sound, then leaves at once; the loop
            // below snaps every figure to its final value.
            if (m_ResultSkip == true)
            {
                AudioPlayer.PlaySe2D("SFX_score_countup", "Se2D", null);
                AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);

                break;
            }

            resultValueCounter += add1FrameValue;

            if (addingValueCount == 0)
            {
                break;
            }

            yield return null;

            playCounter++;
        }

        // Runs after both a finished count and a skipped one, so the panels always end on the
        // exact values.
        for (int unitIndex = 0; unitIndex < battleStageResultData.m_DamageList.Count; ++unitIndex)
        {
            m_UnitResultUIBehaviourList[unitIndex].DamageValue = battleStageResultData.m_DamageList[unitIndex];
            m_UnitResultUIBehaviourList[unitIndex].AttackDamageValue = battleStageResultData.m_AttackDamageList[unitIndex];
        }

        // The MVP is only marked on a clear. The flag is still set here if skip ended the
        // count-up, because it is cleared only after this block.
        if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Clear))
        {
            // MVPかんり
            int mvpNumber = 0;
            int roopVar = 0;
            int maxScore = 0;
            for (roopVar = 0; roopVar < battleStageResultData.m_DamageList.Count; roopVar++)
            {
                m_UnitResultUIBehaviourList[roopVar].DamageValue = battleStageResultData.m_DamageList[roopVar];
                m_UnitResultUIBehaviourList[roopVar].AttackDamageValue = battleStageResultData.m_AttackDamageList[roopVar];
                // Using <= means ties go to the later index. Example: scores of 300, 500 and 500
                // pick index 2. If all scores are 0, the last unit is picked.
                if (maxScore <= (battleStageResultData.m_DamageList[roopVar] + battleStageResultData.m_AttackDamageList[roopVar]))
                {
                    maxScore = (battleStageResultData.m_DamageList[roopVar] + battleStageResultData.m_AttackDamageList[roopVar]);
                    mvpNumber = roopVar;
                }
            }

            // The effect is placed under the MVP's panel at local (50, 50) and drawn with sorting
            // order 2.
            GameObject mvpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_mvp")) as GameObject;
            mvpEffect.transform.SetParent(m_UnitResultUIBehaviourList[mvpNumber].gameObject.transform);
            mvpEffect.transform.localPosition = new Vector3(50f, 50f, 0f);
            mvpEffect.transform.localScale = Vector3.one;
            GameUtility.SetLayer(mvpEffect, LayerType.NotImageEffectUI);
            GameUtility.SetSortingOrder(mvpEffect, 2);

            // If the count-up was skipped, the effect's "Mvp" child is sent straight to its "End"
            // state instead of playing through.
            if (m_ResultSkip)
            {
                var mvpObject = mvpEffect.transform.Find("Mvp").gameObject;
                var anim = mvpObject.GetComponent<Animator>();
                anim.Play("End");
            }
        }


        // Cleared after the MVP check; the coroutine does not read the flag after this point.
        m_ResultSkip = false;

        // 「次のステージへ」「もう一度バトル」的な表示管理
        if (battleStageScene.CurrentQuestType == QuestType.NormalQuest &&
            (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Clear)
            && battleStageScene.BattleStageMaxNumber > battleStageScene.CurrentStageID))
        {
            // Shown only for a normal quest that was cleared and whose current stage ID is below
            // the maximum. Example: with a maximum of 10, stage 9 offers the next stage, but stage
            // 10 shows only m_AgainButton_1.
            m_AgainButton_2.SetActive(true);
            m_NextStageButton.SetActive(true);
        }
        else
        {
            m_AgainButton_1.SetActive(true);
        }

        // Advent and PvP share the map button with the normal quest. Quest types not listed here
        // get no return button.
        switch (battleStageScene.CurrentQuestType)
        {
            case QuestType.DefensiveBattle:
                {
                    m_BackCastleButton.SetActive(true);
                }
                break;
            case QuestType.NormalQuest:
                {
                    m_BackMapButton.SetActive(true);
                }
                break;
            case QuestType.ChallengerOfTower:
                {
                    m_BackBossButton.SetActive(true);
                }
                break;

            case QuestType.Advent:
                {
                    m_BackMapButton.SetActive(true);
                    break;
                }

            case QuestType.PvP:
                {
                    m_BackMapButton.SetActive(true);
                    break;
                }
        }
        // The share button is visible exactly when the Facebook login flag is set.
        m_FBShareButton.SetActive(FacebookManager.Instance.IsLogined);
    }
    
    /// <summary>
    /// 宝箱開封演出を行う際に実行するメソッドです。
    /// </summary>
    EffectBehaviour setupItemChest(Transform parentTransform)
    {
        // The opening effect is created under the chest at unit scale and zero position. The
        // returned EffectBehaviour is kept so a skip can seek it to its end.
        GameObject effectTreasureChestObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_treasure_open") as GameObject);
        effectTreasureChestObject.transform.SetParent(parentTransform);
        effectTreasureChestObject.transform.localScale = Vector3.one;
        effectTreasureChestObject.transform.localPosition = Vector3.zero;
        GameUtility.SetLayer(effectTreasureChestObject, LayerType.NotImageEffectUI);

        return effectTreasureChestObject.GetComponent<EffectBehaviour>();
    }


    /// <summary>
    /// 宝箱開封演出後に召喚されるドロップアイテムの演出を行う際に実行するメソッドです。
    /// </summary>
    EffectBehaviour setupItemEffect(BattleStageDropItem dropItemObject, Transform parentTransform)
    {
        // A null from GetDropItemEffect is passed back and stored in the item-effect list, where
        // the polling loop counts it as already finished.
        EffectBehaviour dropItemEffect = this.GetDropItemEffect(dropItemObject);
        if (null == dropItemEffect)
        {
            return null;
        }

        dropItemEffect.transform.SetParent(parentTransform);
        dropItemEffect.transform.localScale = Vector3.one;
        dropItemEffect.transform.localPosition = Vector3.zero;
        GameUtility.SetLayer(dropItemEffect.gameObject, LayerType.NotImageEffectUI);

        return dropItemEffect;
    }

    /// <summary>
    /// リザルトで、メインカメラにかけているグレーイングをかけるメソッドです。
    /// </summary>
    void SetMainCameraGrayscale()
    {
        if (CameraManager.Instance == null)
        {
            Debug.LogError("CameraManager.Instance == null");
        }

        if (CameraManager.Instance.MainCameraColorCorrectionCurves == null)
        {
            Debug.LogError("CameraManager.Instance.MainCameraColorCorrectionCurves");
        }

        // Enabling the correction curves with saturation 0 renders the main camera in grayscale;
        // ResetMainCameraGrayscale sets it back to 1 and disables them.
        CameraManager.Instance.MainCameraColorCorrectionCurves.enabled = true;
        CameraManager.Instance.MainCameraColorCorrectionCurves.saturation = 0f;
    }

    /// <summary>
    /// リザルト中にかけているメインカメラにグレーイングを解除するメソッドです。
    /// </summary>
    void ResetMainCameraGrayscale()
    {
        (CameraManager.Instance.MainCameraColorCorrectionCurves).enabled = false;
        CameraManager.Instance.MainCameraColorCorrectionCurves.saturation = 1f;
    }

    /// <summary>
    /// フルスクリーンスキップです。
    /// </summary>
    public void ResultSkip()
    {
        // This only sets the flag. Each stage of the result coroutine decides what a skip means
        // for it and clears the flag when the next stage begins.
        m_ResultSkip = true;
    }

    /// <summary>
    /// ドロップアイテムの演出エフェクトを生成して返す処理
    /// </summary>
    EffectBehaviour GetDropItemEffect(BattleStageDropItem dropItemObject)
    {
        // Builds the effect from the drop type. An Item uses either the shard or the obtain
        // prefab, with the item's sprite and count. A Unit uses one of two summon prefabs holding
        // a Spine model. Drop types without a case leave the object null, so null is returned.
        DropItemNumberSetting newNumberSetting = null;
        var itemData = dropItemObject.DropItem;
        GameObject dropItemEffectObject = null;
        switch (itemData.DropItemType)
        {
            case DropItemType.Item:
                {
                    if(dropItemObject.ItemRecord == null)
                    {
                        Debug.LogError("ドロップアイテムアイテム情報が存在しません。[itemtype:" + itemData.item_type + " uid:" + itemData.unique_id  + " master_id:" + itemData.master_id + " level:" +  itemData.level + " rarity:" + itemData.rarity+ "]");
                        break;
                    }
                    // 展開2つ用意されているので、処理を切り替える必要がある。
                    switch (dropItemObject.ItemRecord.ItemEffectType)
                    {
                        // Only VehicleResource items use the shard prefab; every other effect type
                        // falls through to the obtain prefab.
                        case ItemEffectType.VehicleResource: // 乗る物武器系
                            dropItemEffectObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_treasure_shard") as GameObject);
                            break;
                        case ItemEffectType.MaterialVehicleAllCategory01: // 素材装備画面
                        default:
                            // その他のドロップアイテム系
                            dropItemEffectObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_treasure_obtain") as GameObject);
                            break;
                    }

                    if ( dropItemEffectObject == null )
                    {
                        Debug.LogError("ドロップアイテムフェクト作成に失敗 ItemEffectType=" + dropItemObject.ItemRecord.ItemEffectType);
                        break;
                    }
                    var itemSpriteName = dropItemObject.ItemRecord.name;
                    var itemImage = ResourceLoader.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(itemSpriteName);

                    // When the sprite is missing, the break leaves the already created effect in
                    // place. That effect is still returned, with the prefab's own sprite and no
                    // count set.
                    if (itemImage == null)
                    {
                        Debug.LogError("ドロップアイテム アイコンスプライトが存在しません。[itemtype:" + itemData.item_type + " uid:" + itemData.unique_id  + " master_id:" + itemData.master_id + " level:" +  itemData.level + " rarity:" + itemData.rarity+ "]");
                        break;
                    }

                    //ドロップアイテム+解放セットエフェクトのPrefabから、対象のオブジェクトを取ってくる。
                    var itemEffectResource = dropItemEffectObject.transform.Find("Position_Scale/Item").GetComponent<SpriteRenderer>();

                    //Spriteを変更。
                    itemEffectResource.sprite = itemImage;

                    //ドロップ数を設定する。
                    newNumberSetting = dropItemEffectObject.GetComponent<DropItemNumberSetting>();
                    newNumberSetting.NumberSetting(dropItemObject.NumberValue);
                }
                break;

            case DropItemType.Unit:
                {
                    // A master_id of 0 or a missing unit record rejects the drop before anything
                    // is created, so null is returned.
                    if (dropItemObject.DropItem.master_id == 0 || dropItemObject.UnitRecord == null)
                    {
                        Debug.LogError("ドロップアイテムアイテム情報が存在しません。[itemtype:"+ itemData.item_type + " uid:" + itemData.unique_id + " master_id:" + itemData.master_id + " level:" + itemData.level + " rarity:" + itemData.rarity + "]");
                        break;
                    }

                    SkeletonAnimation dropItemSkeltonAnimation = null;
                    GameObject dropItemModelObject = null;
                    TransformSetting dropItemTransformSetting = null;

                    // レアリティ３以上の場合は演出が切り替わる。
                    if (dropItemObject.DropItem.rarity >= 3)
                    {
                        dropItemEffectObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_treasure_summon") as GameObject);
                    }
                    else
                    {
                        dropItemEffectObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_treasure_rarity_summon") as GameObject);
                    }
                    // The effect uses UI sorting order 2 and the model order 3, so the unit draws
                    // over its summon effect.
                    GameUtility.SetSortingLayer(dropItemEffectObject, SortingLayerType.UI, 2);

                    // The Spine prefab is loaded by the unit record's name. Passing false to
                    // SetParent keeps its local transform relative to the effect's mount point.
                    dropItemModelObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Spine/Unit/" + dropItemObject.UnitRecord.name) as GameObject);
                    GameUtility.SetSortingLayer(dropItemModelObject, SortingLayerType.UI, 3);
                    dropItemTransformSetting = dropItemEffectObject.GetComponent<TransformSetting>();
                    dropItemModelObject.transform.SetParent(dropItemTransformSetting.SetTransform, false);

                    dropItemSkeltonAnimation = dropItemModelObject.GetComponent<SkeletonAnimation>();
                    // The model loops its "Move" animation; a unit drop always shows a count of 1.
                    dropItemSkeltonAnimation.AnimationName = "Move";
                    dropItemSkeltonAnimation.loop = true;

                    newNumberSetting = dropItemEffectObject.GetComponent<DropItemNumberSetting>();
                    newNumberSetting.NumberSetting(1);
                }
                break;
        }

        // If no effect object was created, null is returned to the caller.
        if (dropItemEffectObject == null)
        {
            return null;
        }
        return dropItemEffectObject.GetComponent<EffectBehaviour>();
    }
}

/*
 * Drives one node of a battle effect tree for a unit: it waits for the creator's animation cue,
 * spawns the node's object, then each frame moves it, tests it against units, applies impacts and
 * queues child nodes. EffectGenerateCoroutine spawns the object through GenerateEffect. That must
 * finish before EffectMainCoroutine runs, because the control coroutine reads the stored behaviour
 * and object at once. EffectMainCoroutine then steps the control, child-generation and fade-in
 * coroutines together once per frame. These parts share state through fields rather than calls:
 * Spine callbacks set needGenerateEffect and the two exit flags, needDestroy stops the control
 * loop, generateChildrenTaskList carries queued children, and the two running flags tell
 * DestroyCoroutine when both loops are done.
 */
#define XDEBUG_TRACE_ON

using Spine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルエフェクトドライバークラス
/// </summary>
[Serializable]
public class BattleEffectDriver
{
    /// <summary>
    /// エフェクトツリーの自ノード情報
    /// </summary>
    private BattleEffectElementNode effectElementNode;
    /// <summary>生成待ち子エフェクトを格納するデータ構造</summary>
    [Serializable]
    private class GenerateChildrenTask
    {
        /// <summary>今フレーム</summary>
        public float NowFrame;
        /// <summary>開始フレーム</summary>
        public float StartFrame;
        /// <summary>タスク実行列挙子</summary>
        public IEnumerator TaskEnumerator;
    }
    /// <summary>直近の作成者Transform</summary>
    [SerializeField, Tooltip("直近の作成者Transform")]
    private Transform parentCreatorTransform;
    /// <summary>ルート作成者Transform</summary>
    [SerializeField, Tooltip("ルート作成者Transform")]
    private Transform rootCreatorTransform;
    /// <summary>エフェクト本体のGameObject</summary>
    [SerializeField, Tooltip("エフェクト本体のGameObject")]
    private GameObject effectGameObject;
    /// <summary>エフェクト本体のEffectBehaviour</summary>
    [SerializeField, Tooltip("EffectBehaviour")]
    private EffectBehaviour effectBehaviour;
    /// <summary>ルート作成者のUnitInformation</summary>
    [SerializeField, Tooltip("ルート作成者UnitInformation")]
    private UnitInformation rootCreatorUnitInformation;
    /// <summary>ルート作成者のUnitBase</summary>
    [SerializeField, Tooltip("ルート作成者UnitBase")]
    private UnitBase rootCreatorUnitBase;
    /// <summary>ルート作成者のBattleUnit</summary>
    [SerializeField, Tooltip("ルート作成者BattleUnit")]
    private BattleUnit rootCreatorBattleUnit;
    /// <summary>ルート作成者のアニメーションバックアップ</summary>
    [SerializeField, Tooltip("ルート作成者UnitInformation")]
    private UnitAnimationType rootAnimationType;
    /// <summary>ルート作成者Bone</summary>
    [SerializeField, Tooltip("ルート作成者Bone")]
    private Bone rootBone;
    /// <summary>エフェクト生成要求</summary>
    [SerializeField, Tooltip("エフェクト生成要求")]
    private bool needGenerateEffect;
    /// <summary>エフェクト終了要求</summary>
    [SerializeField, Tooltip("エフェクト終了要求")]
    private bool needDestroy;

    /// <summary>スパインアニメーションイベント終了フラグ</summary>
    [SerializeField, Tooltip("スパインアニメーションイベント終了フラグ")]
    private bool exitSpineAnimationEvent;
    /// <summary>スパインアニメーション終了フラグ</summary>
    [SerializeField, Tooltip("スパインアニメーション終了フラグ")]
    private bool exitSpineAnimation;
    /// <summary>エフェクトコントロールコルーチンが実行中か？</summary>
    [SerializeField, Tooltip("エフェクトコントロールコルーチンが実行中か？")]
    private bool runningEffectControlCoroutine = true;
    /// <summary>子エフェクト生成コルーチンが実行中か？</summary>
    [SerializeField, Tooltip("子エフェクト生成コルーチンが実行中か？")]
    private bool runningChildrenGenerateCoroutine = true;
    /// <summary> エフェクトグローバル座標 </summary>
    [SerializeField, Tooltip("エフェクトグローバル座標")]
    private Vector3 effectGlobalPosition = Vector3.zero;
    /// <summary> エフェクトローカル座標 </summary>
    [SerializeField, Tooltip("エフェクトローカル座標")]
    private Vector3 effectLocalPosition = Vector3.zero;
    /// <summary> エフェクトグローバル回転値 </summary>
    [SerializeField, Tooltip("エフェクトグローバル回転値")]
    private Quaternion effectGlobalRotation = Quaternion.identity;
    /// <summary> エフェクトローカル回転値 </summary>
    [SerializeField, Tooltip("エフェクトローカル回転値")]
    private Quaternion effectLocalRotation = Quaternion.identity;
    /// <summary>親エフェクトからの引き継ぎ情報</summary>
    [SerializeField, Tooltip("親エフェクトからの引き継ぎデータ")]
    private BattleEffectTakeoverData takeoverData = BattleEffectTakeoverData.Default;
    /// <summary>生成待ち子エフェクトリスト</summary>
    [SerializeField, Tooltip("生成待ち子エフェクトリスト")]
    private List<GenerateChildrenTask> generateChildrenTaskList = new List<GenerateChildrenTask>();
    /// <summary>一時停止中か</summary>
    [SerializeField, Tooltip("親エフェクトからの引き継ぎデータ")]
    private bool isPause;
    /// <summary>何番目の兄弟か？</summary>
    [SerializeField, Tooltip("何番目の兄弟か？")]
    private int brotherIndex;
    /// <summary>有効か</summary>
    [SerializeField, Tooltip("有効か")]
    private bool isValid;
    /// <summary>エフェクトパラメータ</summary>
    [SerializeField, Tooltip("エフェクトパラメータ")]
    private BattleEffectParameters effectParameters;

    /// <summary>コンストラクタ(生成はCreateInstanceで行う)</summary>
    private BattleEffectDriver()
    {
    }

    /// <summary>ドライバー生成</summary>
    /// <param name="effectElementNode">自身の状態情報</param>
    /// <param name="parentCreatorTransform">直近の作成GameObject</param>
    /// <param name="rootCreatorTransform">作成元のルートGameObject</param>
    /// <param name="parameters">エフェクトパラメータ</param>
    /// <param name="takeoverData">親エフェクトからの引き継ぎデータ</param>
    /// <param name="brotherIndex">兄弟林の何番目か</param>
    /// <returns>生成したバトルエフェクトドライバーインスタンス</returns>
    public static BattleEffectDriver CreateInstance(BattleEffectElementNode effectElementNode, Transform parentCreatorTransform, Transform rootCreatorTransform, BattleEffectParameters parameters = null, BattleEffectTakeoverData? takeoverData = null, int brotherIndex = 0)
    {
        //=============================================================
        // 引数チェック
        //=============================================================
        // BattleEffectElementNode
        if (null == effectElementNode)
        {
            // Each failed check logs an error and returns null instead of a driver.
            // parentCreatorTransform is not checked and may be null, which makes the control loop
            // end a non-independent effect.
            XDebug.LogError("[Effect]エフェクトノードが指定されておりません。");
            return null;
        }
        // Transform
        if (null == rootCreatorTransform)
        {
            XDebug.LogError("[Effect]ルートGameObjectが指定されておりません。");
            return null;
        }
        // UnitInformation
        UnitInformation unitInfo = rootCreatorTransform.GetComponent<UnitInformation>();
        // The root creator must carry both UnitInformation and UnitBase. The BattleUnit is taken
        // from the UnitBase by a cast and stays null when the UnitBase is another kind, which
        // turns off targeting, impacts and effect registration further down.
        if (null == unitInfo)
        {
            XDebug.LogError("[Effect]ルートGameObjectにUnitInforomationコンポーネントが含まれていません。");
            return null;
        }
        // UnitBase
        UnitBase unitBase = rootCreatorTransform.GetComponent<UnitBase>();
        if (null == unitBase)
        {
            XDebug.LogError("[Effect]ルートGameObjectにUnitBaseコンポーネントが含まれていません。");
            return null;
        }


        // 引数情報でバトルエフェクトドライバー作成
        BattleEffectDriver driver = new BattleEffectDriver()
        {
            effectElementNode = effectElementNode,
            parentCreatorTransform = parentCreatorTransform,
            rootCreatorTransform = rootCreatorTransform,
            rootCreatorUnitInformation = unitInfo,
            rootCreatorUnitBase = unitBase,
            rootCreatorBattleUnit = unitBase as BattleUnit,
            takeoverData = takeoverData ?? BattleEffectTakeoverData.Default,
            effectParameters = parameters,
            brotherIndex = brotherIndex,
            isValid = true,
        };


        return driver;
    }



    /// <summary>最近接ターゲットを探す要約ソート順数</summary>
    private static readonly BattleEffectFindUnits.InvolveSortMethod[] NearTargetFindInvolveSortMethodArray =
    {
        BattleEffectInvolveSortMethods.SortNear,
    };

    /// <summary>エフェクトジェネレートコルーチン</summary>
    /// <returns>列挙子</returns>
    public IEnumerator EffectGenerateCoroutine()
    {
        // Spawn phase: it optionally plays a unit animation and waits for its Spine event, waits
        // the effect start delay, calls GenerateEffect, and then keeps running until the animation
        // has completed and its event has fired. CheckCommonBreak is polled in every wait, so an
        // interruption before the spawn ends the coroutine without spawning anything.
        float waitFrame = 0.0f;
        BattleEffectElement effectElement = effectElementNode.Current;


        if (UnitAnimationType.None != effectElement.UnitAnimationType)
        {
            // エフェクト演出開始指定時間まで待機する
            waitFrame = effectElement.UnitAnimationStartTime * SingletonMonoBehaviour<GameSystem>.Instance.FrameRate;
            // The delay is in seconds and is scaled by the game's frame rate, then counted down by
            // the game and Unity time scales each frame. For example, 0.5 s at 60 gives 30, which
            // takes 30 frames at scale 1 and 60 frames at scale 0.5.
            while (waitFrame > 0.0f)
            {
                waitFrame -= SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                yield return null;

                // 強制中断
                if (CheckCommonBreak())
                {
                    yield break;
                }
            }
            // ユニット演出発効
            rootCreatorUnitBase.AnimationPlay(effectElement.UnitAnimationType, false);
            // SpineAnimationイベント終了検出
            rootCreatorUnitBase.SkeletonAnimation.state.Event += OnTriggerSpineEvent;

            // Spineアニメーションの終了を検出する
            rootCreatorUnitBase.SkeletonAnimation.state.Complete += OnCompleteSpineEvent;

            // 指定フレームで発効要求が立つのを待つ処理
            while (true)
            {
                // 強制中断
                if (CheckCommonBreak())
                {
                    yield break;
                }
                // 発効要求
                if (true == needGenerateEffect)
                {
                    // needGenerateEffect is raised by OnTriggerSpineEvent on the first Spine
                    // event, or by OnCompleteSpineEvent when the animation ends without one. This
                    // loop therefore ends at the event frame, or at the animation's end if no
                    // event came.
                    break;
                }
                yield return null;
            }
        }
        else
        {
            // With no unit animation there are no Spine callbacks to set these flags, so both are
            // marked done here; otherwise the final wait loop below would never end.
            exitSpineAnimation = true;
            exitSpineAnimationEvent = true;
        }


        // エフェクト登場時間まで待機する
        waitFrame = effectElement.EffectStartTime * Application.targetFrameRate;
        // This delay is scaled by Application.targetFrameRate, not the game frame rate. A zero or
        // negative target rate makes the product non-positive, so the loop is skipped and the
        // effect appears at once. Example: EffectStartTime 0.2 at a target of 60 gives 12 frames
        // at scale 1.
        while (waitFrame > 0.0f)
        {
            // 強制中断
            if (CheckCommonBreak())
            {
                yield break;
            }
            waitFrame -= SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
            yield return null;
        }

        // エフェクト発効
        GenerateEffect();

        // アニメーションの終了・エフェクトアニメーションイベントの消滅を検出する
        while (true)
        {
            // 強制中断
            if (CheckCommonBreak())
            {
                yield break;
            }
            // アニメーション終了検出とイベントの消滅を検出
            if ((true == exitSpineAnimation) &&
                (true == exitSpineAnimationEvent))
            {
                // The coroutine finishes only after both the animation's end and its event have
                // been seen, or on a common break. This wait runs whether or not GenerateEffect
                // spawned anything.
                break;
            }
            yield return null;
        }
    }

    /// <summary>エフェクト発効</summary>
    /// <returns>発効した場合にtrueを返す</returns>
    private bool GenerateEffect()
    {
        //=============================================================
        // エフェクトを発行し、ドライバーを繋げてからposition等の数値を反映させる
        //=============================================================
        bool useGenerated = false;
        // Builds the effect object and wires it to this driver. It instantiates the prefab or an
        // empty object, lists it with the creator, registers this driver on its EffectBehaviour,
        // parents it beside the creator, picks the sorting layer and order, then places and
        // mirrors it. Only when an EffectBehaviour is found are the object and behaviour stored in
        // the fields the control coroutine reads, and the return value reports that.
        BattleEffectElement effectElement = effectElementNode.Current;


        //=============================================================
        // エフェクト発効処理
        //=============================================================
        // エフェクトPrefab指定があるか？
        GameObject rootEffectGameObject = null;
        // This local hides the field of the same name; the field is assigned only at the end, once
        // setup has succeeded.
        EffectBehaviour effectBehaviour = null;
        bool emptyPrefabFlag = false;
        if (null != effectElement.Prefab)
        {
            // Instanciateします
            rootEffectGameObject = UnityEngine.Object.Instantiate(effectElement.Prefab);
        }
        else
        {
            // Insutanciateのエフェクトがない場合は空のGameObjectを作ってあげる
            rootEffectGameObject = new GameObject("EffectNode", new Type[] { typeof(EffectBehaviour) });
            // An element without a prefab still gets an object carrying EffectBehaviour, so
            // timing, hit tests and children work with nothing drawn. The flag lets its lifetime
            // become the play time below.
            emptyPrefabFlag = true;
        }


        //=============================================================
        // エフェクトドライバー情報セットアップ
        //=============================================================
        bool successGenertedEffect = false;
        if (null != rootEffectGameObject)
        {
            // A creator that is not a BattleUnit keeps no effect list, so its effects are not
            // registered and OnDestroy has nothing to remove.
            if ((null != rootCreatorBattleUnit))
            {
                // 戦闘ユニットが生成したエフェクトを登録しておく
                rootCreatorBattleUnit.CreateEffectList.Add(rootEffectGameObject);
            }

            effectBehaviour = rootEffectGameObject.GetComponent<EffectBehaviour>();
            if (null != effectBehaviour)
            {
                effectBehaviour.RegisterEffectDriver(this);

                // 空のオブジェクトの場合はplaytimeをそのままエフェクト存続時間に使ってしまう。
                if (emptyPrefabFlag && (0.0f < effectElement.EffectLifeTime))
                {
                    // Only for the empty object and only with a positive lifetime is the element's
                    // lifetime written as the behaviour's play time; a prefab keeps its own play
                    // time.
                    effectBehaviour.m_PlayTime = effectElement.EffectLifeTime;
                }

                // After the sound name is copied, the object is made a sibling of the creator
                // under the creator's parent, so the creator's local coordinates and the effect's
                // share one space; the local values are overwritten below.
                effectBehaviour.m_SE_Name = effectElement.SEName;

                // エフェクトが生成できたので現在の親Transformの情報を反映します
                rootEffectGameObject.transform.SetParent(rootCreatorTransform.parent, false);

                // ==============================================================
                // 表示優先順位(Sorting Layer)指定設定
                // ==============================================================
                SortingLayerType sortingLayerType = SortingLayerType.Game;
                // The default Game-layer order puts lower units in front: order = Screen.height
                // minus the creator's local y. On a 720-pixel screen a creator at y 100 gets 620
                // and one at y 300 gets 420. An unknown priority type keeps this value.
                int sortingOrder = Screen.height - (int)rootCreatorTransform.localPosition.y;
                switch (effectElement.DrawPriorityType)
                {
                    // Foreground and Background drop the height rule and use the offset alone as
                    // the order within the Effect or Background layer.
                    case BattleEffectDrawPriorityType.Foreground:
                        // 前面指定
                        sortingLayerType = SortingLayerType.Effect;
                        // フォアグラウンドオフセットを指定してあげる
                        sortingOrder = effectElement.DrawPriorityOffset;
                        break;
                    case BattleEffectDrawPriorityType.Background:
                        // 背面指定
                        sortingLayerType = SortingLayerType.Background;
                        // バックグラウンドオフセットを指定してあげる
                        sortingOrder = effectElement.DrawPriorityOffset;
                        break;
                    // Relative mode adds the offset to the height rule, e.g. 620 + 5 = 625. If the
                    // element's takeover set has the matching bits, the parent's layer and order
                    // from the takeover data replace these values, and the order replaces the
                    // offset sum entirely.
                    case BattleEffectDrawPriorityType.RelativeToTheParent:
                        sortingLayerType = SortingLayerType.Game;
                        sortingOrder = Screen.height - (int)rootCreatorTransform.localPosition.y + effectElement.DrawPriorityOffset;
                        // Sortingステータスを自分の親から引き継ぐ
                        if (0 != GameUtilityS.SamplingBit((int)effectElement.TakeoverTypeSet, (int)BattleEffectTakeoverType.SortingLayerType))
                        {
                            // Sorting Layer を引き受ける
                            sortingLayerType = takeoverData.SortingLayerType;
                        }
                        if (0 != GameUtilityS.SamplingBit((int)effectElement.TakeoverTypeSet, (int)BattleEffectTakeoverType.SortingOrder))
                        {
                            // Sorting Orderを引き受ける
                            sortingOrder = takeoverData.SortingOrder;
                        }
                        break;
                    default:
                        // 設定が不定だった場合は生成元最前面に配置する。
                        break;
                }

                // エフェクトドライバーのポジション情報反映
                UpdateGlobalPosition();
                // UpdateGlobalPosition has just recomputed the global part from the creator, bone
                // or camera. EffectPosition and EffectRotation now combine it with whatever local
                // offset and rotation are already stored.
                Vector3 pos = EffectPosition;
                Quaternion rot = EffectRotation;
                float flipX = FlipX;
                rootEffectGameObject.transform.localPosition = pos;
                rootEffectGameObject.transform.localRotation = rot;
                rootEffectGameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                // A negative FlipX means the creator faces the other way. The transform rotation
                // already includes a 180° turn about Y from UpdateGlobalPosition, and the particle
                // textures and start rotations are mirrored here as well.
                if (0f > flipX)
                {
                    List<ParticleSystem> particleSytsemList = effectBehaviour.ParticleSystemList;
                    int particleSytsemCount = particleSytsemList.Count;
                    for (int particleSystemIndex = 0; particleSystemIndex < particleSytsemCount; particleSystemIndex++)
                    {
                        ParticleSystem particle = particleSytsemList[particleSystemIndex];
                        ParticleSystemRenderer particleRenderer = particle.GetComponent<ParticleSystemRenderer>();
                        if (particleRenderer && null != particleRenderer.material.mainTexture)
                        {
                            Vector2 scale = particleRenderer.material.mainTextureScale;
                            Vector2 offset = particleRenderer.material.mainTextureOffset;
                            // Negating the U scale and shifting the offset by the old scale reads
                            // the same texture range backwards: scale 1, offset 0 becomes scale
                            // −1, offset 1, so u 0..1 now samples the texture from 1 to 0.
                            particleRenderer.material.mainTextureScale = new Vector2(-scale.x, scale.y);
                            particleRenderer.material.mainTextureOffset = new Vector2(scale.x + offset.x, offset.y);
                        }
                        // The start rotation is negated for every particle system in the list,
                        // including those whose renderer has no texture.
                        particle.startRotation *= -1.0f;
                    }
                }

                // The chosen layer and order are applied through the behaviour; the control
                // coroutine reads them back from it and hands them to children in the takeover
                // data.
                effectBehaviour.SetSortingLayer(sortingLayerType, sortingOrder);
            }
            successGenertedEffect = (null != effectBehaviour);
        }

        if (successGenertedEffect)
        {
            effectGameObject = rootEffectGameObject;
            this.effectBehaviour = effectBehaviour;
            useGenerated = true;
        }
        return useGenerated;
    }

    /// <summary> ポーズ指定 </summary>
    /// <param name="isPause">一時停止要求</param>
    public void Pause(bool isPause)
    {
        // Pause only affects the control loop, which skips all work and stops counting its
        // lifetime while set. A destroy request is still honoured, and the child-generation and
        // fade-in coroutines keep running.
        this.isPause = isPause;
    }

    /// <summary> エフェクト挙動処理メインコルーチン  </summary>
    /// <returns></returns>
    public IEnumerator EffectMainCoroutine()
    {
        // Creates the three sub-coroutines once and advances each by one step per frame, in this
        // order, so a child queued by the control step with no start delay is stepped in the same
        // frame. The loop never ends on its own and ignores the MoveNext results.
        IEnumerator effectControl = EffectControlCoroutine();
        IEnumerator childGenerater = ChildrenGenerateCoroutine();
        IEnumerator fadeIn = FadeInCoroutine();
        while (true)
        {
            effectControl.MoveNext();
            childGenerater.MoveNext();
            fadeIn.MoveNext();
            yield return null;
        }
    }

    /// <summary>
    /// エフェクト挙動処理コルーチン
    /// </summary>
    /// <returns>列挙子</returns>
    private IEnumerator EffectControlCoroutine()
    {
        // Main behaviour of a spawned effect. It picks a target side and, for targeted control
        // types, one move target. Each frame it updates the position, runs the move and
        // screen-shake coroutines, builds a collision rectangle, and impacts each unit on the
        // frame it enters. It ends on a destroy request, lifetime expiry, loss of a
        // non-independent parent, hitting the move target or running out of durability, then
        // queues Destroyed children and asks the object to destroy itself.
        BattleEffectElement effectElement = effectElementNode.Current;
        EffectBehaviour effectBehaviour = this.effectBehaviour;

        int durabilityCount = effectElement.DurabilityCount;

        UnitBase moveTarget = null;
        UnitInformation moveTargetUnitInformation = null;
        Friend_or_Foe effectTargetFriend_or_Foe = Friend_or_Foe.None;
        // Both timers are converted from seconds to frames with the target frame rate and counted
        // down by the time scales; e.g. a 2-second lifetime at 60 is 120 frames at scale 1.
        float effectTargetsClearInterval = effectElement.EffectTargetsClearInterval * Application.targetFrameRate;
        float lifeTime = effectElement.EffectLifeTime * Application.targetFrameRate;
        BattleEffectCollisionType effectRangeType = effectElement.EffectCollisionType;
        UnitBase targetsLeaveUnit = null;
        BattleEffectGenerateTimming genChildrenTimming = effectElement.GenChildrenTimming;
        SortingLayerType sortingLayerType = effectBehaviour.SortingLayerType;
        int sortingOrder = effectBehaviour.SortingOrder;

        BattleStageScene battleStageScene = SceneBase.GetInstance<BattleStageScene>();
        // Outside the survive-time and defeat-portal missions, the enemy summoner is handed to
        // every unit search as the unit to leave out.
        if (null != battleStageScene)
        {
            // 生存ミッション・ポータル破壊ミッション以外の場合
            if (BattleStageSceneMissionType.MissionSurviveTime != battleStageScene.BattleStageSceneMissionType &&
                BattleStageSceneMissionType.MissionDefeatPortal != battleStageScene.BattleStageSceneMissionType)
            {
                // 標的からサモナーユニットを除外する
                targetsLeaveUnit = battleStageScene.EnemySummonerUnit;
            }
        }
        runningEffectControlCoroutine = true;

        // サーチ元データは自身のオーナーから取得する
        bool findFromBattleUnitList = (null != rootCreatorBattleUnit);

        // 自ユニットからターゲットを探すの関数を取得しておく
        var getInvolveUnits = BattleEffectFindUnits.GetInvolveUnitsMethod(findFromBattleUnitList);
        // Without a BattleUnit creator, the control coroutine ends here and never calls
        // DestroyRequest: the effect ends at its play time.
        if (false == findFromBattleUnitList)
        {
            // unitListを完走しない
            runningEffectControlCoroutine = false;
            yield break;
        }


        //=============================================================
        // エフェクトの種類(toターゲットなど)によって情報を整理します
        //=============================================================
        // エフェクト範囲情報の整理
        switch (effectRangeType)
        {
            // A ParameterRange with zero size or an ObjectsRange without a rect transform has
            // nothing to test against, so both fall back to None. Such effects still move and
            // expire but never hit.
            case BattleEffectCollisionType.ParameterRange:
                // サイズ設定が無いのなら判定無しに切り替えてあげる。
                if (Vector2.zero == effectElement.EffectCollisionRect.size)
                {
                    effectRangeType = BattleEffectCollisionType.None;
                }
                break;
            case BattleEffectCollisionType.ObjectsRange:
                if (null == effectBehaviour.EffectRectTransform)
                {
                    effectRangeType = BattleEffectCollisionType.None;
                }
                break;
            default:
                break;
        }

        if (findFromBattleUnitList)
        {
            // Friend targets the creator's own side. Enemy targets Enemy for a Player creator and
            // Player for any other side, so a creator whose side is None aims at Player. Other
            // target types leave the side as None.
            switch (effectElement.EffectTargetType)
            {
                case BattleEffectTargetType.Friend:
                    effectTargetFriend_or_Foe = rootCreatorBattleUnit.Friend_or_Foe;
                    break;
                case BattleEffectTargetType.Enemy:
                    effectTargetFriend_or_Foe =
                        (rootCreatorBattleUnit.Friend_or_Foe == Friend_or_Foe.Player) ?
                        Friend_or_Foe.Enemy : Friend_or_Foe.Player;
                    break;
                default:
                    break;
            }
        }

        List<UnitBase> bufferSearchUnitList = new List<UnitBase>(32);
        IEnumerator moveCoroutines = null;
        // コントロールタイプによって、呼び出すコルーチン処理を変更します(動作準備)
        if (BattleControlType.Normal != effectElement.ControlType)
        {
            // Targeted control types search the whole stage once, at start, for a move target. The
            // element's priority list becomes one sort method per entry in the same order, with
            // unknown priorities mapped to SortNone; a null or empty list passes null.
            Rect collisionRect = BattleEffectUtilities.GetStageAreaRect();
            BattleEffectFindUnits.InvolveSortMethod[] involveSortMethodArray = null;
            BattleTargetPriorityType[] targetPriorityTypeArray = effectElement.TargetPriorityTypeArray;
            if (null != targetPriorityTypeArray)
            {
                int targetPriorityTypeArrayLength = targetPriorityTypeArray.Length;
                if (0 < targetPriorityTypeArrayLength)
                {
                    involveSortMethodArray = new BattleEffectFindUnits.InvolveSortMethod[targetPriorityTypeArrayLength];
                    for (int priorityCount = 0; priorityCount < targetPriorityTypeArrayLength; priorityCount++)
                    {
                        switch (targetPriorityTypeArray[priorityCount])
                        {
                            case BattleTargetPriorityType.Near:
                                involveSortMethodArray[priorityCount] = BattleEffectInvolveSortMethods.SortNear;
                                break;
                            case BattleTargetPriorityType.Flight:
                                involveSortMethodArray[priorityCount] = BattleEffectInvolveSortMethods.SortFlight;
                                break;
                            case BattleTargetPriorityType.Strong:
                                involveSortMethodArray[priorityCount] = BattleEffectInvolveSortMethods.SortStrong;
                                break;
                            default:
                                involveSortMethodArray[priorityCount] = BattleEffectInvolveSortMethods.SortNone;
                                break;
                        }
                    }
                }
            }

            // The search is centred on the creator, with the horizontal distance to its attack
            // point as the second argument. The first unit returned becomes the move target; with
            // none it stays null and the move coroutine is given null.
            List<UnitBase> foundUnitList = getInvolveUnits(
                rootCreatorUnitBase.transform.localPosition,
                rootCreatorUnitInformation.AttackPointPosition.x - rootCreatorUnitBase.transform.localPosition.x,
                targetsLeaveUnit,
                effectTargetFriend_or_Foe, UnitTargetCoordType.Center,
                collisionRect, involveSortMethodArray, bufferSearchUnitList);

            if (0 != foundUnitList.Count)
            {
                moveTarget = foundUnitList[0];
            }
            if (null != moveTarget)
            {
                moveTargetUnitInformation = moveTarget.GetComponent<UnitInformation>();
            }

            // StraightToTargetWithoutBroken flies like StraightToTarget but forgets the target
            // afterwards, so hitting it does not end the effect and hits come from the general
            // search. Control types not listed here leave moveCoroutines null and fall back to
            // Normal below.
            switch (effectElement.ControlType)
            {
                case BattleControlType.ArchToTarget:
                    moveCoroutines = BattleEffectMoveCoroutines.ArchToTarget(moveTarget, this);
                    break;
                case BattleControlType.StraightToTarget:
                    moveCoroutines = BattleEffectMoveCoroutines.StraightToTarget(moveTarget, this);
                    break;
                case BattleControlType.Homing:
                    moveCoroutines = BattleEffectMoveCoroutines.Homing(moveTarget, this);
                    break;
                case BattleControlType.StraightToTargetWithoutBroken:
                    moveCoroutines = BattleEffectMoveCoroutines.StraightToTarget(moveTarget, this);
                    moveTarget = null;
                    moveTargetUnitInformation = null;
                    break;
            }
        }
        if (null == moveCoroutines)
        {
            // 該当する移動制御が無い場合は通常移動
            moveCoroutines = BattleEffectMoveCoroutines.Normal(this);
        }

        // 画面上下振られコルーチン
        IEnumerator shakeCoroutines = BattleEffectScreenShakeCoroutines.VerticalShake(this);
        // Immediately-timing children are queued before the first frame, with the current position
        // passed for both position arguments; Hit children later pass the hit point as the second
        // one.
        GenerateChildren(BattleEffectGenerateTimming.Immediately, genChildrenTimming, new BattleEffectTakeoverData(EffectPosition, EffectRotation, EffectPosition, sortingLayerType, sortingOrder));

        // 有効範囲(ワーキングエリアを作る)
        Rect workingRect = BattleEffectUtilities.GetStageAreaRect();
        // The working area is the stage rectangle with width and height scaled by 1.3. Setting
        // Rect.size keeps the minimum corner, so it grows toward larger x and y, e.g. 0,0,1000,500
        // becomes 0,0,1300,650.
        workingRect.size = workingRect.size * 1.3f;

        bool mainLoopAlive = true;
        // The two sets are swapped each frame. Current holds the units found on the previous
        // frame, and next collects this frame's. A unit is impacted only when adding it to current
        // succeeds, which is the first frame of a continuous stay in range.
        HashSet<UnitBase>[] unitHashSetBuffer = { new HashSet<UnitBase>(), new HashSet<UnitBase>() };
        HashSet<UnitBase> currentEffectUnitHashSet = unitHashSetBuffer[0];
        HashSet<UnitBase> nextEffectUnitHashSet = unitHashSetBuffer[1];
        while (mainLoopAlive)
        {
            yield return null;
            // The destroy request is checked before pause, so ForceExit and DestroyCoroutine still
            // end a paused effect. The check follows the yield, so a request set during a frame
            // takes effect on the next one.
            if (true == needDestroy)
            {
                break;
            }

            if (true == isPause)
            {
                // 休止要求が立ってる時はフレーム時間の加算処理を全然行わないし、何もしない、まるで休止中
                continue;
            }

            // 時間の減算処理
            if (0.0f < effectElement.EffectLifeTime)
            {
                // Lifetime counts only when the element's value is positive; zero or less means
                // the effect lives until another end condition.
                lifeTime -= SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                if (lifeTime <= 0.0f)
                {
                    break;
                }
            }

            // オーナーが消えていたら消します
            if (!effectElement.IsIndependence && (null == parentCreatorTransform))
            {
                // 独立していないエフェクトは生成元がいなくなったら消す。
                break;
            }

            // Following effects re-read the creator, bone or camera every frame. Others keep the
            // global position from spawn and move only through the local part, since the global
            // setter is private to this class.
            if (effectElement.IsParentFollow)
            {
                UpdateGlobalPosition();
            }

            // 移動コルーチンを回す。
            moveCoroutines.MoveNext();

            //　画面振られコルーチン
            shakeCoroutines.MoveNext();

            // グローバル回転値、ローカル回転値反映
            Quaternion synthesizeRotation = EffectGlobalRotation;
            // Without FluidRotation the object shows only the global rotation and drops the local
            // one; the takeover data for children still uses the full EffectRotation.
            if (true == effectElement.FluidRotation)
            {
                synthesizeRotation = synthesizeRotation * EffectLocalRotaiton;
            }

            // エフェクトに座標と移動値を反映させます
            effectGameObject.transform.localPosition = EffectPosition;
            effectGameObject.transform.localRotation = synthesizeRotation;

            // 当たり判定が無い場合は次のフレームへ
            if (BattleEffectCollisionType.None == effectRangeType)
            {
                // Effects without collision stop here each frame, so they never impact units or
                // queue Hit children.
                continue;
            }

            // 作って使う
            List<UnitBase> effectTargets = bufferSearchUnitList;
            // The same list object is cleared and passed to each search, and the result is read
            // before the next search runs.
            effectTargets.Clear();

            // 衝突判定領域を作成する
            Rect collisionRect = new Rect();
            // ParameterRange and ObjectsRange place a local rectangle at the effect position,
            // mirrored by FlipX. Screen and All cover the visible screen or the whole stage and
            // are exempt from the working-area test.
            bool checkWorkingRect = true;
            switch (effectRangeType)
            {
                case BattleEffectCollisionType.ParameterRange:
                    collisionRect = BattleEffectUtilities.CalcCollisionRect(EffectPosition, effectElement.EffectCollisionRect, FlipX);
                    break;
                case BattleEffectCollisionType.ObjectsRange:
                    Rect localRect = new Rect(effectBehaviour.EffectRectTransform.rect);
                    // The rect is relative to the rect transform's own pivot, so its local
                    // position is added to bring the rectangle into the effect's space before
                    // CalcCollisionRect places it at EffectPosition.
                    localRect.center += new Vector2(effectBehaviour.EffectRectTransform.localPosition.x, effectBehaviour.EffectRectTransform.localPosition.y);
                    collisionRect = BattleEffectUtilities.CalcCollisionRect(EffectPosition, localRect, FlipX);
                    break;
                case BattleEffectCollisionType.Screen:
                    collisionRect = BattleEffectUtilities.GetWorldScreenAreaRect();
                    checkWorkingRect = false;
                    break;
                case BattleEffectCollisionType.All:
                default:
                    // マップを網羅することで実質フィールドに存在する相手を網羅したようにする。
                    collisionRect = BattleEffectUtilities.GetStageAreaRect();
                    checkWorkingRect = false;
                    break;
            }
            if (checkWorkingRect && !workingRect.Overlaps(collisionRect))
            {
                // Leaving the working area only sets the destroy flag. Hits in this frame are
                // still processed, and the loop ends at the next frame's check.
                needDestroy = true;
            }

            // サーチできた相手で反応範囲に入った相手がターゲット
            if ((null != moveTargetUnitInformation) && (BattleSimultaneousEffectType.Solo == effectElement.SimultaneousEffectType))
            {
                // 対象が1つで、ターゲット指定が1台1指定の場合は、直接座標参照
                Rect targetRect = BattleEffectUtilities.CalcCollisionRect(
                    moveTargetUnitInformation.transform.localPosition + moveTargetUnitInformation.CenterRectTransform.localPosition,
                    moveTargetUnitInformation.CenterRectTransform.rect,
                    moveTargetUnitInformation.transform.localScale.x);
                // A Solo effect with a move target tests only that unit: its centre rectangle is
                // placed at its position plus the centre offset and mirrored by its x scale.
                // Otherwise every unit of the target side inside the collision area is searched,
                // sorted nearest first, with zero as the second argument.
                if (targetRect.Overlaps(collisionRect))
                {
                    effectTargets.Add(moveTarget);
                }
            }
            else
            {
                // 相手がたくさんいた場合はフィルタにかける
                effectTargets = getInvolveUnits(
                    rootCreatorUnitBase.transform.localPosition,
                    0.0f, targetsLeaveUnit,
                    effectTargetFriend_or_Foe, effectElement.TargetCoordType,
                    collisionRect, NearTargetFindInvolveSortMethodArray, bufferSearchUnitList);
            }


            // ターゲットのクリア間隔が存在する場合はその間隔で抽出対象残リストをクリア。
            if (0.0f < effectElement.EffectTargetsClearInterval)
            {
                // With a positive clear interval, current is emptied every interval, so units
                // still inside the area are impacted again. For example, 0.5 s at 60 is 30 frames,
                // giving a hit every 30 frames while a unit stays in range.
                effectTargetsClearInterval -= SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                if (0 >= effectTargetsClearInterval)
                {
                    effectTargetsClearInterval = effectElement.EffectTargetsClearInterval * Application.targetFrameRate;
                    currentEffectUnitHashSet.Clear();
                }
            }


            // フィルタで抽出された相手に対して、ターゲットと認識しているリストを更新
            int effectTargetsLength = effectTargets.Count;
            // Every found unit is recorded in next before any filter. A dead unit, or one that was
            // missed or shielded, therefore counts as present on the next frame and is not retried
            // until it leaves the area or the set is cleared.
            for (int targetIndex = 0; targetIndex < effectTargetsLength; targetIndex++)
            {
                // 抽出対象に現在抽出された対象を追加
                nextEffectUnitHashSet.Add(effectTargets[targetIndex]);

                // 現在の抽出対象に今抽出された対象を追加
                if (!currentEffectUnitHashSet.Add(effectTargets[targetIndex]))
                {
                    continue;
                }

                // ダメージを加えずにイベントを扱いたい等もあります。
                if (ImpactType.None == effectElement.DamageImpactType)
                {
                    // With no damage impact type, units are still tracked but nothing is applied
                    // and no Hit children are queued.
                    continue;
                }

                // The cast relies on the search returning BattleUnits; this point is reached only
                // with a BattleUnit creator.
                BattleUnit targetBU = (BattleUnit)effectTargets[targetIndex];

                // 死んでるのはターゲットじゃない
                if (targetBU.UnitActionType == UnitActionType.Die)
                {
                    continue;
                }

                // ターゲットに衝撃を与える(数値計算とか置換やらくる)
                if (!Impact(targetBU))
                {
                    // Impact returns false for None, Neglect, Miss and Shield results; then no Hit
                    // children are queued and no durability is spent.
                    continue;
                }

                // イベント発動タイミングに衝突と指定されているのなら発動要求を行う
                Vector3 hitPos = BattleEffectUtilities.GetUnitCollisionPos(effectTargets[targetIndex].GetComponent<UnitInformation>(), effectElement.TargetCoordType);
                // Hit children get the unit's collision point for the element's coordinate type as
                // the second position in their takeover data.
                GenerateChildren(BattleEffectGenerateTimming.Hit, genChildrenTimming, new BattleEffectTakeoverData(EffectPosition, EffectRotation, hitPos, sortingLayerType, sortingOrder));


                // Hitting the unit this effect was aimed at ends the effect. The Destroyed child
                // timing bit is cleared first, so the Destroyed generation that follows does not
                // also fire for it.
                if (
                    (null != moveTarget)
                    && (effectTargets[targetIndex] == moveTarget)
                    )
                {
                    // ターゲットを見つけて攻撃する系の場合はターゲットに攻撃したらエフェクトを終了させる処理を行います。
                    mainLoopAlive = false;
                    // 追尾攻撃系では衝突後に何かを出すと微妙な絵になったので出さないことにした。
                    genChildrenTimming &= ~BattleEffectGenerateTimming.Destroyed;
                    break;
                }

                // 耐久回数が存在する場合はあたり無しでもデクリメントをかける
                if (0 < effectElement.DurabilityCount)
                {
                    // Durability counts successful impacts, not frames: with DurabilityCount 3,
                    // the third impacted unit ends the loop and any units after it in this frame's
                    // list are skipped. A count of zero or less means unlimited.
                    durabilityCount--;
                    if (0 >= durabilityCount)
                    {
                        mainLoopAlive = false;
                        break;
                    }
                }
            }

            // 作って使う
            var tmpUnitHashSet = currentEffectUnitHashSet;
            // The swap makes this frame's found set the new current and reuses the old one,
            // cleared, as next; the two sets are never reallocated.
            tmpUnitHashSet.Clear();
            currentEffectUnitHashSet = nextEffectUnitHashSet;
            nextEffectUnitHashSet = tmpUnitHashSet;
        }

        // Destroyed children are queued on every exit from the loop unless that bit was removed
        // after hitting the move target. The child coroutine keeps running until that task is
        // done, even after this coroutine has finished.
        GenerateChildren(BattleEffectGenerateTimming.Destroyed, genChildrenTimming, new BattleEffectTakeoverData(EffectPosition, EffectRotation, EffectPosition, sortingLayerType, sortingOrder));

        // コルーチン終了
        runningEffectControlCoroutine = false;


        // エフェクト消えます
        effectBehaviour.DestroyRequest();
    }


    /// <summary>
    /// ドライバーへのメッセージ処理
    /// </summary>
    /// <param name="message">メッセージ</param>
    public void SendMessage(BattleEffectDriveMessage message)
    {
        // ForceExit only raises the flag the control loop checks each frame. ArriveTheTarget
        // queues the matching children at once, using the current position and the sorting now on
        // the behaviour. Other messages are ignored.
        BattleEffectElement effectElement = EffectElement;
        switch (message)
        {
            case BattleEffectDriveMessage.ForceExit:
                // 強制退場指令
                needDestroy = true;
                break;
            case BattleEffectDriveMessage.ArriveTheTarget:
                // ターゲット到着のタイミング制御をかける
                GenerateChildren(BattleEffectGenerateTimming.ArriveTheTarget, effectElement.GenChildrenTimming, new BattleEffectTakeoverData(EffectPosition, EffectRotation, EffectPosition, effectBehaviour.SortingLayerType, effectBehaviour.SortingOrder));
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// 衝撃を与えます
    /// </summary>
    /// <param name="targetBU">対象ユニット</param>
    /// <returns>衝撃を与えられたらtrueを返却する</returns>
    private bool Impact(BattleUnit targetBU)
    {
        // Passes the element's damage and abnormal-state settings to the creator's Impact and
        // reduces its result to yes or no. Miss and Shield also spawn a marker at the target. Only
        // results other than None, Neglect, Miss and Shield count as a hit.
        BattleEffectElement effectElement = EffectElement;
        bool useImpact = false;
        HitJudgmentType hitResult = rootCreatorBattleUnit.Impact(targetBU,
            effectElement.DamageImpactType,
            effectElement.AbnormalStateType,
            effectElement.DamageCalculationType,
            effectElement.DamageNumber,
            effectElement.DamageNumberScale,
            effectElement.AbnormalContinuationTime,
            effectElement.AbnormalEffectIntervalTime,
            effectElement.AbnormalNumberScale,
            effectElement.AbnormalDamageCalculationType,
            effectElement.AbnormalProbability);

        switch (hitResult)
        {
            // 何もしない
            case HitJudgmentType.Neglect:
            case HitJudgmentType.None: break;
            // MISS
            case HitJudgmentType.Miss:
                // "MISSエフェクト生成"
                GameObject missEffectGameObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_miss")) as GameObject;
                // The MISS marker goes on the number canvas, at the target's position plus the
                // bone named ctrl_top, on the NumberEffect layer.
                missEffectGameObject.transform.SetParent(BattleStageScene.BattleStageSceneInstance.NumberEffectCanvas.transform);
                missEffectGameObject.transform.localScale = Vector3.one;
                missEffectGameObject.transform.localPosition = targetBU.transform.localPosition + targetBU.GetBonePosition("ctrl_top");
                GameUtility.SetSortingLayer(missEffectGameObject, SortingLayerType.NumberEffect);
                break;
            case HitJudgmentType.Shield:
                GameObject diableEffectGameObject = GameObject.Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_projectile_delete")) as GameObject;
                diableEffectGameObject.transform.SetParent(BattleStageScene.BattleStageSceneInstance.UnitCanvas.transform);
                diableEffectGameObject.transform.localScale = Vector3.one;
                diableEffectGameObject.transform.localPosition = targetBU.transform.localPosition + targetBU.GetBonePosition("ctrl_center");
                // The Shield marker sorts like units: Screen.height + 1 − (y + 1) equals
                // Screen.height − y, so at height 720 and y 100 it gets 620, the same order a
                // creator at that height gets.
                GameUtility.SetSortingLayer(diableEffectGameObject, SortingLayerType.Game, Screen.height + 1 + (int)-(diableEffectGameObject.transform.localPosition.y + 1));
                // ドームをヒットさせた際のエフェクト
                AudioPlayer.PlaySe2D("SFX_gimmick_dome_hit", "Se2D");
                break;

            default:
                // ダメージ
                useImpact = true;
                break;
        }


        return useImpact;
    }


    /// <summary>エフェクト連続発行処理コルーチン</summary>
    /// <returns>エフェクト連続発行処理コルーチン</returns>
    private IEnumerator ChildrenGenerateCoroutine()
    {
        // Runs queued child generators. Each task first counts its NowFrame up by the time scales
        // until it reaches StartFrame, then its enumerator is advanced once per frame until it
        // ends. Finished tasks are collected and removed after the pass so the indices stay valid
        // during it.
        List<GenerateChildrenTask> removeTaskList = new List<GenerateChildrenTask>();
        runningChildrenGenerateCoroutine = true;
        while (true)
        {
            yield return null;

            int childrenEnumeratorListLength = generateChildrenTaskList.Count;
            if (0 < childrenEnumeratorListLength)
            {
                for (int enumeratorCount = 0; enumeratorCount < childrenEnumeratorListLength; enumeratorCount++)
                {
                    // Example: StartFrame 15 with time scales 1 means 15 frames of counting before
                    // the first MoveNext; at scale 0.5 it takes 30.
                    if (generateChildrenTaskList[enumeratorCount].StartFrame > generateChildrenTaskList[enumeratorCount].NowFrame)
                    {
                        generateChildrenTaskList[enumeratorCount].NowFrame += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                        continue;
                    }
                    if (!generateChildrenTaskList[enumeratorCount].TaskEnumerator.MoveNext())
                    {
                        removeTaskList.Add(generateChildrenTaskList[enumeratorCount]);
                    }
                }
                int removeEnumeratorListLength = removeTaskList.Count;
                for (int enumeratorCount = 0; enumeratorCount < removeEnumeratorListLength; enumeratorCount++)
                {
                    generateChildrenTaskList.Remove(removeTaskList[enumeratorCount]);
                }
                removeTaskList.Clear();
                // While any task exists, the loop continues without checking the control flag, so
                // pending children are finished before exit. It exits only on a frame with an
                // empty list after the control coroutine has ended.
                continue;
            }

            if (false == runningEffectControlCoroutine)
            {
                break;
            }
        }
        runningChildrenGenerateCoroutine = false;
    }

    /// <summary>フェードイン</summary>
    /// <returns>フェードインコルーチン</returns>
    private IEnumerator FadeInCoroutine()
    {
        // Only the root node of an effect tree, outside PvP and with a gray-scale manager present,
        // asks for a fade-in. While a fade is running it waits, and gives up if IsFadeInEnd
        // reports true; otherwise it calls FadeIn once the manager is idle.
        if (false == IsMostRootNode)
        {
            yield break;
        }
        if (null == BattleStageScene.BattleStageSceneInstance)
        {
            yield break;
        }
        if (BattleStageScene.BattleStageSceneInstance.IsPvPMode)
        {
            // ひとまず、PvPの時はバトルスキルのグレースケール処理を行わない。
            yield break;
        }
        
        SkillGrayScaleManager grayScaleManager = SingletonMonoBehaviour<SkillGrayScaleManager>.Instance;
        if (null == grayScaleManager)
        {
            yield break;
        }
        while (grayScaleManager.IsDuringFade)
        {
            if (grayScaleManager.IsFadeInEnd())
            {
                yield break;
            }
            yield return null;
        }
        grayScaleManager.FadeIn();
    }

    /// <summary>破棄処理コルーチン</summary>
    /// <returns>破棄処理コルーチン</returns>
    public IEnumerator DestroyCoroutine()
    {
        // Sets the destroy flag, then waits frame by frame until both the control and child loops
        // have cleared their running flags. Both flags start true, so EffectMainCoroutine must
        // still be stepping those loops for this to finish.
        needDestroy = true;
        while (true)
        {
            yield return null;
            if (false == runningEffectControlCoroutine &&
                false == runningChildrenGenerateCoroutine)
            {
                break;
            }
        }
    }

    /// <summary>クリア時操作処理</summary>
    public void OnDestroy()
    {
        // Unregisters the spawned object from the creator's list. Nothing happens if
        // GenerateEffect stored no object or the creator is not a BattleUnit.
        if (null == effectGameObject)
        {
            return;
        }

        if (null == rootCreatorBattleUnit)
        {
            return;
        }
        
        // 生成したエフェクトの登録を解除する
        rootCreatorBattleUnit.CreateEffectList.Remove(effectGameObject);
    }

    /// <summary>共通中断条件チェック</summary>
    /// <returns>中断したいならtrue</returns>
    private bool CheckCommonBreak()
    {
        // 攻撃モーションかつ、移動制御中のユニットが移動中・硬直中・ノックバック中なら終わる。
        if (null != rootCreatorBattleUnit &&
            UnitAnimationType.Attack == effectElementNode.Current.UnitAnimationType &&
            rootCreatorBattleUnit.IsMoveControl)
        {
            // Interrupts only Attack-animation nodes of a BattleUnit under move control. A
            // summoner that is moving or moving back, or any such unit that is frozen or knocked
            // back, stops the spawn coroutine.
            if (UnitType.SummonerUnit == rootCreatorBattleUnit.UnitStatus.UnitType)
            {
                if (
                    UnitActionType.Move == rootCreatorBattleUnit.UnitActionType ||
                    UnitActionType.Moveback == rootCreatorBattleUnit.UnitActionType)
                {
                    return true;
                }
            }
            if (rootCreatorBattleUnit.IsFreeze_or_KnockBack())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>エフェクトの子要素を再起的に発行</summary>
    /// <param name="generateTimming">エフェクト子要素の発行タイミング指示値</param>
    /// <param name="nowValue">現在のタイミング指示値</param>
    /// <param name="takeoverData">親エフェクト情報</param>
    private void GenerateChildren(BattleEffectGenerateTimming generateTimming, BattleEffectGenerateTimming nowValue, BattleEffectTakeoverData takeoverData)
    {
        // Queues the child nodes when the event bit is in the allowed set: event Hit with allowed
        // Immediately|Hit passes, while Destroyed after that bit was cleared does not. The
        // effect's own object transform is passed along, so GenerateEffect must have stored it
        // first.
        BattleEffectElement effectElement = effectElementNode.Current;

        //=============================================================
        // 子要素生成
        //=============================================================
        if (0 != (generateTimming & nowValue))
        {
            // コルーチン生成
            IEnumerator generator = BattleEffectGenerator.Generate(effectElementNode.ChildrenNode, effectGameObject.transform, rootCreatorTransform, effectParameters, generateTimming, takeoverData);

            GenerateChildrenTask newTask = new GenerateChildrenTask();
            // Every child task of this node gets the same delay, the element's
            // GenChildrenStartTime in frames, truncated: 0.25 s at 60 gives 15, and NowFrame
            // starts at zero.
            newTask.StartFrame = (int)(effectElement.GenChildrenStartTime * Application.targetFrameRate);
            newTask.TaskEnumerator = generator;
            generateChildrenTaskList.Add(newTask);
        }
    }

    /// <summary>エフェクトの座標情報のアップデート</summary>
    private void UpdateGlobalPosition()
    {
        // Recomputes the global position and rotation. Nodes spawned directly by the root creator
        // use a tracked bone, or the unit centre when there is none. Child nodes start from zero
        // and add the parts of the parent's takeover data their element selects. Camera-relative
        // nodes start at the main camera, or at the in-canvas camera when the background provides
        // one.
        BattleEffectElement effectElement = effectElementNode.Current;

        Vector3 newPosition = Vector3.zero;
        Quaternion newRotation = Quaternion.identity;
        float flipX = FlipX;

        //=============================================================
        // ルート作成GameObjectの坐標直下
        //=============================================================
        if (false == effectElement.UseCameraCoord)
        {
            // 生成元直下か？
            if (rootCreatorTransform == parentCreatorTransform)
            {
                // 親がいなければ自分で算出する
                Bone foundBone = UpdateBone();
                if (null != foundBone)
                {
                    // Example: a creator at (200, 50) with x scale −1 and MoveFlipAtScaleX set,
                    // bone at (30, 40) and offset (10, 5) gives x = 200 + 30×−1 = 170 and y = 90,
                    // then (160, 95) after the offset. FlipX is the raw scale, so a scale of 2
                    // doubles the bone and offset x.
                    newPosition.x = rootCreatorTransform.localPosition.x + foundBone.WorldX * flipX;
                    newPosition.y = rootCreatorTransform.localPosition.y + foundBone.WorldY;
                }
                else
                {
                    newPosition = BattleEffectUtilities.GetUnitCenter(rootCreatorUnitInformation);
                }

                // 垂直座標を操作する処理
                if (effectElement.UnuseCreatorVerticalCoord)
                {
                    // Only the root-spawned case can drop the creator's height, and the offset y
                    // is still added afterwards.
                    newPosition.y = 0.0f;
                }
            }
            else
            {
                // Takeoverの位置情報を引き受ける
                if (0 != GameUtilityS.SamplingBit((int)effectElement.TakeoverTypeSet, (int)BattleEffectTakeoverType.Position))
                {
                    // Position and internal offset are added, not assigned, so selecting both sums
                    // them. Without the Rotation bit the rotation stays identity.
                    newPosition += takeoverData.Position;
                }
                // Takeoverの回転情報を引き受ける
                if (0 != GameUtilityS.SamplingBit((int)effectElement.TakeoverTypeSet, (int)BattleEffectTakeoverType.Rotation))
                {
                    newRotation = takeoverData.Rotation;
                }
                // Takeoverのオフセット情報を引き受ける
                if (0 != GameUtilityS.SamplingBit((int)effectElement.TakeoverTypeSet, (int)BattleEffectTakeoverType.InternalOffset))
                {
                    newPosition += takeoverData.InternalOffset;
                }
            }
        }
        // カメラからの相対位置を求めるべき要素は回転と平行移動を必要としない
        else
        {
            // Camera-relative nodes use no takeover data and no bone, but they still get the
            // offset and the flip rotation below.
            newPosition = Camera.main.transform.localPosition;
            if ((null != SingletonMonoBehaviour<BattleStageBackground>.Instance) && (null != SingletonMonoBehaviour<BattleStageBackground>.Instance.InCanvasMainCameraTransform))
            {
                newPosition = SingletonMonoBehaviour<BattleStageBackground>.Instance.InCanvasMainCameraTransform.localPosition;
            }
        }

        //=============================================================
        // 自身情報を加算(エフェクト新規生成地点の座標)
        //=============================================================
        newPosition.x += effectElement.Offset.x * flipX;
        // Offset y is never mirrored. After it, a negative FlipX composes a 180° turn about Y onto
        // the rotation, and this also applies to camera-relative nodes.
        newPosition.y += effectElement.Offset.y;

        //=============================================================
        // 回転値反映(三角対象はポジションで計算できるので、flipX情報を残す)
        //=============================================================
        if (0f > flipX)
        {
            // y軸回転で左右逆にする
            newRotation *= Quaternion.AngleAxis(180f, Vector3.up);
        }

        //=============================================================
        // グローバルポジションに入力します。
        //=============================================================
        EffectGlobalPosition = newPosition;
        // Only the global parts are written here. The local position and rotation are left as they
        // are, and EffectPosition and EffectRotation combine both.
        EffectGlobalRotation = newRotation;
    }

    /// <summary>
    /// Returns the bone for the element's Bone setting, cached in rootBone. It is looked up again
    /// only when the creator's animation type differs from the one seen last, and BoneName.none
    /// clears the cache and returns null.
    /// </summary>
    private Bone UpdateBone()
    {
        BattleEffectElement effectElement = effectElementNode.Current;

        // ボーン追尾設定がない場合はnullのまま返す。
        if (BoneName.none == effectElement.Bone)
        {
            rootBone = null;
            return rootBone;
        }

        UnitAnimationType nowRootAnimationType = rootCreatorUnitBase.UnitAnimationType;
        if (rootAnimationType == nowRootAnimationType)
        {
            return rootBone;
        }

        rootAnimationType = nowRootAnimationType;

        // 生成元追跡設定がある場合
        Bone newRootBone = rootCreatorUnitBase.FindBone(effectElement.Bone);
        rootBone = newRootBone;
        return rootBone;
    }

    /// <summary>スパインステート終了イベント処理</summary>
    /// <param name="state">アニメーション状態</param>
    /// <param name="trackIndex">現在再生しているトラック</param>
    /// <param name="loopCount">ループ回数</param>
    private void OnCompleteSpineEvent(Spine.AnimationState state, int trackIndex, int loopCount)
    {
		// Runs when the creator's animation completes: it returns the creator to Wait,
		// unsubscribes itself and marks the animation finished. If no Spine event raised the
		// generation request first, it warns and raises it, so an animation without events still
		// spawns the effect at its end.
		if (null != rootCreatorBattleUnit)
		{
			rootCreatorBattleUnit.SetActionWithWait(UnitActionType.Wait);
		}
		else
		{
			rootCreatorUnitBase.AnimationPlay(UnitAnimationType.Wait, true);
		}
        rootCreatorUnitBase.SkeletonAnimation.state.Complete -= OnCompleteSpineEvent;
        exitSpineAnimation = true;
        if (needGenerateEffect)
        {
            // アニメーションイベントで発効済みなら何もしない
            return;
        }

        UnityEngine.Debug.LogWarning($"{rootCreatorUnitBase.name}内のSpineAnimationにはアニメーションイベントが付いていません。！");
        // イベントが無くても起動させてあげる。
        needGenerateEffect = true;
    }

    /// <summary>ユニットアクション終了イベント処理</summary>
    /// <param name="state">アニメーション状態</param>
    /// <param name="trackIndex">現在再生しているトラック</param>
    /// <param name="animationEvent">アニメーションイベント情報</param>
    private void OnTriggerSpineEvent(Spine.AnimationState state, int trackIndex, Spine.Event animationEvent)
    {
        // イベント登録を解除する
        rootCreatorUnitBase.SkeletonAnimation.state.Event -= OnTriggerSpineEvent;
        // The handler removes itself, so only the first Spine event after the animation starts
        // counts, whatever its name. It marks the event seen and raises the generation request.
        exitSpineAnimationEvent = true;
        if (needGenerateEffect)
        {
            return;
        }
        needGenerateEffect = true;
    }

    #region プロパティ

    /// <summary>
    /// 有効か
    /// </summary>
    public bool IsValid
    {
        get { return isValid; }
    }

    /// <summary>親Transformを返却する</summary>
    public Transform RootCreatorTransform
    {
        get { return rootCreatorTransform; }
    }

    /// <summary>発行元BattleUnitを返却する</summary>
    public BattleUnit RootCreatorBattleUnit
    {
        get { return rootCreatorBattleUnit; }
    }
    /// <summary>エフェクトポジション</summary>
    public Vector3 EffectPosition
    {
        // The global part comes from UpdateGlobalPosition and the local part from the public
        // setter. The sum is what the object's local position is set to each frame.
        get { return EffectGlobalPosition + EffectLocalPosition; }
    }
    /// <summary> エフェクトグローバル座標 </summary>
    public Vector3 EffectGlobalPosition
    {
        get { return effectGlobalPosition; }
        private set { effectGlobalPosition = value; }
    }
    /// <summary> エフェクトローカル座標 </summary>
    public Vector3 EffectLocalPosition
    {
        get { return effectLocalPosition; }
        set { effectLocalPosition = value; }
    }

    /// <summary> エフェクト合成回転値 </summary>
    public Quaternion EffectRotation
    {
        // Global rotation is applied first, then local. This combined value is used at spawn and
        // for children, while the per-frame transform uses it only with FluidRotation.
        get { return EffectGlobalRotation * EffectLocalRotaiton; }
    }

    /// <summary> エフェクトグローバル回転値 </summary>
    public Quaternion EffectGlobalRotation
    {
        get { return effectGlobalRotation; }
        set { effectGlobalRotation = value; }
    }
    /// <summary> エフェクトローカル回転値 </summary>
    public Quaternion EffectLocalRotaiton
    {
        get { return effectLocalRotation; }
        set { effectLocalRotation = value; }
    }

    /// <summary>現在の着地点計算に使うflipX数</summary>
    public float FlipX
    {
        get
        {
            // Returns the creator's raw x scale when the element follows it, otherwise 1. A
            // negative value mirrors offsets, bones, collision rectangles, particles and rotation.
            return (true == EffectElement.MoveFlipAtScaleX) ? rootCreatorTransform.localScale.x : 1f;
        }
    }

    /// <summary>ターゲットに近づける為に1フレームで最低限必要な距離</summary>
    public float PixelsPerFrame
    {
        get
        {
            // Returns 0 for a zero target rate to avoid dividing by zero. Otherwise it is speed
            // per second over frames per second, times the time scales: 600 at 60 with scales 1
            // gives 10 per frame, and 5 at scale 0.5.
            if (0 == Application.targetFrameRate)
            {
                return 0.0f;
            }
            return
                EffectElement.MoveSpeed / Application.targetFrameRate *
                SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
        }
    }

    /// <summary>現在のエフェクトエレメント情報を返却する</summary>
    public BattleEffectElement EffectElement
    {
        get { return effectElementNode.Current; }
    }

    /// <summary>生成元から見た自分は最も根本?</summary>
    public bool IsMostRootNode
    {
        get
        {
            // True only for the first sibling spawned directly by the root creator, the top of its
            // tree. FadeInCoroutine uses it so deeper nodes and later siblings never ask for a
            // fade-in.
            return
                (0 == brotherIndex) &&
                (null != rootCreatorTransform) &&
                (rootCreatorTransform == parentCreatorTransform);
        }
    }
    #endregion
}

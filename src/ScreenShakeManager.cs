/*
 * Shakes the battle canvases by adding the outputs of two independent calculators, one vertical
 * and one horizontal. Start launches an endless coroutine that steps each calculator's own
 * coroutine once per frame through MoveNext. It applies the combined offset to the canvases of the
 * battle scene or effect editor. RequestShake sends a request to the matching calculator, which
 * inserts it into a queue by exit frame and strength. Only the head of each queue drives the
 * motion, and it is dropped once the frame counter reaches its exit frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>画面を揺らす制御をするクラス</summary>
public class ScreenShakeManager : SingletonMonoBehaviour<ScreenShakeManager>
{
    [SerializeField]
    private ScreenShakeCalculator verticalShakeCalculator = new ScreenShakeCalculator(Vector3.up);
    [SerializeField]
    private ScreenShakeCalculator horizontalShakeCalculator = new ScreenShakeCalculator(Vector3.left);

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(ShakeCoroutine());
    }

    private IEnumerator ShakeCoroutine()
    {
        IEnumerator verticalShakeContext = verticalShakeCalculator.ShakeCoroutine();
        IEnumerator horizontalShakeContext = horizontalShakeCalculator.ShakeCoroutine();

        while(true)
        {
            // Each MoveNext runs a calculator up to its next yield, so both advance exactly once
            // per iteration of this loop.
            verticalShakeContext.MoveNext();
            horizontalShakeContext.MoveNext();

            DisplaceCanvas(verticalShakeCalculator.DisplaceVector + horizontalShakeCalculator.DisplaceVector);
            yield return null;
        }
    }

    private void DisplaceCanvas(Vector3 offset)
    {
        Canvas unitCanvas = null;
        Canvas backgroundCanvas = null;
        Vector3 bgOffset = offset;

        BattleStageScene battleSceneInstance = BattleStageScene.BattleStageSceneInstance;
        // The battle scene takes precedence; the effect editor is used only when there is no
        // battle scene instance.
        if (null != battleSceneInstance)
        {
            unitCanvas = battleSceneInstance.UnitCanvas;
            backgroundCanvas = battleSceneInstance.BackgroundCanvas;
            offset *= battleSceneInstance.WorldSpaceCanvasScale;
            bgOffset *= battleSceneInstance.WorldSpaceCanvasScale;
        }
        else if (null != BattleEffectEditor.BattleEffectEditorInstance)
        {
            unitCanvas = BattleEffectEditor.BattleEffectEditorInstance.ParentCanvas;
            backgroundCanvas = BattleEffectEditor.BattleEffectEditorInstance.BackgroundCanvas;
            // Here each canvas uses its own x scale, whereas the battle scene applies one shared
            // scale to both.
            offset *= unitCanvas.transform.localScale.x;
            bgOffset *= backgroundCanvas.transform.localScale.x;
        }

        // Without both canvases nothing moves, though the calculators keep advancing.
        if (null == unitCanvas || null == backgroundCanvas)
        {
            return;
        }

        // Only z is preserved, so x and y are overwritten with the offset; with a zero offset both
        // canvases sit at local x = y = 0.
        offset.z = unitCanvas.transform.localPosition.z;
        bgOffset.z = backgroundCanvas.transform.localPosition.z;

        unitCanvas.transform.localPosition = offset;
        backgroundCanvas.transform.localPosition = bgOffset;
    }

    /// <summary>
    /// 画面揺れをリクエストする
    /// </summary>
    /// <param name="shakeDirectionType">画面揺れ方向種別</param>
    /// <param name="shakeStrengthType">画面揺れ大きさ種別</param>
    /// <param name="lifeTime">揺れ時間(秒)</param>
    /// <returns>引数の処理をキューに登録することができたか</returns>
    public bool RequestShake( ScreenShakeDirectionType shakeDirectionType, ScreenShakeStrengthType shakeStrengthType, float lifeTime)
    {
        bool result = false;

        switch(shakeDirectionType)
        {
            case ScreenShakeDirectionType.Vertical:
                result = verticalShakeCalculator.RequestShake(shakeStrengthType, lifeTime);
                break;
                
            case ScreenShakeDirectionType.Horizontal:
                result = horizontalShakeCalculator.RequestShake(shakeStrengthType, lifeTime);
                break;

            default:
                break;
        }

        return result;
    }

    [System.Serializable]
    private class ScreenShakeCalculator
    {
        [SerializeField]
        private float shakeAmount;
        [SerializeField]
        private float currentFrame;
        [SerializeField]
        private Vector3 shakeDir = Vector3.zero;
        [SerializeField]
        private List<ShakeInfo> shakeList = new List<ShakeInfo>(8);

        public ScreenShakeCalculator(Vector3 shakeDir)
        {
            this.shakeDir = shakeDir.normalized;
        }

        // 揺れ強度テーブル
        // 末尾の値は揺れ速度の基準値、それ以外は順に繰り返す揺れ幅
        private static readonly float[][] ShakeStrengthTable = new float[][]
        { 
            new float[]{},
            new float[]{   5, -9,  7, -5, 3, -1,    30}, // 小
            new float[]{  10,-18, 15,-12, 7, -3, 1, 66}, // 中
            new float[]{  15,-30, 25,-20,15,-10, 5,120}, // 大
        };

        // 基準揺れ時間(秒)
        private static readonly float BasicShakeTime = (1.0f / 2);

        /// <summary>
        /// 画面揺れ計算を行うコルーチン<br/>
        /// リクエスト度に更新処理を行うのに使う
        /// </summary>
        public IEnumerator ShakeCoroutine()
        {
            while(true)
            {
                // The count is captured to detect new requests: any Insert or Add changes it,
                // which ends the inner loop so the queue head is read again.
                int shakeListCount = shakeList.Count;

                if(0 == shakeListCount)
                {
                    // With an empty queue, the reset below runs on the next step, so the last
                    // offset stays for one frame before returning to zero.
                    yield return null;

                    // 何もない場合はアクティブフレームは0、揺れもなし
                    currentFrame = 0;
                    this.shakeAmount = 0;

                    continue;
                }
                
                // キューの先頭に揺れ情報取得
                ShakeInfo activeShakeInfo = shakeList[0];

                // 揺れ強度配列取得
                float[] strengthTable = ShakeStrengthTable[(int)activeShakeInfo.ShakeStrengthType];
                // The row index is the strength enum's integer value; the last element is the
                // speed, and the rest are amplitudes used in turn.
                int strengthTableLen = strengthTable.Length;

                // 揺れ速度の基準値 (テーブル末尾)
                float shakeSpeed = strengthTable[strengthTableLen - 1];

                // 揺れ幅として使う要素数
                strengthTableLen--;

                // 1frameあたりの移動量計算
                float pixelPerFrame = shakeSpeed / BasicShakeTime / Application.targetFrameRate;

                // With the small row, speed 30 and targetFrameRate 60 give 30 / 0.5 / 60 = 1 unit
                // per frame at time scale 1. Starting from 0, shakeAmount rises over 5 frames to
                // 5, falls 9 to -4, rises 7 to 3, falls 5 to -2, rises 3 to 1, falls 1 to 0, then
                // repeats.
                int amountIdx = 0;
                float nowAmount = 0;
                float nextAmount = 0;
                float nextAmountSign = 1f;

                // shakeAmount and currentFrame carry over when the head changes, so a new shake
                // continues from the current offset rather than from zero.
                while(shakeListCount == shakeList.Count)
                {
                    // 終了条件チェック
                    if(currentFrame >= activeShakeInfo.ExitFrame)
                    {
                        // Expiry removes only the head; entries behind it keep their exit frames,
                        // which are measured on the same currentFrame counter.
                        shakeList.RemoveAt(0);
                        break;
                    }

                    // 目標量に達したら次の揺れ幅へ
                    if(nextAmount <= nowAmount)
                    {
                        // A leg's target is the absolute amplitude and its sign sets the
                        // direction; the leg ends once the distance moved reaches the target,
                        // possibly overshooting by part of a step.
                        nowAmount = 0;
                        nextAmount = strengthTable[amountIdx % strengthTableLen];
                        nextAmountSign = 0f <= nextAmount ? 1f : -1f;
                        nextAmount *= nextAmountSign;
                        ++amountIdx;
                    }

                    // 今回の移動量
                    float baseAmount = pixelPerFrame * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                    this.shakeAmount += baseAmount * nextAmountSign;

                    // 進行
                    this.currentFrame += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale * Time.timeScale;
                    nowAmount += baseAmount;

                    yield return null;
                }
            }
        }

        /// <summary>
        /// 引っ張られる方向に（とりあえず）掛け算をすれば移動量になる値を返します
        /// </summary>
        public Vector3 DisplaceVector { get { return this.shakeDir * this.shakeAmount; } }

        //画面揺れリクエスト
        public bool RequestShake(ScreenShakeStrengthType shakeStrengthType, float lifeTime)
        {
            // The exit frame uses the same scaled frame units: currentFrame 30, lifeTime 0.5 and
            // targetFrameRate 60 give 60.
            float requestExitFrame = currentFrame + lifeTime * Application.targetFrameRate;

            int shakeListCount = shakeList.Count;
            
            //有効な揺れ情報が1個以上あれば、既存揺れ情報と比較して、登録する位置を探す
            if(0 < shakeListCount)
            {
                // The request goes before the first entry that ends at or after it and is not
                // stronger by enum value, so every entry ahead of it either ends sooner or is
                // stronger.
                for(int i = 0; i < shakeListCount; ++i)
                {
                    // 新規より先に終わる揺れは飛ばす
                    if(shakeList[i].ExitFrame < requestExitFrame)
                    {
                        continue;
                    }

                    // 新規より強い揺れは飛ばす
                    if(shakeList[i].ShakeStrengthType > shakeStrengthType)
                    {
                        continue;
                    }

                    // 新規揺れを挿入する
                    shakeList.Insert(i, new ShakeInfo(shakeStrengthType, requestExitFrame));
                    return true;
                }

                // 最後尾の揺れの方が長い場合は、新規での揺れでは不十分
                if(shakeList[shakeListCount - 1].ExitFrame > requestExitFrame) 
                {
                    return false;
                }
            }

            // 最後尾登録
            shakeList.Add(new ShakeInfo(shakeStrengthType, requestExitFrame));
            return true;
        }

        [System.Serializable]
        private struct ShakeInfo
        {
            [SerializeField]
            public ScreenShakeStrengthType ShakeStrengthType;
            [SerializeField]
            public float ExitFrame;

            public ShakeInfo(ScreenShakeStrengthType shakeStrengthType, float exitFrame)
            {
                ShakeStrengthType = shakeStrengthType;
                ExitFrame = exitFrame;
            }
        }
    }
}

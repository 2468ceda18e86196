/*
 * Fades a full-screen image in and out with frame-stepped coroutines, using a flag that rejects a
 * new fade while one is running. FadeIn lowers the image's alpha to 0 and then disables the image.
 * FadeOut enables the image and raises the alpha, ending on the given color. Both step once per
 * frame, scaled by GameSystem's time scale, so GameSystem must exist while they run.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フェードなどを管理するマネージャークラス
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
    /// <summary>フェード用イメージ</summary>
    [SerializeField]
    private Image m_FadeImage;

    /// <summary>フェード中かどうか</summary>
    private bool m_IsDuringFade;

    /// <summary>有効か無効か</summary>
    [SerializeField]
    private GraphicRaycaster m_GraphicRaycaster;

    /// <summary>フェード中かどうかゲッター</summary>
    public bool IsDuringFade
    {
        get
        {
            return this.m_IsDuringFade;
        }
    }

    /// <summary>
    /// 有効か無効かゲッター
    /// </summary>
    public GraphicRaycaster GraphicRaycaster
    {
        get
        {
            return this.m_GraphicRaycaster;
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        if (null == this.m_FadeImage)
        {
            Debug.LogWarning("フェードマネージャーのイメージがインペクター参照されていません。　設定して下さい。");
        }
    }

    /// <summary>
    /// フェードインのコルーチン
    /// </summary>
    /// <param name="time">フェードインの完了する時間</param>
    /// <param name="selectColor">使用するフェードの色</param>
    /// <returns>コルーチン用の値</returns>
    public IEnumerator FadeIn(float time, UnityEngine.Color selectColor)
    {
        if (this.DuringFadeCheck())
        {
            yield break;
        }

        // The image is already transparent, so there is nothing to fade in.
        if (0.0f == m_FadeImage.color.a)
        {
            yield break;
        }

        // このスクリプトを有効にする
        this.m_FadeImage.enabled = true;

        // フェード中
        this.m_IsDuringFade = true;

        //開始してからの時間
        float fadeCounter = 0.0f;

        //間隔時間
        float fadeIntervalTime = time * Application.targetFrameRate;

        //加算値
        float fadevalue = 1.0f / fadeIntervalTime;

        // The length is counted in frames, not seconds. A time of 0.5 at a target of 60 fps gives
        // 30 units and a step of 1/30, so at time scale 1 the alpha drops by about 0.033 per frame
        // over 30 frames. A time scale of 2 halves the frame count and doubles each step.
        while (fadeCounter < fadeIntervalTime)
        {
            fadeCounter += GameSystem.Instance.TimeScale;
            this.m_FadeImage.color = new UnityEngine.Color(
                selectColor.r,
                selectColor.g,
                selectColor.b,
                this.m_FadeImage.color.a - (fadevalue * GameSystem.Instance.TimeScale));

            yield return null;
        }

        // Forces alpha to exactly 0 whatever the stepping left behind, because the steps start
        // from the current alpha and can overshoot.
        this.m_FadeImage.color = new UnityEngine.Color(
                selectColor.r,
                selectColor.g,
                selectColor.b,
                0);
        //フェード完了
        this.m_IsDuringFade = false;

        // このスクリプトを無効にする
        this.m_FadeImage.enabled = false;
    }
    
    /// <summary>
    /// フェードアウトのコルーチン
    /// </summary>
    /// <param name="time">フェードアウトの完了時間</param>
    /// <param name="selectColor">使用するフェードの色</param>
    /// <returns>コルーチン用の値</returns>
    public IEnumerator FadeOut(float time, UnityEngine.Color selectColor)
    {
        if (this.DuringFadeCheck())
        {
            yield break;
        }

        // The image is already opaque, so there is nothing to fade out.
        if (1.0f == m_FadeImage.color.a)
        {
            yield break;
        }

        // フェード中
        this.m_IsDuringFade = true;

        // このスクリプトを有効にする
        this.m_FadeImage.enabled = true;

        //開始してからの時間
        float fadeCounter = 0.0f;

        //間隔時間
        float fadeIntervalTime = time * Application.targetFrameRate;

        //加算値
        float fadevalue = 1.0f / fadeIntervalTime;

        while (fadeCounter < fadeIntervalTime)
        {
            fadeCounter += GameSystem.Instance.TimeScale;
            this.m_FadeImage.color = new UnityEngine.Color(
                selectColor.r,
                selectColor.g,
                selectColor.b,
                this.m_FadeImage.color.a + (fadevalue * GameSystem.Instance.TimeScale));

            yield return null;
        }

        // The image ends on selectColor exactly, alpha included, and stays enabled so it keeps
        // covering the screen.
        this.m_FadeImage.color = selectColor;

        // フェード完了
        this.m_IsDuringFade = false;
    }

    /// <summary>
    /// フェード中かの確認
    /// </summary>
    /// <returns>フェード中ならtrue</returns>
    private bool DuringFadeCheck()
    {
        if (!this.m_IsDuringFade)
        {
            return false;
        }
        Debug.LogWarning("フェード中なので処理をキャンセルします。");
        return true;
    }

    /// <summary>
    /// フェードのアルファ値設定
    /// </summary>
    /// <param name="alpha">アルファ値</param>
    public void SetFadeImageAlpha(float alpha)
    {
        // Changes only the alpha and neither enables nor disables the image, so it has no visible
        // effect while the image is disabled after a FadeIn.
        m_FadeImage.color = new Color(m_FadeImage.color.r, m_FadeImage.color.g, m_FadeImage.color.b, alpha);
    }
}

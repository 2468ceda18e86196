/*
 * Dims the screen with a semi-transparent image while a skill plays. FadeOut raises the image's
 * alpha to m_FadeOutColor, FadeIn lowers it to zero and hides the image, and Fade runs the two in
 * turn. Neither coroutine starts while another fade is running, which m_IsDuringFade tracks.
 * m_IsFadeInEnd records whether the last completed step was a fade-in, so callers can wait for it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SkillGrayScaleManager : SingletonMonoBehaviour<SkillGrayScaleManager>
{
    //フェード時のイメージ
    [SerializeField]
    private Image m_FadeImage = null;

    //フェード中か
    private bool m_IsDuringFade = false;
    //フェードアウト時のイメージカラー
    [SerializeField]
    private Color m_FadeOutColor = new Color(0f, 0f, 0f, 0.5f);

    //フェードアウト時間
    [SerializeField, Range(0f, 1f)]
    private float m_FadeOutTime = 0.2f;

    //フェードイン時間
    [SerializeField, Range(0f, 1f)]
    private float m_FadeInTime = 0.2f;

    /// <summary>
    /// True at start; FadeOut sets it false, and only a finished FadeIn sets it back.
    /// </summary>
    [SerializeField]
    private bool m_IsFadeInEnd = true;

    /// <summary>
    /// プロパティ
    /// </summary>
    public bool IsDuringFade
    {
        get
        {
            return this.m_IsDuringFade;
        }
    }

    void Start()
    {
        if (this.m_FadeImage == null)
        {
            Debug.LogWarning("スキルグレースケールのイメージがインペクター参照されていません。　設定して下さい。");
        }
    }

    /// <summary>
    /// フェードメソッド(コールするだけで良いよｕ)
    /// </summary>
    public void Fade()
    {
        StartCoroutine(this.FadeCoroutine());
    }

    /// <summary>
    /// フェードアウトメソッド
    /// </summary>
    public void FadeOut()
    {
        StartCoroutine(this.FadeOut(m_FadeOutTime, m_FadeOutColor));
    }	

    /// <summary>
    /// フェードインメソッド
    /// </summary>
    public void FadeIn()
    {
        StartCoroutine(this.FadeIn(this.m_FadeInTime, Color.clear));
    }

    //スキル発動演出をやります。
    private IEnumerator FadeCoroutine()
    {
        // Waiting on each nested coroutine keeps the steps in order, so FadeIn starts only after
        // FadeOut has cleared the during-fade flag.
        yield return StartCoroutine(this.FadeOut(this.m_FadeOutTime, this.m_FadeOutColor));
        yield return StartCoroutine(this.FadeIn(this.m_FadeInTime, Color.clear));
    }

    //スキルグレースケールのイメージが数値によって変化します。
    private IEnumerator FadeIn(float time, Color selectColor)
    {
        //フェード中
        if (this.DuringFadeCheck())
        {
            yield break;
        }

        //フェードインが終わっている
        if (this.m_FadeImage.color.a == 0f)
        {
            // A fully transparent image has nothing to fade, and the flags are left as they are.
            yield break;
        }

        //フェード中フラグスタート
        this.m_IsDuringFade = true;

        //フレーム用
        float fadeCounter = 0f;

        // Example: time 0.2 at 60 fps gives 12 frames and alpha drops by 1/12 each frame; the
        // counter grows by TimeScale, so at scale 0.5 the loop takes 24 frames.
        float fadeIntervalTime = time * Application.targetFrameRate;
        float fadevalue = 1f / fadeIntervalTime;

        while ( fadeCounter < fadeIntervalTime )
        {
            // 経過フレーム数 += 1 * 時間スケール値
            fadeCounter += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;

            //フェードイン(alpha値を下げる)
            this.m_FadeImage.color = new Color(selectColor.r, selectColor.g, selectColor.b, this.m_FadeImage.color.a - fadevalue);

            //次のフレーム
            yield return null;
		}

        //フェードインフレーム終了。
        this.m_FadeImage.color = new Color(selectColor.r, selectColor.g, selectColor.b, 0f);

        //フェード中フラグ終了。
        this.m_IsDuringFade = false;
        this.m_IsFadeInEnd = true;

        //スキルロック用イメージを非表示にする。
        this.m_FadeImage.enabled = false;
    }

    //スキルグレースケールのイメージが数値によって変化します。
    private IEnumerator FadeOut(float time, Color selectColor)
    {
        //フェード中
        if (this.DuringFadeCheck())
        {
            yield break;
        }

        //フェードアウトが終わっている
        if (this.m_FadeImage.color.a == 1f)
        {
            // An image that is already opaque is not faded again.
            yield break;
        }

        //フェード中フラグスタート
        this.m_IsDuringFade = true;
        this.m_IsFadeInEnd = false;

        //スキルロック用イメージを表示にする。
        this.m_FadeImage.enabled = true;

        //フレーム用
        float fadeCounter = 0f;

        //スキル発動中の目印用
        float fadeIntervalTime = time * Application.targetFrameRate;
        // Alpha rises by the target alpha spread over the frame count, so 0.5 over 12 frames is
        // about 0.042 per frame; the assignment after the loop then sets the exact color.
        float fadevalue = selectColor.a / fadeIntervalTime;

        while ( fadeCounter < fadeIntervalTime )
        {
            // 経過フレーム数 += 1 * 時間スケール値
            fadeCounter += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;

            //フェードアウト(alpha値を上げる)
            this.m_FadeImage.color = new Color(selectColor.r, selectColor.g, selectColor.b, this.m_FadeImage.color.a + fadevalue);

            //次のフレーム
            yield return null;
		}

        //フェードアウト終了
        this.m_FadeImage.color = selectColor;

        //フェード中フラグ終了。
        this.m_IsDuringFade = false;
    }

    /// <summary>
    /// フェード中チェック
    /// </summary>
    /// <returns></returns>
    private bool DuringFadeCheck()
    {
        // A warning is logged each time a request is rejected.
        if (this.m_IsDuringFade)
        {
            Debug.LogWarning("フェード中なので処理をキャンセルします。");
            return true;
        }
        else
        {
            return false;
        }
    }
    public bool IsFadeInEnd()
    {
        return this.m_IsFadeInEnd;
    }
}

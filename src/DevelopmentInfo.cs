/*
 * Shows build, version and user information in a panel that a hidden tap sequence toggles. One
 * coroutine reads the InsideVersion file once, then waits each frame until the asset bundle
 * manager and player data are ready. After that it rewrites the text whenever the master version,
 * resource version, user ID or Facebook ID changes. A second coroutine loops forever, watching for
 * five taps in the top-right corner followed by five in the bottom-right corner, and flips the
 * panel's active state when both are done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// マネージングオペレーター用の開発環境とユーザー情報を表示するスプリクトです。
/// </summary>
public class DevelopmentInfo : SingletonMonoBehaviour<DevelopmentInfo>
{
    /// <summary>大きさ</summary>
    private static readonly float changePlaySize = 0.2f;

    /// <summary>切り替えのクリックの回数</summary>
    private static readonly int changeCount = 5;

    /// <summary>Insideバージョンファイルパス</summary>
    private static readonly string insideVersionFilePath = Path.Combine(Application.streamingAssetsPath, "InsideVersion");

    /// <summary>親オブジェクト</summary>
    [SerializeField]
    private GameObject parentObject;

    /// <summary>表示ラベルのテキスト</summary>
    [SerializeField]
    private Text labelText;

    /// <summary>実際に表示するテキスト</summary>
    [SerializeField]
    private Text valueText;

    /// <summary>初期化済みフラグ</summary>
    private bool initialized;

    protected override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        // Both coroutines loop forever; UpdateInformation stops early only if either text
        // reference is missing.
        StartCoroutine(this.UpdateInformation());
        StartCoroutine(this.ShowCoroutine());
        this.initialized = true;
    }

    /// <summary>
    /// 開発情報を更新します。
    /// </summary>
    /// <returns>コルーチン用</returns>
    private IEnumerator UpdateInformation()
    {
        bool first = true;

        if (null == this.labelText)
        {
            yield break;
        }

        if (null == this.valueText)
        {
            yield break;
        }

        int nowMasterVersion = 0;
        int nowResourceVersion = 0;
        uint nowUserID = 0;
        string nowFacebookID = string.Empty;

        string platformString = "Unknown";
        string debugModeString = "Disabled";
        string apiBaseURL = string.Empty;
        string assetBundleURL = string.Empty;
        int masterVersion = 0;
        int resourceVersion = 0;
        string clientVersion = string.Empty;
        uint userID = 0;
        string facebookID = string.Empty;
        string insideVersion = string.Empty;

        // InsideVersionを取得しておく
        if (insideVersionFilePath.Contains("://"))
        {
            WWW www = new WWW(insideVersionFilePath);
            yield return www;
            insideVersion = www.text;
        }
        else
        {
            insideVersion = File.ReadAllText(insideVersionFilePath);
        }

        // Each pass yields first, so the readiness checks below run at most once per frame.
        while (true)
        {
            yield return null;

            //ファイルリストを作成したら作る
            if (null == AssetBundleManager.Instance)
            {
                continue;
            }

            //データが揃っていないうちはだめ
            if (null == PlayerData.Instance)
            {
                continue;
            }

            if (null == PlayerData.Instance.GetVersion())
            {
                continue;
            }

            if (null == PlayerData.Instance.GetPlayer())
            {
                continue;
            }

            //バージョン情報やユーザー情報を更新されるまでは毎回更新しない
            while (
                false == first &&
                nowMasterVersion == masterVersion &&
                nowResourceVersion == resourceVersion &&
                nowUserID == userID &&
                nowFacebookID == facebookID)
            {
                //更新するまで待たせる
                yield return null;

                // Polled every frame; the wait ends as soon as any of the four values differs from
                // the one shown.
                nowMasterVersion = PlayerData.Instance.GetVersion().GetMasterVersion();
                nowResourceVersion = PlayerData.Instance.GetVersion().GetResourceVersion();
                nowUserID = PlayerData.Instance.GetPlayer().GetUserId();
                nowFacebookID = PlayerData.Instance.GetPlayer().GetFacebookId();
            }

            // On the first pass the wait loop is skipped, so the now values still hold their
            // starting zeros and empty string, and those are shown first. Later passes show the
            // values that ended the wait.
            first = false;

            // Platform and debug mode are fixed strings. The client version is read fresh on each
            // rewrite, but a change to it does not trigger a rewrite by itself.
            platformString = "Android";
            apiBaseURL = ApiConnector.apiBaseURL;
            assetBundleURL = AssetBundleManager.Instance.CreateURL();
            masterVersion = nowMasterVersion;
            resourceVersion = nowResourceVersion;
            clientVersion = PlayerData.Instance.GetVersion().GetCbv();
            userID = nowUserID;
            facebookID = nowFacebookID;

            // The label rows and the ten format slots are in the same order, so each value lines
            // up with its label.
            this.labelText.text = "Platform\nDebugMode\nInsideVer\nMasterVer\nResourceVer\nClientVer\nUserID\nFaccebookID\nApiBaseURL\nABBaseURL\n";
            string formatStr = "{0}\n{1}\n{2}\n{3}\n{4}\n{5}\n{6}\n{7}\n{8}\n{9}\n";
            this.valueText.text = string.Format(
                formatStr,
                " : " + platformString,
                " : " + debugModeString,
                " : " + insideVersion,
                " : " + masterVersion,
                " : " + resourceVersion,
                " : " + clientVersion,
                " : " + userID,
                " : " + facebookID,
                " : " + apiBaseURL,
                " : " + assetBundleURL);
        }
    }

    private IEnumerator ShowCoroutine()
    {
        while (true)
        {
            // Waits for each attempt to finish before starting the next, so only one tap sequence
            // is watched at a time.
            yield return StartCoroutine(this.ShowSubCoroutine());
        }
    }

    private IEnumerator ShowSubCoroutine()
    {
        int cnt = 0;

        //右上エリアに続けて右下エリアをクリックすると表示が切り替わる

        // クリック解除
        while (!Input.GetMouseButtonUp(0))
        {
            yield return null;
        }

        // 右上エリアのクリックを数える。エリア外ならカウントをやり直す
        cnt = 0;
        while (changeCount > cnt)
        {
            yield return null;

            if (!Input.GetMouseButtonDown(0))
            {
                continue;
            }

            Vector3 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

            // With changePlaySize at 0.2, a tap counts only at viewport x and y of 0.8 or more,
            // such as (0.9, 0.95). A tap anywhere else resets the count to zero.
            if ((1 - changePlaySize) > mousePos.x || (1 - changePlaySize) > mousePos.y)
            {
                cnt = 0;
            }
            else
            {
                cnt++;
            }
        }

        // 右下エリアのクリックを数える。エリア外なら中断する
        cnt = 0;
        while (changeCount > cnt)
        {
            yield return null;

            if (!Input.GetMouseButtonDown(0))
            {
                continue;
            }

            Vector3 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

            // Here a tap must have x of 0.8 or more and y of 0.2 or less, such as (0.9, 0.1). Any
            // other tap ends this attempt without toggling, and ShowCoroutine starts over.
            if ((1 - changePlaySize) > mousePos.x || changePlaySize < mousePos.y)
            {
                yield break;
            }

            cnt++;
        }

        if (null == this.parentObject)
        {
            yield break;
        }

        //有効か無効を反転する

        this.parentObject.SetActive(!this.parentObject.activeSelf);
    }

    private void Update()
    {
    }
}

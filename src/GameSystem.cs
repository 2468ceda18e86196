/*
 * Holds the game's time scale and frame rate and copies the frame rate into Unity's target frame
 * rate. At start it loads the game config into the player data and the audio manager.
 */
using UnityEngine;
using System;

/// <summary>
/// ゲームシステムスプリクト
/// </summary>
public class GameSystem : SingletonMonoBehaviour<GameSystem>
{
    /// <summary>
    /// Only stored here; FadeManager reads it as the multiplier for each per-frame fade step.
    /// </summary>
    [SerializeField, Range(0, 10)]
    /// <summary>タイムスケール</summary>
    private float m_TimeScale = 1f;

    [SerializeField, Range(0, 60)]
    /// <summary>フレームレート</summary>
    private int m_FrameRate = 60;

    //-------------------------------------------
    /// <summary> タイムスケールプロパティ </summary>
    public float TimeScale
    {
        get
        {
            return m_TimeScale;
        }
        set
        {
            m_TimeScale = value;
        }
    }


    /// <summary> フレームレートプロパティ </summary>
    public int FrameRate
    {
        get
        {
            return m_FrameRate;
        }
        set
        {
            m_FrameRate = value;
        }
    }
    //-------------------------------------------

    /// <summary>
    /// Start
    /// </summary>

    private void Start()
    {
        // A frame rate of 0 is replaced with 60 before it is applied.
        if (0 == this.m_FrameRate)
        {
            this.m_FrameRate = 60;
        }

        //-- フレームレート設定
        this.CheckFrameSetting();

        // AudioManagerアクセスを先にとっていただく
        AudioManager audioManager = GetComponentInChildren<AudioManager>();

        Input.multiTouchEnabled = false;    //マルチタッチ禁止（enabledでマルチタッチ有効）

        //設定ファイルを読み込み
        GameConfig config = GameConfig.Load();
        // PlayerData.Instance must exist by the time this Start runs, since the config is stored
        // there before the audio manager reads it.
        PlayerData.Instance.SetConfigData(config);

        // サウンド音量をここで設定します。
        audioManager.Initialize(config);
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update()
    {
        this.CheckFrameSetting();
    }

    /// <summary>
    /// フレーム設定を行います。
    /// </summary>
    /// <returns>なし</returns>
    private void CheckFrameSetting()
    {
        // Rechecked on every Update, so a FrameRate set later, as Boot's Start does, takes effect
        // on the next frame.
        if (Application.targetFrameRate != m_FrameRate)
        {
            Application.targetFrameRate = m_FrameRate;
        }
    }
}

/*
 * Brings the game's singletons up and tears them down again. Start instantiates the prefabs listed
 * in the inspector and applies the test frame rate and time scale to GameSystem. Reboot removes
 * the singleton instances one by one, destroys the player data and reloads the Main scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Boot : SingletonMonoBehaviour<Boot>
{
    [SerializeField, Range(0, 60)]
    /// <summary>テスト用フレーム値</summary>
    private int m_StartFrameRate;

    [SerializeField, Range(0, 10)]
    /// <summary>テスト用開始タイムスケール</summary>
    private float m_StartTimeScale;
    /// <summary>生成したいゲームオブジェクトのフルパス</summary>
    [SerializeField]
    private List<string> m_CreateGameObjectFullPathList = new List<string>();

    private void Start()
    {
        //使用したい共通オブジェクト生成
        for (int i = 0; i < m_CreateGameObjectFullPathList.Count; i++)
        {
            // Instantiate would give the copy a "(Clone)" suffix. Naming it after the file
            // instead, so that "Prefabs/Common/Foo.prefab" becomes "Foo", gives each object its
            // plain asset name.
            GameObject obj = GameObject.Instantiate(ReplacementResources.XLoad<GameObject>(m_CreateGameObjectFullPathList[i], true));
            obj.name = Path.GetFileNameWithoutExtension(m_CreateGameObjectFullPathList[i]);
        }

        if (null != GameSystem.Instance)
        {
            // The nonzero checks let a 0 in the inspector mean that GameSystem keeps its own
            // values.
            if (m_StartFrameRate != 0) GameSystem.Instance.FrameRate = m_StartFrameRate;
            if (m_StartTimeScale != 0.0f) GameSystem.Instance.TimeScale = m_StartTimeScale;
        }
        else
        {
            Debug.LogError("GameSystemが作成されておりません！");
        }
    }

    public static void Reboot()
    {
        Debug.LogWarning("再起動処理");
        Debug.LogWarning("全インスタンスを削除します");

        //エフェクトビヘイビアのステティック変数をリセット
        EffectBehaviour.ResetStaticValues();

        //インスタンス削除
        ScreenShakeManager.RemoveInstance();
        UnitParametersManager.RemoveInstance();
        BattleStageInfoManager.RemoveInstance();
        DragonSummonerSystem.RemoveInstance();
        CameraManager.RemoveInstance();
        ConnectionEffectManager.RemoveInstance();
        FadeManager.RemoveInstance();

        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();
        SceneBase.RemoveInstance();

        SceneManager.RemoveInstance();

        DialogBase.RemoveInstance();


        TimeKeeper.RemoveInstance();

        NotificationObserver.RemoveInstance();

        FacebookManager.RemoveInstance();

        HttpConnector.RemoveInstance();
        ApiConnector.RemoveInstance();
        NetworkSystem.RemoveInstance();

        StaminaManager.RemoveInstance();
        BackplateManager.RemoveInstance();

        // Unload is called through the instance, so it has to run before
        // ResourceLoader.RemoveInstance.
        ResourceLoader.Instance.Unload();
        AssetBundleManager.RemoveInstance();
        ResourceLoader.RemoveInstance();
        
        // AudioManager
        AudioManager.RemoveInstance(); //過去のBGMを破棄する必要あり。PlayBackgroundMusicで前のBGMが残留してしまうため。

        GameSystem.RemoveInstance();

        PlayerData.Destroy();

        Boot.RemoveInstance();

        Debug.LogWarning("再起動を行います");
        // Once every instance above has been removed, loads the Main scene with the legacy
        // Application.LoadLevel call.
        Application.LoadLevel("Main");
    }
}

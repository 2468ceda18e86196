/*
 * Base component for a scene's root object, reached by other scripts through a static reference.
 * Awake stores the newest instance and OnDestroy clears it, so GetNowScene and GetInstance return
 * the live scene, or null between scenes. Start binds every listed canvas to the main camera,
 * hides the black screen and loads the listed resources in memory, and only then calls PostStart
 * for subclasses. PreloadAssetBundles is a coroutine that queues bundle loads built from the two
 * overridable lists, while the scene-change and highlight methods forward to SceneManager and
 * UIHighlight.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

// シーン遷移条件のゲームオブジェクトにつけるスクリプト
public class SceneBase : MonoBehaviour
{
    [SerializeField]
    protected Camera m_MainCamera;
	[SerializeField]
	private List<Canvas> m_SceneCanvasList;
	[SerializeField]
	private Image m_BlackScreen;
	[SerializeField]
	protected List<string> m_OneSceneInMemoryLoadFullPathList = new List<string>();

    // スレートに同じ名前のスクリプトが重複して入るのをケアし、1つのインスタンスに集約する為のstatic
    private static SceneBase m_Instance;
	/// <summary>
	/// Static, so one value is shared by every subclass; RemoveInstance resets it to None.
	/// </summary>
	protected static SceneType m_SceneType;
	public List<Canvas> SceneCanvasList { get { return m_SceneCanvasList; } }
	public Image BlackScreen { get { return m_BlackScreen; } }

	// 他のスクリプトからシーンベースのモノ取って来れるようにする
	public static SceneBase GetNowScene()
	{
		return m_Instance;
	}

	private void OneSceneInMemoryLoad()
	{
		for( int i = 0; i < m_OneSceneInMemoryLoadFullPathList.Count; ++i )
		{
			ResourceLoader.OneSceneInMemoryLoad( m_OneSceneInMemoryLoadFullPathList[i] );
			Debug.Log(m_OneSceneInMemoryLoadFullPathList[i] + "をシーン内でインメモリー状態にします。");
		}
	}

	public static T GetInstance<T>() where T : SceneBase
	{
		// Returns null when no scene is live or when the live one is not a T.
		return m_Instance as T;
	}

	protected virtual List<string> GetPreloadAssetPathList()
	{
		return new List<string>();
	}

	protected virtual List<string> GetPreloadAssetBundleList()
	{
		return new List<string>();
	}

	/// <summary>
	/// A task is queued only for a non-null, non-empty list, so with both lists empty the coroutine
	/// ends on its first step. Both tasks are queued before any wait, so checking them one after
	/// another still lets them load side by side, yielding one frame per unfinished check.
	/// </summary>
	public IEnumerator PreloadAssetBundles()
	{
		/// 非同期タスクを保存するリスト
		List<AssetBundleUtility.ASyncTask> asyncTaskList = new List<AssetBundleUtility.ASyncTask>(3);
		
		// プリロード処理のリスナーの設定
		List<string> assetPathList = GetPreloadAssetPathList();
		if (null != assetPathList && 0 < assetPathList.Count) {
            ApiConnector.ConnectionQueueTask task = AssetBundleLoadTasks.LoadABFromAssetPathList(assetPathList, false);

            ApiConnector.Instance.AddTask(task);
			asyncTaskList.Add (task);
		}

		List<string> assetBundleNameList = GetPreloadAssetBundleList();		
		if (null != assetBundleNameList && 0 < assetBundleNameList.Count) {
			ApiConnector.ConnectionQueueTask task = AssetBundleLoadTasks.LoadABList(assetBundleNameList);
			ApiConnector.Instance.AddTask(task);
			asyncTaskList.Add (task);
		}

		// 全ての非同期タスクの終了待ち
		int taskNum = asyncTaskList.Count;
		for(int i = 0; i < taskNum; ++i) {
			while(false == asyncTaskList[i].IsDone) {
				yield return null;
			}
		}
	}

    /// <summary> 生成時(preload_scene_listに指定する等をしてあると、起動直後)
    protected virtual void Awake ()
    {
		// シーンベースのスクリプトの重複チェック
		// preload_scene_listに指定する等をしてあると、起動直後に実行されて
		// その際はスレートに乗ったのは1つのインスタンスであろうから、それが取れる
		m_Instance = this;
    }

    /// <summary> 起動
    private void Start ()
    {
		// The main camera found at Start replaces any camera set in the inspector; if there is
		// none, an error is logged and the canvases get a null worldCamera.
		m_MainCamera = Camera.main;

        if ( null == m_MainCamera )
        {
            Debug.LogError( gameObject.name + ".m_MainCamera = null;" );
        }

    	for( int _i = 0; _i < m_SceneCanvasList.Count; ++_i)
		{
			m_SceneCanvasList[_i].worldCamera = m_MainCamera;
		}

		if( null != BlackScreen )
		{
			BlackScreen.gameObject.SetActive(false);
		}
        // PostStart runs last so subclasses find the cameras assigned and the resources already
        // loaded.
        OneSceneInMemoryLoad();
        PostStart();
    }

    protected virtual void PostStart()
    {

    }

    protected virtual void Update()
    {
    }

	public static SceneType GetSceneType()
    {
        return m_SceneType;
    }

    public static void RemoveInstance()
    {
        if (m_Instance != null)
        {
            // シーンタイプを無しにする
            SceneBase.m_SceneType = SceneType.None;
            // Unity destroys the object at the end of the frame, so GetNowScene keeps returning it
            // until OnDestroy clears the reference.
            Destroy(m_Instance.gameObject);
        }
    }

    /// <summary> スクリプトを有効にしている間破棄時 シーンを切り替える際は、一旦無効にして破棄するから、それを検知する
    protected virtual void OnDestroy ()
    {
        m_Instance = null;
    }
	
    // ボタンのEnabledを変更する
    protected void ButtonEnabled(bool enabled)
    {
        // Acts on the static instance's object, which need not be this one.
        GameUtility.SetButtonEnabled(m_Instance.gameObject, enabled);
    }

    // シーン遷移用関数
    public void OnChangeScene(string nextSceneName)
    {
        SceneManager.Instance.ChangeScene( new SceneManager.SceneBaseObject(ref m_Instance), nextSceneName );
    }

	public void OnTwoSecondBlackFadeChangeScene(string nextSceneName)
	{
		SceneManager.Instance.FadeChangeScene( nextSceneName, 1.0f, Color.black );
	}

	public void OnOneSecondBlackFadeChangeScene(string nextSceneName)
	{
		SceneManager.Instance.FadeChangeScene( nextSceneName, 0.5f, Color.black );
	}

	public void OnFadeChangeScene( string nextSceneName, float fadeTime, Color color)
	{
		SceneManager.Instance.FadeChangeScene( nextSceneName, fadeTime, color );
	}

	public void OnFadeChangeScene( string nextSceneName, float fadeOutTime, Color fadeOutcolor, float fadeInTime, Color fadeInColor)
	{
		SceneManager.Instance.FadeChangeScene( nextSceneName, fadeOutTime, fadeOutcolor, fadeInTime, fadeInColor );
	}

	public bool Highlight(string targetPath, string highlightParentPath)
	{
		// Transform.FindChild resolves each path under this scene's transform; a path that is not
		// found passes null on to the overload below.
		return Highlight
			(
				this.transform.FindChild(targetPath),
				this.transform.FindChild(highlightParentPath)
			);
	}

    // The tutorial highlight of this scene (DialogBase keeps one the same way).
    private readonly UIHighlight m_Highlight = new UIHighlight();
	public bool Highlight(Transform target, Transform highlightParent)
	{
		return m_Highlight.Highlight(BlackScreen, target, highlightParent);
	}

	public void RestoreHighlight()
	{
		m_Highlight.Restore(BlackScreen);
	}
}

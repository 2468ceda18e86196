/*
 * Builds scenes from prefabs and switches between them, loading m_StartScenePath on Start.
 * ChangeSceneCoroutine destroys the old scene object, clears the ResourceLoader cache and replaces
 * the EventSystem. It then unloads unused assets, collects garbage, and instantiates
 * Prefabs/Scenes/<name> inactive under this object. It runs that scene's SceneBase preload and
 * activates it. A non-empty ForceReplacementScenePath overrides the requested name once, and the
 * fade variants wrap the change in FadeOut and FadeIn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ゲーム開始時にシースを生成してそのシーンに切り替えるためのクラス
/// SceneBaseを実装したシーンを呼び出す
/// </summary>
public class SceneManager : MonoBehaviour
{
    //起動時（一番最初）に生成するシーン空パス
    [SerializeField]
    private string m_StartScenePath = "TitleScene";

    /// <summary>
    /// どのようはチェックがあれども、ここに記入したシーン名で遷移を行う。
    /// ATEルールを強制的に飛ばす際に使用。
    /// </summary>
	private string m_ForceReplacementScenePath = string.Empty;

	// Use this for initialization
	void Awake ()
	{
		// Whichever SceneManager wakes last overwrites the static instance, with only a warning.
		if(m_Instance!=null)
		{
			Debug.LogWarning ("SceneManager.Instanceは既に作成済で二重生成されています。　インスタンスを上書きします。");
		}
		m_Instance = this;
	}

	void Start()
	{
		ChangeScene ();
	}

	// Update is called once per frame
	void Update ()
	{
	}

    /// <summary>
    /// シーン切り替え（最初のシーンへ）
    /// </summary>
    public void ChangeScene()
    {
        // No previous scene exists at startup, so a null reference is passed and nothing is
        // destroyed.
        SceneBase dammyScene = null;
        ChangeScene(new SceneBaseObject(ref dammyScene), m_StartScenePath);
    }

	/// <summary>
	/// シーンを切り替える
	/// </summary>
	/// <param name="sceneObj">SceneBaseを格納する参照型クラス</param>
	/// <param name="trueNextSceneName">ロードする次のSceneのName</param>
	public void ChangeScene(SceneBaseObject sceneObj, string trueNextSceneName)
	{
		StartCoroutine(ChangeSceneCoroutine(sceneObj, trueNextSceneName));
    }

	/// <summary>
	/// シーンを切り替えるコルーチン
	/// </summary>
	public IEnumerator ChangeSceneCoroutine(SceneBaseObject sceneObj, string trueNextSceneName)
	{
		string nextSceneName = trueNextSceneName;
		// The override applies to exactly one transition: it is read and reset before any loading,
		// so the next change uses its own name again.
		if (System.String.Empty != this.ForceReplacementScenePath)
		{
			nextSceneName = this.ForceReplacementScenePath;
			this.ForceReplacementScenePath = System.String.Empty;
			Debug.Log("[!] シーンを<" + trueNextSceneName + ">から<" + nextSceneName + ">に強制変更しました！");
		}

		// シーンがない場合は、ログ表記を変える
		if (null == sceneObj.scene)
		{
			Debug.Log("NewScene:" + nextSceneName + " へ切り替えを試みます");
		}
		else
		{
			Debug.Log("OldScene:" + sceneObj.scene.name + " から NewScene:" + nextSceneName + " へ切り替えを試みます");
		}

		// 既に生成されているシーンは削除する　
		if (sceneObj.scene != null)
		{
			// Destroying the old scene's GameObject and nulling the holder lets the new scene be
			// stored in the same SceneBaseObject.
			GameObject.Destroy(sceneObj.scene.gameObject);
			sceneObj.scene = null;
		}
		// RomへのKey保持を全て解除
		SingletonMonoBehaviour<ResourceLoader>.Instance.Unload();
		// EventSystemも削除する
		EventSystem eventSystem = EventSystem.current;
		// The old EventSystem is destroyed and current is cleared, so the one instantiated below
		// becomes the only one.
		if (null != eventSystem)
		{
			GameObject.Destroy(eventSystem.gameObject);
			EventSystem.current = null;
			eventSystem = null;
		}
		// ひとつ挟む
		yield return null;
		// GC
		yield return Resources.UnloadUnusedAssets();
		// Collection runs after a one-frame wait and UnloadUnusedAssets, so it comes after the
		// destroyed objects and released cache entries.
		System.GC.Collect();

		// eventSystemの再度初期化
		GameObject eventSystemObject = Object.Instantiate(ReplacementResources.XLoad<GameObject>("Prefabs/System/EventSystem", true));
		// The EventSystem prefab loads with forceRawLoad, straight from Resources, and goes under
		// the GameSystem singleton rather than under the scene.
		eventSystemObject.name = "EventSystem";
		eventSystemObject.transform.SetParent(SingletonMonoBehaviour<GameSystem>.Instance.transform);
		eventSystemObject.transform.localPosition = Vector3.zero;

		// 旧シーンが残っている場合は遷移しない
		if (sceneObj.scene != null)
		{
			yield break;
		}

		// SceneBase派生クラスのゲームオブジェクトを取得する
		var prefab = ReplacementResources.XLoad<GameObject>("Prefabs/Scenes/" + nextSceneName, true);
		// A missing prefab ends the coroutine with no scene, while the EventSystem created above
		// stays.
		if (prefab == null)
		{
			yield break;
		}
		// 取得したプレハブを元にインスタンスを生成する
		GameObject _instance = GameObject.Instantiate (prefab);
		// 生成時のCloneを名前から削除する。
		_instance.name = prefab.name;
		// SceneManagerの子供として、ヒエラルキー上に出力する
		_instance.transform.parent = gameObject.transform;
		// Local position, rotation and scale are reset so the scene lines up with this object
		// whatever the prefab root's values were.
		_instance.transform.localPosition = Vector3.zero;
		_instance.transform.localRotation = Quaternion.identity;
		_instance.transform.localScale = Vector3.one;

		//【高重要】GetComponentへの処理はActive=trueより前にやらないと事前確保処理（技エフェクト等）が実行されない！
		_instance.SetActive (false);
		//シーンのコンポーネントを取得してSceneManagerのSceneに切り替える
		sceneObj.scene = _instance.GetComponent<SceneBase>();

		//シーンのAssetBundleの事前読み込み
		if(sceneObj.scene != null)
		{
			// The preload is awaited while the object is still inactive, so its components only
			// become active after their bundles are loaded.
			yield return StartCoroutine(sceneObj.scene.PreloadAssetBundles());
		}

		//シーンのゲームオブジェクトをTrueにする。
		_instance.SetActive (true);

		// ひとつ挟む
		yield return null;
	}

	/// <summary>
	/// フェードシーン変更
	/// </summary>
	private IEnumerator FadeChangeSceneCoroutine(SceneBaseObject sceneObj, string nextSceneName, float fadeTime, Color color)
	{
		yield return StartCoroutine(FadeChangeSceneCoroutine(sceneObj, nextSceneName, fadeTime, color, fadeTime, color));
	}

	/// <summary>
	/// シーンを切り替えるコルーチン
	/// </summary>
	private IEnumerator FadeChangeSceneCoroutine(SceneBaseObject sceneObj, string nextSceneName, float fadeOutTime, Color fadeOutcolor, float fadeInTime, Color fadeInColor)
	{
		yield return StartCoroutine(FadeManager.Instance.FadeOut(fadeOutTime, fadeOutcolor));

		yield return StartCoroutine(ChangeSceneCoroutine(sceneObj, nextSceneName));

		// FadeIn is started but not awaited, so this coroutine finishes while the fade-in is still
		// running.
		StartCoroutine(FadeManager.Instance.FadeIn(fadeInTime, fadeInColor));
	}

	/// <summary>
	/// シーンを切り替える
	/// </summary>
	public void FadeChangeScene(string nextSceneName, float fadeTime, Color color)
	{
        SceneBase scenes = SceneBase.GetInstance<SceneBase>();
        StartCoroutine(FadeChangeSceneCoroutine(new SceneBaseObject(ref scenes), nextSceneName, fadeTime, color));
	}

	/// <summary>
	/// シーンを切り替える
	/// </summary>
	public void FadeChangeScene(string nextSceneName, float fadeOutTime, Color fadeOutcolor, float fadeInTime, Color fadeInColor)
	{
        SceneBase scenes = SceneBase.GetInstance<SceneBase>();
        StartCoroutine(FadeChangeSceneCoroutine(new SceneBaseObject(ref scenes), nextSceneName, fadeOutTime, fadeOutcolor, fadeInTime, fadeInColor));
	}

    /// <summary>
    /// 参照型Scene構造体
    /// ref型ではうまく機能しなかった際に使用
    /// </summary>
    public class SceneBaseObject
    {
        public SceneBaseObject(ref SceneBase scene)
        {
            this.scene = scene;
			// The caller's variable is nulled, so afterwards only this holder points at the scene.
			scene = null;
        }
        public SceneBase scene;
    }

    /// <summary>
    /// テスト用
    /// 次に遷移するシーン名を返すリクエスト
    /// どのようはチェックがあれども、ここに記入したシーン名で遷移を行う。
    /// ATEルールを強制的に飛ばす際に使用。
    /// </summary>
    public string ForceReplacementScenePath
    {
        get { return m_ForceReplacementScenePath; }
        set { m_ForceReplacementScenePath = value; }
    }

    public string StartScenePath
    {
        get { return m_StartScenePath; }
        set { m_StartScenePath = value; }
    }

	private static SceneManager m_Instance = null;
	public static SceneManager Instance
	{
		get
		{
			if(m_Instance == null)
			{
					Debug.LogWarning("SceneManager.m_Instance = null;");
			}
			return m_Instance;
		}
	}

	public static void RemoveInstance()
	{
		if(m_Instance != null)
		{
			// This destroys the whole GameObject, including any scene instantiated as its child.
			UnityEngine.Object.Destroy(m_Instance.gameObject);
			m_Instance = null;
		}
	}
}

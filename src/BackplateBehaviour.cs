/*
 * Marks an object that can hold the shared backplate image. BackplateManager sets the flag on
 * whichever registered behaviour holds the image, and Start registers the object when the flag was
 * ticked in the inspector.
 */
using UnityEngine;

public class BackplateBehaviour : MonoBehaviour
{
	//
	// 定義
	//


	//
	// 定数
	//

	//
	// メンバ変数
	//

	// 背景にグレースケール処理用のオブジェクトがスポーンされているか
	[SerializeField]
	private bool m_IsBackplateObjectStore = false;
	public bool IsBackplateObjectStore
	{
		get
		{
			return m_IsBackplateObjectStore;
		}
		set
		{
			m_IsBackplateObjectStore = value;
		}
	}

	// 設定色
	[SerializeField]
	private Color m_SettingColor = new Color(0f, 0f, 0f, 0.5f);
	public Color SettingColor
	{
		get
		{
			return m_SettingColor;
		}
	}

	//
	// プロパティ
	//


	//
	// パブリック関数
	//

	//
	// プライベート関数
	//

	// Use this for initialization
	void Start()
	{
		// グレースケール処理を有効にしていない時

		if (!m_IsBackplateObjectStore)
		{
			return;
		}

		BackplateManager.Instance.AddBackplateBehaviour(this);
	}

	void OnDestroy()
	{
		// nullだったらすでにグレースケール処理が解除されている
		if (BackplateManager.Instance == null)
		{
			return;
		}

		BackplateManager.Instance.RemoveBackplateBehaviour(this);
	}

	/// <summary>
	/// 背景色設定呼び出し
	/// </summary>
	public void BackplateSetting()
	{
		// グレースケールが有効になっていた場合は以下の処理は行わない
		if (m_IsBackplateObjectStore)
		{
			return;
		}

		// Registering clears every other behaviour's flag and moves the image under this object,
		// so a second call while holding it does nothing.
		BackplateManager.Instance.AddBackplateBehaviour(this);
	}

	/// <summary>
	/// 背景色解除
	/// </summary>
	public void BackplateReset()
	{
		// グレースケールが有効になっていない場合は以下の処理は行わない
		if (!m_IsBackplateObjectStore)
		{
			BackplateManager.Instance.RemoveBackplateBehaviour(this);
			return;
		}

		BackplateManager.Instance.RemoveBackplateBehaviour(this);
	}
}

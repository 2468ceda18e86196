/*
 * Shares one UI Image among registered BackplateBehaviour objects. Adding one moves the image
 * under it, tints it with that object's color and sets its flag while clearing all the others, so
 * at most one flag is set. Removing one gives the image back to the last remaining entry, or parks
 * it under the manager and disables it once the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BackplateManager : SingletonMonoBehaviour<BackplateManager>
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

	// 現在、背景色が有効になっているBackplateBehaviourのリスト
	[SerializeField]
	private List<BackplateBehaviour> m_BackplateBehaviourList = new List<BackplateBehaviour>();

	// 背景色用のImageの変数
	[SerializeField]
	private Image m_BackplateImage;
	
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
		// nullだったらインスペクター設定がされていない
		if (m_BackplateImage == null)
		{
			Debug.LogError("GrayscaleManager.m_GrayscaleObjectがnullです。\u3000インスペクター設定をして下さい。");
		}
	}

	/// <summary>
	/// BackplateBehaviourを追加する
	/// </summary>
	/// <param name="backplateBehaviour"></param>
	public void AddBackplateBehaviour(BackplateBehaviour backplateBehaviour)
	{
		// グレースケールリストに追加
		if (!m_BackplateBehaviourList.Contains(backplateBehaviour))
		{
			// An entry that is already listed keeps its position, so the last remaining entry
			// after a removal is the last one first registered, not the one set most recently.
			m_BackplateBehaviourList.Add(backplateBehaviour);
		}

		// 全登録BackplateBehaviourの背景初期化処理
		for (int i = 0; i < m_BackplateBehaviourList.Count; i++)
		{
			m_BackplateBehaviourList[i].IsBackplateObjectStore = false;
		}

		// グレースケール処理
		backplateBehaviour.IsBackplateObjectStore = true;
		m_BackplateImage.enabled = true;
		m_BackplateImage.color = backplateBehaviour.SettingColor;
		m_BackplateImage.gameObject.transform.SetParent(backplateBehaviour.transform);
		// Scale and position are reset relative to the new parent, so the image sits at the
		// parent's origin wherever it was before.
		m_BackplateImage.gameObject.transform.localScale = Vector3.one;
		m_BackplateImage.gameObject.transform.localPosition = Vector3.zero;
		m_BackplateImage.gameObject.layer = backplateBehaviour.gameObject.layer;
	}

	/// <summary>
	/// BackplateBehaviourを削除する
	/// </summary>
	/// <param name="backplateBehaviour"></param>
	public void RemoveBackplateBehaviour(BackplateBehaviour backplateBehaviour)
	{
		// 入ってないので削除する必要なし
		if (!m_BackplateBehaviourList.Contains(backplateBehaviour))
		{
			return;
		}

		// 全登録BackplateBehaviourの背景初期化
		for (int i = 0; i < m_BackplateBehaviourList.Count; i++)
		{
			m_BackplateBehaviourList[i].IsBackplateObjectStore = false;
		}

		// 削除
		m_BackplateBehaviourList.Remove(backplateBehaviour);

		// リスト内にBackplateBehaviourが残っていた場合は一番最後のBackplateオブジェクトのBackplateSettingを呼び出す
		if (m_BackplateBehaviourList.Count > 0)
		{
			// The flags were cleared just above, so BackplateSetting passes its guard and calls
			// AddBackplateBehaviour, which finds the entry already listed and only reattaches the
			// image.
			m_BackplateBehaviourList[m_BackplateBehaviourList.Count - 1].BackplateSetting();
		}
		// BackplateBehaviourが一つもなかった場合は削除
		else
		{
			m_BackplateImage.gameObject.transform.SetParent(gameObject.transform);
			m_BackplateImage.enabled = false;
		}
	}
}

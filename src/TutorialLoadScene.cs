/*
 * Fades in from white, then starts a one-second white fade into BattleStageScene. MainProcess is
 * started from PostStart and waits for the fade-in to finish before changing scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NetworkHelper;
using UnityEngine.UI;

/// <summary>
/// チュートリアルで遷移するAssetBudnle不要の読み込みシーン
/// </summary>
public class TutorialLoadScene : SceneBase
{
	protected override void Awake ()
	{
		base.Awake ();
		m_SceneType = SceneType.TutorialLoad;
	}

	protected override void PostStart ()
	{
		base.PostStart ();
		StartCoroutine (MainProcess ());
	}

	protected override void Update ()
	{
		base.Update ();
	}

	private IEnumerator MainProcess ()
	{
		// 画面演出
		SingletonMonoBehaviour<FadeManager>.Instance.SetFadeImageAlpha (1.0f);
		yield return StartCoroutine(SingletonMonoBehaviour<FadeManager>.Instance.FadeIn(1.0f, Color.white));

		OnFadeChangeScene ("BattleStageScene", 1.0f, Color.white);

		yield break;
	}
}

/*
 * Shows a one-time mission intro effect on screen and then starts the stage BGM.
 * ShowMissionObjectUIMain loads the effect prefab chosen by mission type and keeps it hidden until
 * any fade ends. It then plays the start sound, parents the effect under m_MissionHangar with the
 * serialized sorting settings, and waits until the effect object is destroyed before hiding this
 * object again. ShowMissionObjectUI steps that coroutine frame by frame and calls exitDelegate
 * once it finishes.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 戦闘ステージシーンのミッション関連の動作を管理します。
/// </summary>
public class BattleStageMissionBehaviour : MonoBehaviour
{
	#region serialized members

	/// <summary>
	/// m_MissionHangarオブジェクトの参照。
	/// </summary>
	[SerializeField]
	private GameObject m_MissionHangar;
	/// <summary>
	/// エフェクトのSortingOrder。
	/// </summary>
	[SerializeField]
	private int m_EffectSortingOrder;
	/// <summary>
	/// エフェクトのSortingLayerType。
	/// </summary>
	[SerializeField]
	private SortingLayerType m_EffectSortingLayerType = SortingLayerType.UI;

	#endregion

	/// <summary>
	/// ミッションタイプに応じたミッションオブジェクトを画面に表示（１回だけ）します。
	/// </summary>
	/// <returns>The mission object to user interface.</returns>
	/// <param name="battleStageScene">Battle stage scene.</param>
	public IEnumerator ShowMissionObjectUI(BattleStageSceneMissionType missionType, BattleStageScene battleStageScene, Action exitDelegate)
	{
		// The inner coroutine is stepped by hand and null is yielded each frame, so any value it
		// yields only counts as a one-frame wait.
		IEnumerator enumerator = ShowMissionObjectUIMain(missionType, battleStageScene);
		while (enumerator.MoveNext())
			yield return null;
		
		// This also runs when the inner coroutine stopped early because no effect could be
		// created.
		if (null != exitDelegate)
			exitDelegate();
		
		yield break;
	}

	private IEnumerator ShowMissionObjectUIMain(BattleStageSceneMissionType missionType, BattleStageScene battleStageScene)
	{

		GameObject showMissionObject = null;

		switch (missionType)
		{
			case BattleStageSceneMissionType.MissionDefeatBoss:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_defeat_boss", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionDefeatEnemies:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_defeat_enemies", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionDefeatPortal:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_defeat_portal", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionReadyBattle:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_ready_battle", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionDefendCastle:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_defend_castle", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionSurviveTime:
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_survive_time", false)) as GameObject;
				break;

			case BattleStageSceneMissionType.MissionTutorial:
				// The tutorial reuses the defeat-boss effect prefab.
				showMissionObject = Instantiate(ReplacementResources.XLoad("Prefabs/Effects/Effect_mission_defeat_boss", false)) as GameObject;
				break;

			// An unknown type leaves showMissionObject null, so the null check below ends the
			// coroutine.
			default:
				Debug.LogError("ミッションタイプの指定がありません。外部のステージデータを確認して下さい。");
				break;
		}

		if (null == showMissionObject)
		{
			Debug.LogError(this.name + " : ミッションオブジェクトがnullです。");
			yield break;
		}

		// The effect is hidden so it does not play while the screen is still fading.
		showMissionObject.SetActive(false);

		// フェード中は待機
		while (SingletonMonoBehaviour<FadeManager>.Instance.IsDuringFade)
			yield return null;

		// The start sound is not looped, and StartGameBGM is handed to the player as its callback.
		AudioPlayer.PlayBGM("SFX_game_start", "BGM", false, StartGameBGM);

		// This object is only active while the effect is shown and is deactivated again after the
		// effect is gone.
		gameObject.SetActive(true);
		showMissionObject.transform.SetParent(m_MissionHangar.transform);
		// SetParent keeps the world transform by default, so local scale and position are reset to
		// sit exactly at the hangar.
		showMissionObject.transform.localScale = Vector3.one;
		showMissionObject.transform.localPosition = Vector3.zero;
		GameUtility.SetSortingLayer(showMissionObject, m_EffectSortingLayerType, m_EffectSortingOrder);

		showMissionObject.SetActive(true);

		// Unity's null check becomes true once the object is destroyed, so this loop only ends
		// when the effect destroys itself.
		while (null != showMissionObject)
			yield return null;

		gameObject.SetActive(false);

		yield break;
	}

	/// <summary>
	/// ゲーム中のBGMを流します
	/// </summary>
	private void StartGameBGM()
	{
		// The stage's own BGM name comes from the scene's stage info and is played looped.
		AudioPlayer.PlayBGM(BattleStageScene.BattleStageSceneInstance.BattleStageInfoContainer.BGMName, "BGM", true);
	}

}

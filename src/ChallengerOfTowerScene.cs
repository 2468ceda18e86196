/*
 * Runs the tower stage-select screen. Awake sets the scene type, starts the main BGM looping and
 * fills the stage buttons with one floor label per battle stage. Update then rewrites the stamina
 * label every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// チャレンジャータワー画面のManagerクラス.
/// </summary>
public class ChallengerOfTowerScene : SceneBase
{
	// ステージ名(Provisional).
	const string PROVISIONAL_STAGE_NAME = "階";

	#region === Field ===
	public Canvas m_UI_Canvas;

	[ SerializeField ] StageSelectButtonManager m_StageSelectButtonManager;

	[ SerializeField ] Text m_LifeText;
	#endregion === Field ===

	#region === MonoBehaviour Override ===
	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		m_SceneType = SceneType.ChallengerOfTower;

		AudioPlayer.PlayBGM( "BGM_main", "BGM", true );
		
		// 固有処理.
		StageSelectButtonInit();
	}

	protected override void PostStart() {
		// @Override
		base.PostStart();
		
		// 固有処理.
	}
	
	protected override void Update() {
		// @Override
		base.Update();
		
		// 固有処理.
		StaminaTextUpdate();
	}
	#endregion === MonoBehaviour Override ===

	#region === Function ===
	/// <summary>
	/// ライフテキスト項目の更新.
	/// </summary>
	void StaminaTextUpdate() {
		// Runs every frame from Update, so the label always shows whatever GetStaminaText returns
		// at that moment.
		m_LifeText.text = StaminaManager.Instance.GetStaminaText();
	}

	/// <summary>
	/// ステージ選択画面のボタン群の初期化.
	/// </summary>
	void StageSelectButtonInit(){
		// Labels are the 1-based stage index followed by PROVISIONAL_STAGE_NAME, so three stages
		// give "1階", "2階", "3階". SelectStageButtonInit is called only after the whole list is
		// filled.
		m_StageSelectButtonManager.provisionalStageNameList = new string[BattleStageInfoManager.Instance.GetBattleStageNum()];
		for( int i = 0; i < BattleStageInfoManager.Instance.GetBattleStageNum(); i++ ){
			m_StageSelectButtonManager.provisionalStageNameList[i] = ( i + 1 ) + PROVISIONAL_STAGE_NAME;
		}
		m_StageSelectButtonManager.SelectStageButtonInit();
	}
	/// <summary>
	/// OnReturnClickボタンを押した時の処理.
	/// </summary>
	public void OnReturnClick( string nextSceneName )
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		OnChangeScene(nextSceneName);
	}
	#endregion === Function ===
}

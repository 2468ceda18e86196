/*
 * Runs the defense-battle stage-select screen. Awake sets the scene type and BGM, then TextInit
 * uses this game week's master record to set the title and the button manager's parentID, and
 * swaps the four difficulty labels for master text. StageSelectButtonInit runs after TextInit
 * because it spreads those labels over the stage buttons. PostStart writes the stamina text once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 防衛戦画面のManagerクラス.
/// </summary>
public class DefensiveBattleScene : SceneBase
{
	/// <summary>
	/// Default labels, overwritten in TextInit; StageSelectButtonInit needs exactly four entries
	/// because it indexes by i % 4.
	/// </summary>
	private string[] PROVISIONAL_STAGE_NAME = new string[4]{"簡単", "普通", "難しい", "超難しい"};

	#region === Field ===
	public Canvas m_UI_Canvas;

	[ SerializeField ] StageSelectButtonManager m_StageSelectButtonManager;

	[ SerializeField ] Text m_LifeText;
	[ SerializeField ] Text m_TitleText;

	#endregion === Field ===

	#region === MonoBehaviour Override ===
	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		m_SceneType = SceneType.DefensiveBattle;
		
		AudioPlayer.PlayBGM( "BGM_main", "BGM", true );

		// 固有処理.
		TextInit();
		StageSelectButtonInit();
	}
	
	protected override void PostStart() {
		// @Override
		base.PostStart();
		
		// 固有処理.
		m_LifeText.text = StaminaManager.Instance.GetStaminaText();
	}
	
	protected override void Update() {
		// @Override
		base.Update();
		
		// 固有処理.
	}
	#endregion === MonoBehaviour Override ===

	#region === Function ===
	/// <summary>
	/// テキスト項目の初期化.
	/// </summary>
	void TextInit() {
		MasterDataManager masterDB = PlayerData.Instance.GetMasterDataManager();
		// The record chosen by the current game week supplies both the title text ID and the
		// parentID handed to the button manager.
		MasterDefensiveBattleRecord record = masterDB.GetMasterDefensiveBattleTable().Find( TimeKeeper.GetInstance().GetGameWeek() );
		m_TitleText.text = masterDB.GetMasterTextTable().GetText(record.text_id);
		m_StageSelectButtonManager.parentID = record.defensive_id;

		PROVISIONAL_STAGE_NAME[0] = masterDB.GetMasterTextTable().GetText("DESCRIPTION_EASY");
		PROVISIONAL_STAGE_NAME[1] = masterDB.GetMasterTextTable().GetText("DESCRIPTION_NORMAL");
		PROVISIONAL_STAGE_NAME[2] = masterDB.GetMasterTextTable().GetText("DESCRIPTION_HARD");
		PROVISIONAL_STAGE_NAME[3] = masterDB.GetMasterTextTable().GetText("DESCRIPTION_VERYHARD");
	}
	/// <summary>
	/// ステージ選択画面のボタン群の初期化.
	/// </summary>
	void StageSelectButtonInit(){
		// Stage labels cycle through the four difficulties: with six stages, indices 0 to 5 give
		// remainders 0,1,2,3,0,1, that is easy, normal, hard, very hard, easy, normal.
		m_StageSelectButtonManager.provisionalStageNameList = new string[BattleStageInfoManager.Instance.GetBattleStageNum( QuestType.DefensiveBattle )];
		int Remainder = 0;
		for( int i = 0; i < m_StageSelectButtonManager.provisionalStageNameList.Length; i++ ){
			Remainder = i;
			Remainder %= 4;
			m_StageSelectButtonManager.provisionalStageNameList[i] = PROVISIONAL_STAGE_NAME[Remainder];
		}
		m_StageSelectButtonManager.SelectStageButtonInit();
	}
	/// <summary>
	/// OnReturnClickボタンを押した時の処理.
	/// </summary>
	public void OnReturnClick( string nextSceneName )
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		QuestTopDialog.transitionType = QuestTopDialog.TransitionType.None;
		OnChangeScene(nextSceneName);
	}
	#endregion === Function ===
}

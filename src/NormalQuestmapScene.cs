using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// 通常クエストマップ画面のManagerクラス.
/// </summary>
public class NormalQuestmapScene : SceneBase
{
	// マップボタンの名前.
	const string MAP_BUTTON_NAME = "Map_";
	
	#region === Field ===
	public Canvas m_UI_Canvas;
	
	[SerializeField] Text m_LifeText;
	#endregion === Field ===
	
	#region === Property ===
	/// <summary>
	/// 遷移タイプを取得or設定. The quest screens share one transition state, kept by QuestTopDialog
	/// (static, so it survives scene loads: a battle sets it before this scene loads).
	/// </summary>
	public static DialogBase.TransitionType transitionType{
		get{ return QuestTopDialog.transitionType; }
		set{ QuestTopDialog.transitionType = value; }
	}
	
	/// <summary>
	/// マップIDを取得.
	/// </summary>
	public static int mapID{
		get{ return QuestTopDialog.mapID; }
	}
	#endregion === Property ===

	#region === MonoBehaviour Override ===
	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		m_SceneType = SceneType.NormalQuestmap;
		
		AudioPlayer.PlayBGM( "BGM_main", "BGM", true );

		// 固有処理.
		JudgeTransition();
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
	/// 遷移の判定.
	/// </summary>
	private void JudgeTransition() {
		if( transitionType != DialogBase.TransitionType.None ) {
			// A pending transition reopens the map dialog as soon as the scene loads.
			ShowNormalQuestDialog();
		}
	}

	/// <summary>
	/// ライフテキスト項目の更新.
	/// </summary>
	void StaminaTextUpdate() {
		m_LifeText.text = StaminaManager.Instance.GetStaminaText();
	}
	
	/// <summary>
	/// OnReturnClickボタンを押した時の処理.
	/// </summary>
	public void OnReturnClick( string nextSceneName )
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		OnChangeScene(nextSceneName);
	}
	
	/// <summary>
	/// マップボタンを押した時の処理.
	/// </summary>
	public void OnMapClick( GameObject _obj )
	{
		// The button name must be "Map_" followed by digits: "Map_3" gives map ID 3, and any other
		// name makes int.Parse throw.
		QuestTopDialog.mapID = int.Parse( Regex.Replace( _obj.name, MAP_BUTTON_NAME, string.Empty ) );
		ShowNormalQuestDialog();
	}
	
	/// <summary>
	/// 通常クエストダイアログ表示.
	/// </summary>
	private void ShowNormalQuestDialog(){
		// デフォルトは経路１.
		if( mapID == 0 ) {
			// Map ID 0 means no map was picked yet, so map 1 is used.
			QuestTopDialog.mapID = 1;
		}
		
		SelectMapDialog.ShowDialog( m_UI_Canvas.gameObject.transform, NormalQuestDialogCallback );
	}
	
	/// <summary>
	/// 通常クエストダイアログコールバック.
	/// </summary>
	/// <param name="result">Result.</param>
	public void NormalQuestDialogCallback( object result ){
	}
	#endregion === Function ===
}

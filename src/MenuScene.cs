/*
 * Drives the main menu: it shows currency and stamina and opens each feature dialog from its
 * button. After a dialog closes it rechecks the login bonus and refreshes the coin and gem text.
 * On entry from the title it shows news and then calls LoginBonus; otherwise it opens the quest
 * dialog, and during the tutorial it does neither. LoginBonus sends MenuEnter, may show the bonus
 * dialog, and finishes in CheckPresent, which toggles the mail and mission badges.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu画面のManagerクラス.
/// </summary>
public class MenuScene : SceneBase
{
	// タイトルでタップしてからの遷移かフラグ.
	public bool transitionFromTitle;
	
	#region === Field ===
	public Canvas m_UI_Canvas;
	
	// テスト用にフィールドを作成.
	public Text m_HaveCoinText;
	public Text m_HaveGemText;
	public Text m_StaminaText;
	public Text m_StaminaTimeText;
	
	// ログインボーナスの日数.
	int loginBonusIndex;
	
	[SerializeField] Image accountImage;

	[SerializeField] GameObject mailPresentBox;
	[SerializeField] GameObject achievementPresentBox;
	
	[SerializeField] GameObject questObj;
	[SerializeField] GameObject unitObj;
	[SerializeField] GameObject heroObj;
	[SerializeField] GameObject eventObj;
	#endregion === Field ===

	protected override List< string > GetPreloadAssetPathList(){
		List<string> assetPathList = new List<string>();
		
		assetPathList.Add("Graphics/Texture/UI/events_banner_atlas");
		
		return assetPathList;
	}

	#region === MonoBehaviour Override ===
	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		transitionFromTitle = ( m_SceneType == SceneType.Title ) ? true : false;
		
		// The check above must stay before this assignment: it reads m_SceneType after base.Awake
		// but before this scene sets Menu, and that value decides transitionFromTitle.
		m_SceneType = SceneType.Menu;

		AudioPlayer.PlayBGM( "BGM_main", "BGM", true );
	}
	
	protected override void PostStart() {
		// @Override
		base.PostStart();
		
		// 固有処理.
		TextInit();

		CheckFacebookLogin();
		
		// 特別処理.
		if( TutorialManager.IsPlayingTutorial) {
			// During the tutorial neither news nor the quest dialog opens, so LoginBonus is not
			// reached from here.
			return ;
		}

		if( transitionFromTitle ) {
			//  タイトル画面からの場合にニュースを表示する.
			NewsDialog.ShowDialog( m_UI_Canvas.gameObject.transform, OnHideNewsCallback );
		} else {
			// クエストへ遷移.	
			OnQuestTopDialog();
		}
	}
	
	protected override void Update() {
		// @Override
		base.Update();
		
		// Both stamina labels are rewritten every frame, unlike coin and gem text, which change
		// only in TextInit and TextUpdate.
		m_StaminaText.text = StaminaManager.Instance.GetStaminaText();
		m_StaminaTimeText.text = StaminaManager.Instance.GetStaminaTimerText();
	}
	#endregion === MonoBehaviour Override ===

	#region === Function ===
	/// <summary>
	/// テキスト項目の更新.
	/// </summary>
	private void TextUpdate() {
		Player player = PlayerData.Instance.GetPlayer();

		m_HaveCoinText.text = player.GetHaveGold().ToString();
		m_HaveGemText.text = player.GetHaveGem().ToString();
	}

	/// <summary>
	/// Same body as TextUpdate; called once from PostStart before any dialog opens.
	/// </summary>
	private void TextInit() {
		Player player = PlayerData.Instance.GetPlayer();

		m_HaveCoinText.text = player.GetHaveGold().ToString();
		m_HaveGemText.text = player.GetHaveGem().ToString();
	}
	void CheckFacebookLogin(){
	       // The account image keeps its scene-assigned sprite unless the Facebook login is
	       // active.
	       if(FacebookManager.Instance.IsLogined){
		       this.accountImage.sprite = FacebookManager.Instance.MyInfo.Picture;
	       }
	}
	/// <summary>
	/// ボタンを押した時の処理.
	/// </summary>
	public void OnQuestClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		OnQuestTopDialog();
	}

	private void OnQuestTopDialog(){
		// Feature buttons stay hidden while the quest dialog is open; only QuestTopDialogCallback
		// shows them again.
		ActiveButton(false);
		QuestTopDialog.ShowDialog( m_UI_Canvas.gameObject.transform, QuestTopDialogCallback, this );
	}
	void QuestTopDialogCallback( object result ){
		ActiveButton(true);
		CheckLoginBonus();
		TextUpdate();
	}
	/// <summary>
	/// クエスト生成中はボタンを不可視にし表示されないようにする
	/// </summary>
	private void ActiveButton(bool active){
		questObj.SetActive(active);
		unitObj.SetActive(active);
		heroObj.SetActive(active);
		eventObj.SetActive(active);
	}
	/// <summary>
	/// ボタンを押した時の処理(UnitClick)
	/// </summary>
	public void OnUnitClick()
	{
		UnitTopDialog.ShowDialog( m_UI_Canvas.gameObject.transform, UnitTopDialogCallback );
	}
	void UnitTopDialogCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	/// <summary>
	/// ボタンを押した時の処理(Hero).
	/// </summary>
	public void OnHeroClick()
	{
		HeroTopDialog.ShowDialog( m_UI_Canvas.gameObject.transform, HeroTopDialogCallback );
	}
	void HeroTopDialogCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	/// <summary>
	/// ボタンを押した時の処理(Account).
	/// </summary>
	public void OnAccountClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D" );
	}

	/// <summary>
	/// ボタンを押した時の処理(Gem).
	/// </summary>
	public void OnGemClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// Gem, shop and gacha buttons open the same ShopDialog, differing only in the first tab
		// (Premium, Random, Gacha) and the close callback.
		ShopDialog.ShowDialog( m_UI_Canvas.transform, OnHideShopCallback, new ShopDialog.Args(){ firstShopType = ShopType.Premium } );
	}

	/// <summary>
	/// ボタンを押した時の処理(Mail).
	/// </summary>
	public void OnMailClick()
	{
		ReceiveBoxDialog.ShowDialog( m_UI_Canvas.gameObject.transform, OnHideReceiveBoxCallback );
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

	}

	/// <summary>
	/// ボタンを押した時の処理(Setting).
	/// </summary>
	public void OnSettingClick()
	{
		SettingDialog.ShowDialog( m_UI_Canvas.gameObject.transform, SettingDialogCallback );
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
	}

	void SettingDialogCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	/// <summary>
	/// ボタンを押した時の処理(Event).
	/// </summary>
	public void OnEventClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		NewsDialog.ShowDialog( m_UI_Canvas.gameObject.transform, EventDialogCallback );
	}

	void EventDialogCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	/// <summary>
	/// ボタンを押した時の処理(Mission).
	/// </summary>
	public void OnMissionClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// The mission dialog receives the day value that LoginBonus stores with SetLoginBonusDay.
		AchievementDialog.ShowDialog( m_UI_Canvas.transform, OnHideAchievementCallback, new AchievementDialog.Args(){ loginday = PlayerData.Instance.GetPlayer().GetLoginBonusDay() } );
	}

	/// <summary>
	/// ボタンを押した時の処理(Social).
	/// </summary>
	public void OnSocialClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		FriendListDialog.ShowDialog( m_UI_Canvas.gameObject.transform, OnHideFriendListCallback );
	}

	/// <summary>
	/// ボタンを押した時の処理**Debug(Shop).
	/// </summary>
	public void OnShopClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		ShopDialog.ShowDialog( m_UI_Canvas.transform, OnHideShopCallback, new ShopDialog.Args(){ firstShopType = ShopType.Random } );
	}

	/// <summary>
	/// ボタンを押した時の処理(Gacha)).
	/// </summary>
	public void OnGachaClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		ShopDialog.ShowDialog( m_UI_Canvas.transform, OnHideGachaCallback, new ShopDialog.Args(){ firstShopType = ShopType.Gacha } );
	}

	/// <summary>
	/// Every dialog close callback runs CheckLoginBonus then TextUpdate, so CheckNextDay is
	/// re-evaluated and the coin and gem text refreshed each time one closes.
	/// </summary>
	void OnHideReceiveBoxCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	void OnHideAchievementCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	void OnHideFriendListCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	void OnHideShopCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	void OnHideGachaCallback( object result ){
		CheckLoginBonus();
		TextUpdate();
	}

	/// <summary>
	/// ログインボーナスのチェック.
	/// </summary>
	private void CheckLoginBonus(){
		if( TutorialManager.IsPlayingTutorial ) {
			return;
		}

		// 基本的にここはシーン遷移の度に呼ばれるので、日付が切り替わった時と見て処理を簡易化しておく.
		if( PlayerData.Instance.GetPlayer().CheckNextDay() ) {
			LoginBonus();
		} else {
			// スキップ.
			CheckPresent();
		}
	}

	/// <summary>
	/// ログインボーナス選択.
	/// </summary>
	private void LoginBonus(){
		// SendMenuEnter
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = ( NetworkHelper.ResponseRoot.Result result )=>{
			// menuEnter.l is both stored with SetLoginBonusDay and passed to LoginBonusDialog.
			// Only when menuEnter.i equals 1 does the dialog open; any other value goes straight
			// to CheckPresent.
			NetworkHelper.MenuEnter.Result menuEnter = result as NetworkHelper.MenuEnter.Result;
			
			// ログインボーナス日数を反映.
			PlayerData.Instance.GetPlayer().SetLoginBonusDay( menuEnter.l );
			
			if( menuEnter.i == 1 ){
				LoginBonusDialog.ShowDialog( m_UI_Canvas.gameObject.transform, OnHideLoginBonusCallback, menuEnter.l );
			} else {
				CheckPresent();
			}
		};
		// The request carries the value TutorialManager.PopTutorialState returns at the moment it
		// is queued; onComplete handles the response.
		ApiConnector.Instance.AddConnection( new NetworkHelper.MenuEnterConnection( onComplete, m_UI_Canvas.transform, TutorialManager.PopTutorialState() ) );
	}
	
	/// <summary>
	/// ログインボーナスを受け取ったあとの処理.
	/// </summary>
	/// <param name="result">Result.</param>
	private void OnHideLoginBonusCallback( object result ){
		CheckPresent();
	}
	
	/// <summary>
	/// プレゼント、報酬をチェック.
	/// </summary>
	private void CheckPresent(){
		// Badges are left as they are when GetNotificationInfo returns null. Otherwise each box
		// shows when its count is above zero, e.g. g = 3 shows the mail box and m = 0 hides the
		// mission box.
		PlayerData.BadgeData badgeData = PlayerData.Instance.GetNotificationInfo();
		if( null != badgeData ) {
			if( badgeData.g > 0 ) {
				ShowPresentBox(  mailPresentBox, true );
			} else {
				ShowPresentBox(  mailPresentBox, false );
			}

			if( badgeData.m > 0 ) {
				ShowPresentBox(  achievementPresentBox, true );
			} else {
				ShowPresentBox(  achievementPresentBox, false );
			}
		}
	}

	/// <summary>
	/// The null check skips a box that was never assigned instead of throwing.
	/// </summary>
	private void ShowPresentBox( GameObject Obj, bool flg ){
		if( Obj != null ) {
			Obj.SetActive( flg );
		}
	}
	
	/// <summary>
	/// News shown on arrival from the title leads straight to LoginBonus, without the CheckNextDay
	/// test that CheckLoginBonus applies.
	/// </summary>
	private void OnHideNewsCallback( object result ){
		LoginBonus();
	}
	#endregion === Function ===
}

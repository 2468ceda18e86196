/*
 * Shows the PvP league screen: after start it fills the stamina and tab labels, then sends a
 * league entry request, first fetching Facebook friend ids when the player is logged in. When the
 * league is in the Holding state, the response fills the score and league texts. It then builds
 * one player array per tab in pvpUserDataList, after an optional Facebook name lookup. Update
 * rebuilds the list view while initializeView is false and refreshes the remaining-time text every
 * frame. Tab buttons go through ActiveTab, which swaps sprites, stores currentTab and rebuilds the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// PvP画面クラス.
/// </summary>
public class PvPScene : SceneBase
{
	/// <summary>
	/// Cast from the entry response's m value, with implicit numbering 0, 1 and 2; only Holding
	/// fills the screen, and the other states leave texts and list untouched.
	/// </summary>
	private enum LeagueOpenState
	{
		NoHold = 0,
		Holding,
		Aggregate,
	}

	/// <summary>
	/// Keys of pvpUserDataList and values of currentTab; each maps to one tab button and one player
	/// array from the response.
	/// </summary>
	public enum TabType
	{
		NowLeague,
		Friends,
		Champions,
	}

	/// <summary>
	/// These spacings and counts are passed to ListViewSystem.GridLayout in UpdateTabView as one
	/// column, three rows and 754 by 94 spacing.
	/// </summary>
	private const float ICON_INTERVAL_X = 754f;	//!< アイコンの横、表示間隔.
	private const float ICON_INTERVAL_Y = 94f;	//!< アイコンの縦、表示間隔.
	private const int COLUMN_NUM = 1;	//!< カラム数.
	private const int ROW_NUM = 3;		//!< 行数.
	
	[SerializeField]
	private Canvas UICanvas;	//!< UI用Canvasオブジェクト.	
	
	[SerializeField]
	private Text Stamina;	//!< PVPスタミナ値の表示用.
	
	[SerializeField]
	private Button NowLeagueTab;			//!< 現在のリーグのボタンオブジェクト.
	
	[SerializeField]
	private Button FriendsTab;				//!< フレンドのリーグのボタンオブジェクト.
	
	[SerializeField]
	private Button ChampionsTab;			//!< チャンピオンのリーグのボタンオブジェクト.
	
	[SerializeField]
	private Text TimeLimitText;			//!< 時間切れまでのテキスト.
	
	[SerializeField]
	private Text TimeText;				//!< 現在時刻のテキスト.
	
	[SerializeField]
	private Text NowScoreText;			//!< 現在の対戦リーグスコアテキスト.
	
	[SerializeField]
	private Text PromotionScoreText;		//!< 昇格リーグスコアテキスト.
	
	[SerializeField]
	private Text DemotionScoreText;		//!< 降格リーグスコアテキスト.
	
	[SerializeField]
	private Text LeagueTitleText;		//!< リーグ名テキスト.
	
	[SerializeField]
	private Text PvPRewardText;			//!< PVP報酬テキスト.
	
	[SerializeField]
	private Text AdmissionText;			//!< クエスト参加テキスト.
	
	[SerializeField]
	private Transform contentsRoot;	//!< コンテンツの親.
	
	[SerializeField]
	private RectTransform contents;	//!< 内容種別によって内容を切り替えるエリア.
	
	[SerializeField]
	private PvPUserListView listView;	//!< リストビューの元にする物.
	
	/// <summary>
	/// Null until a Holding response arrives; filled in the order NowLeague, Friends, Champions,
	/// and UpdateTabView uses it only once all three keys exist.
	/// </summary>
	private Dictionary<TabType, PvPUserContainer[]> pvpUserDataList;	//!< ユーザーデータ.
	
	private Sprite activeImage;		//!< アクティブ時の画像.
	
	private Sprite inactiveImage;	//!< 非アクティブ時の画像.
	
	/// <summary>
	/// False means the list view still has to be built for currentTab, so Update calls
	/// UpdateTabView every frame until it turns true.
	/// </summary>
	private bool initializeView;	//!< リスト表示の初期化フラグ.
	
	private TabType currentTab;		//!< 現在表示しているタブ.
	
	/// <summary>
	/// Holds default DateTime until the Holding callback copies the response end time into it.
	/// </summary>
	private System.DateTime nextTimeLimit;	//!< 次の時間制限.
	
	/// <summary>
	/// Start後の初期化
	/// </summary>
	protected override void PostStart()
	{
		AudioPlayer.PlayBGM ("bgm_pvp", "BGM", true);
		base.PostStart();

		PlayerData playerData = PlayerData.Instance;
		
		// スタミナ更新.
		Player player = playerData.GetPlayer();
		Stamina.text = string.Format("{0}/{1}", player.GetPvpStamina(), player.GetPvpMaxStamina());

		// 各ボタンの画像をキャッシュ
		activeImage = NowLeagueTab.image.sprite;
		inactiveImage = FriendsTab.image.sprite;

		// Each tab label is the Text component on the button's child named Text.
		NowLeagueTab.transform.FindChild("Text").gameObject.GetComponent<Text>().text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_CURRENTLEAGUE");
		FriendsTab.transform.FindChild("Text").gameObject.GetComponent<Text>().text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_FRIENDSLEAGUE");
		ChampionsTab.transform.FindChild("Text").gameObject.GetComponent<Text>().text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_CHAMPIONSLEAGUE");
		PvPRewardText.text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_PVPREWARDS");
		AdmissionText.text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_ENTER");

		// Set before Init so the first build targets the current league tab.
		currentTab = TabType.NowLeague;

		TimeLimitText.text = playerData.GetMasterDataManager().GetMasterTextTable().GetText("HEADER_PVPREMAINING");
		Init();
	}	

	/// <summary>
	/// 初期化.
	/// </summary>
	private void Init()
	{
		// Clearing the flag and hiding the list keeps the screen empty until the response data is
		// built.
		initializeView = false;
		listView.gameObject.SetActive(false);

		// ページに入る際のストア処理
		NetworkHelper.ApiConnection.OnCompleteDelegate onEnterComplete = delegate(NetworkHelper.ResponseRoot.Result result) {
			NetworkHelper.PvPEnter.Result res = result as NetworkHelper.PvPEnter.Result;

			// A nonzero l_change_state shows the league change dialog with league l before the
			// open state is checked, so it can appear in any state.
			if(res.l_change_state != 0)
			{
				PvPClassChangeDialog.ShowDialog(this.UICanvas.transform, null, res.l_change_state, res.l);
			}

			switch((LeagueOpenState)res.m)
			{
			case LeagueOpenState.NoHold:
				break;
			case LeagueOpenState.Holding:
				// Holding OPEN
				MasterTextTable masterTextTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable(); 
				string currency = masterTextTable.GetText("CURRENCY_PT");
				// Example: score 1200 and rank 5 give the current-score label, 1200 and the points
				// unit, followed by "(", the rank label, 5 and ")".
				string currentPvPScore = masterTextTable.GetText("CURRENCY_CURRENTPVPSCORE") + PlayerData.Instance.GetPlayer().GetPvPScore().ToString () + currency;
				string rank = "(" + masterTextTable.GetText("DESCRIPTION_RANK") + PlayerData.Instance.GetPlayer().GetPvPRank().ToString () + ")";
				NowScoreText.text = currentPvPScore + rank;
				PromotionScoreText.text= masterTextTable.GetText("DESCRIPTION_PROMOTIONSCORE") + res.p_score.ToString () + currency;
				DemotionScoreText.text= masterTextTable.GetText("DESCRIPTION_DEMOTIONSCORE") + res.d_score.ToString () + currency;

				MasterPvpTable pvpMasterTable = PlayerData.Instance.GetMasterDataManager().GetMasterPvpMasterTable();
				// The league title comes from the PvP master record whose id is the response's
				// league l.
				MasterPvpRecord pvpRecord = pvpMasterTable.Find(res.l);
				LeagueTitleText.text = masterTextTable.GetText(pvpRecord.text_id);

				// One list is reused for all three tabs; ToArray copies it before each Clear, so
				// stored arrays keep their players.
				List<PvPUserContainer> data = new List<PvPUserContainer>();

				// A new dictionary per response, so the Add calls below never meet an existing
				// key.
				pvpUserDataList = new Dictionary<TabType, PvPUserContainer[]>();

				// Runs after the Facebook lookup or directly; when fbInfos is null every row keeps
				// the generic player name and an empty last name.
				FacebookManager.OnCallbackDelegate onLoadOtherInfo = delegate {
					
					List<FacebookInfo> fbInfos = FacebookManager.Instance.OtherInfo;

					for(int i = 0; i < res.l_pl.Length; i++)
					{
						string firstName = masterTextTable.GetText("USERDATA_PLAYER");
						string lastName = string.Empty;

						if(fbInfos != null)
						{
							// Players are matched by uid against FacebookInfo.UserId; an unmatched
							// player keeps the default name.
							if(fbInfos.Find(f => (f.UserId == res.l_pl[i].uid)) != null)
							{
								firstName = fbInfos.Find(f => (f.UserId == res.l_pl[i].uid)).FirstName;
								lastName  = fbInfos.Find(f => (f.UserId == res.l_pl[i].uid)).LastName;
							}
						}
						data.Add(PvPUserContainer.CreateInstance(res.l_pl[i].pvp_rank, firstName, lastName, res.l_pl[i].pvp_score));
					}
					pvpUserDataList.Add(TabType.NowLeague, data.ToArray());
					data.Clear();

					for(int i = 0; i < res.f_pl.Length; i++)
					{
						string firstName = masterTextTable.GetText("USERDATA_PLAYER");
						string lastName = string.Empty;

						if(fbInfos != null)
						{
							if(fbInfos.Find(f => (f.UserId == res.f_pl[i].uid)) != null)
							{
								firstName = fbInfos.Find(f => (f.UserId == res.f_pl[i].uid)).FirstName;
								lastName  = fbInfos.Find(f => (f.UserId == res.f_pl[i].uid)).LastName;
							}
						}
						data.Add(PvPUserContainer.CreateInstance(res.f_pl[i].pvp_rank, firstName, lastName, res.f_pl[i].pvp_score));
					}
					pvpUserDataList.Add(TabType.Friends, data.ToArray());
					data.Clear();

					for(int i = 0; i < res.cl_pl.Length; i++)
					{
						string firstName = masterTextTable.GetText("USERDATA_PLAYER");
						string lastName = string.Empty;

						if(fbInfos != null)
						{
							if(fbInfos.Find(f => (f.UserId == res.cl_pl[i].uid)) != null)
							{
								firstName = fbInfos.Find(f => (f.UserId == res.cl_pl[i].uid)).FirstName;
								lastName  = fbInfos.Find(f => (f.UserId == res.cl_pl[i].uid)).LastName;
							}
						}
						data.Add(PvPUserContainer.CreateInstance(res.cl_pl[i].pvp_rank, firstName, lastName, res.cl_pl[i].pvp_score));
					}
					pvpUserDataList.Add(TabType.Champions, data.ToArray());

					nextTimeLimit = res.e_time;

					// Clearing the flag makes UpdateTabView build without destroying a list; the
					// dictionary now has three keys and passes its guard.
					initializeView = false;
					ActiveTab(TabType.NowLeague);
				};

				// Collects non-empty Facebook ids from all three lists; a player found in several
				// lists adds the same id more than once.
				List<string> id = new List<string>();

				for (int i = 0; i < res.l_pl.Length; i++)
				{
					if (res.l_pl[i].facebook_id != string.Empty)
					{
						id.Add(res.l_pl[i].facebook_id);
					}
				}

				for (int i = 0; i < res.f_pl.Length; i++)
				{
					if (res.f_pl[i].facebook_id != string.Empty)
					{
						id.Add(res.f_pl[i].facebook_id);
					}
				}
				
				for (int i = 0; i < res.cl_pl.Length; i++)
				{
					if (res.cl_pl[i].facebook_id != string.Empty)
					{
						id.Add(res.cl_pl[i].facebook_id);
					}
				}

				// When no player has a Facebook id, or this player is not logged in to Facebook (the
				// lookup would fail, and a failed lookup drops the callback), the callback is invoked
				// directly so the three tabs are still built without any profile lookup.
				if(id.Count != 0 && FacebookManager.Instance.IsLogined)
				{
					FacebookManager.Instance.GetOtherInfo(id.ToArray(), onLoadOtherInfo);
				}
				else
				{
					onLoadOtherInfo();
				}
				break;
			case LeagueOpenState.Aggregate:
				/// 集計中！
				break;
			default:
				break;
			}
		};

		// フレンド取得コールバック.
		FacebookManager.OnCallbackDelegate onGetFriends = delegate {
			
			// The friend ids go into the entry request, and the Friends tab is built from the
			// response's f_pl.
			string[] friendIdArray = FacebookManager.Instance.GetFriendsID();
			
			ApiConnector apiConnector = ApiConnector.Instance;
			apiConnector.AddConnection(new NetworkHelper.PvPEnterConnection(base.transform, onEnterComplete, friendIdArray));
		};

		// facebookにログインしている場合.
		if (FacebookManager.Instance.IsLogined == true)
		{
			// 取得開始.
			FacebookManager.Instance.GetFriends(onGetFriends);
		}
		else
		{
			// ログインしていない場合.
			string[] friendIdArray = new string[0];
			// Without a Facebook login the same request is sent with an empty friend id array.
			ApiConnector apiConnector = ApiConnector.Instance;
			apiConnector.AddConnection(new NetworkHelper.PvPEnterConnection(base.transform, onEnterComplete, friendIdArray));
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	protected override void Update()
	{
		if(initializeView == false)
		{
			UpdateTabView();
		}
		base.Update();
		// Runs every frame, independent of whether the list has been built.
		UpdateTimeText();
	}

	private void UpdateTabView()
	{
		// Only a list built earlier is destroyed; on the first build after Init the flag is still
		// false.
		if(initializeView == true && listView.gameObject.activeSelf)
		{
			listView.Destroy();
		}

		// Returning early leaves initializeView false, so Update tries again next frame.
		if(pvpUserDataList == null)
		{
			return;
		}

		// The indexer below throws for a missing key, so building waits until all three tab arrays
		// exist.
		if(pvpUserDataList.Count <= 2)
		{
			return;
		}

		if (pvpUserDataList [currentTab] != null) {
			float itemIntervalX = ICON_INTERVAL_X;
			float itemIntervalY = ICON_INTERVAL_Y;
			int columnNum = COLUMN_NUM;
			int rowNum = ROW_NUM;

			List<PvPUserContainer> data = new List<PvPUserContainer>();

			for (int index = 0; index < pvpUserDataList [currentTab].Length; index++) {
				PvPUserContainer con = pvpUserDataList [currentTab].GetValue (index) as PvPUserContainer;
				data.Add (con);
			}

			// An empty tab hides the list instead of building an empty grid.
			listView.gameObject.SetActive(data.Count != 0);
			if (data.Count != 0) {
				ListViewSystem.GridLayout glayout = new ListViewSystem.GridLayout (columnNum, rowNum, itemIntervalX, itemIntervalY, ListViewSystem.Anchor.TopCenter);
				listView.Initialize (data.ToArray (), glayout, ListViewSystem.ScrollType.Vertical);

			}
		
		}

		// Set even when the tab's array is empty, which stops the per-frame retries in Update.
		initializeView = true;
	}

	private void UpdateTimeText()
	{
		// Before the response sets nextTimeLimit, this subtracts from default DateTime and yields
		// a negative span.
		System.TimeSpan span = nextTimeLimit - TimeKeeper.GetInstance().GetNow();
		TimeText.text = UIUtility.GetTimeSpanText(span);
	}

	/// <summary>
	/// 対応するボタンをアクティブに出来る。
	/// それ以外のボタンは非アクティブに出来る。
	/// タブを切り替えた時に呼び出す。
	/// </summary>
	/// <param name="tabType">tabのタイプ.</param>
	private void ActiveTab(TabType tabType)
	{
		// All three buttons are reset first, so exactly the chosen tab shows the active sprite.
		NowLeagueTab.image.sprite = inactiveImage;
		FriendsTab.image.sprite = inactiveImage;
		ChampionsTab.image.sprite = inactiveImage;

		switch(tabType)
		{
		case TabType.NowLeague:
			NowLeagueTab.image.sprite = activeImage;
			break;
		case TabType.Friends:
			FriendsTab.image.sprite = activeImage;
			break;
		case TabType.Champions:
			ChampionsTab.image.sprite = activeImage;
			break;
		}

		// Stored before UpdateTabView so the rebuild reads the new tab; a click before data
		// arrives changes only sprites, since the callback later selects NowLeague again.
		currentTab = tabType;

		UpdateTabView();		
	}

	/// <summary>
	/// NowLeagueが選ばれた時のコールバック.
	/// </summary>
	public void OnClickNowLeague()
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		ActiveTab(TabType.NowLeague);
	}

	/// <summary>
	/// Friendsが選ばれた時のコールバック.
	/// </summary>
	public void OnClickFriends()
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		ActiveTab(TabType.Friends);
	}

	/// <summary>
	/// Championsが選ばれた時のコールバック.
	/// </summary>
	public void OnClickChampions()
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		ActiveTab(TabType.Champions);
	}

	/// <summary>
	/// Backが選ばれた時のコールバック.
	/// </summary>
	public void OnClickBack(string nextSceneName)
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		
		// Scene switching is handled by SceneBase.OnChangeScene with the name bound on the button.
		OnChangeScene(nextSceneName);
	}
	
	/// <summary>
	/// PVP情報ボタン押下時のコールバック.
	/// </summary>
	public void OnClickPvPInfo()
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		// Closing the dialog calls OnHidePvPInformationCallback, which does nothing.
		PvPInformationDialog.ShowDialog(this.UICanvas.transform, OnHidePvPInformationCallback);
	}
	
	/// <summary>
	/// クエスト参加ボタン押下時のコールバック.
	/// </summary>
	public void OnClickAdmission()
	{
		AudioPlayer.PlaySe2D ("SFX_button_push", "Se2D");
		// The PvP stage is the player's league: the prepare dialog and the battle read it as the selected stage.
		PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(PlayerData.Instance.GetPlayer().GetPvPLeague());
		// This scene is passed along; closing the dialog calls OnHideQuestPrepareDialog, which
		// does nothing.
		PvPPrepareDialog.ShowDialog(this.UICanvas.transform, OnHideQuestPrepareDialog, this);
	}

	/// <summary>
	/// クエスト参加用のダイアログが閉じたタイミングで、呼ばれるコールバック.
	/// </summary>
	/// <param name="result">戻り値.</param>
	public void OnHideQuestPrepareDialog(object result)
	{
		// 現在は特にすることが無い.
	}

	/// <summary>
	/// PVPルール説明ダイアログが閉じたタイミングで、呼ばれるコールバック.
	/// </summary>
	/// <param name="result">戻り値.</param>
	public void OnHidePvPInformationCallback(object result)
	{
		// 現在は特にすることが無い.
	}
}

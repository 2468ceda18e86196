/*
 * Shows a tabbed achievement dialog whose entries are fetched from the server, with one tab
 * showing the login-bonus calendar instead. ShowDialog opens the prefab, selects the Daily tab and
 * calls Initialize. Initialize clears the held list, posts an achievement-get request and sets
 * connectState to CONNECT; the response callback fills AchievementAPIList and sets UPDATE. While
 * initializeView is false, Update calls UpdateTabView every frame, and that method builds the view
 * only once the state is UPDATE, then sets initializeView. Claiming an entry posts a receive
 * request and shows a message dialog; closing it resets initializeView and calls Initialize(null)
 * to fetch and rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using api_json;
using System.Linq;

public class AchievementDialog : DialogBase
{
	/// <summary>
	/// Spacing passed to the list's grid layout; with COLUMN_NUM and ROW_NUM it gives a one-column,
	/// four-row vertical list.
	/// </summary>
	private const float ICON_INTERVAL = 100f;
	private const int   COLUMN_NUM = 1;
	private const int   ROW_NUM = 4;
	private const float SCROLL_RANGE_WIDTH = 1000f;
	private const float SCROLL_RANGE_HEIGHT = 920f;

	/// <summary>
	/// connectState becomes CONNECT in Initialize and UPDATE when the get response arrives;
	/// UpdateTabView builds no content until it is UPDATE.
	/// </summary>
	public enum STATE
	{
		NONE = 0,
		CONNECT,
		CONNECT_ERR,
		UPDATE,
	}

	/// <summary>
	/// Passed to ShowDialog; only loginday is read here, and a null Args (as after a claim) keeps
	/// the previous loginBonusDay.
	/// </summary>
	public class Args
	{
		public int							loginday;
		public api_json.achievement_data[]	data;
	}

	/// <summary>
	/// Cast to int, this is both the index of the highlighted button in TabBtn and the term value
	/// that achievements are filtered by.
	/// </summary>
	public AchievementType	currentSelect;
	
	[SerializeField]
	private Text					AchievementTitle;
	[SerializeField]
	private Text					LoginBonusTitle;
	[SerializeField]
	private Sprite					TabON;
	[SerializeField]
	private Sprite					TabOFF;
	[SerializeField]
	private Button[]                TabBtn;
	[SerializeField]
	private GameObject[]			Effect;
	[SerializeField]
	private Transform				ContentsRoot;
	[SerializeField]
	private RectTransform			Contents;
	[SerializeField]
	private AchievementListView     listView;
	[SerializeField]
	private GameObject				loginBonus;
	[SerializeField]
	private GameObject				bonusTable;
	[SerializeField]
	public GameObject[]				Bonus;
	[SerializeField]
	private GameObject				Arrow;
	[SerializeField]
	private GameObject				NoAchievement;

	/// <summary>
	/// Login-bonus days already earned; UpdateTabView forces it into range before use and checks
	/// every record whose days is up to it.
	/// </summary>
	private int             loginBonusDay;
	/// <summary>
	/// While false, Update keeps calling UpdateTabView each frame; it becomes true only when that
	/// method runs to its end in the UPDATE state.
	/// </summary>
	private bool			initializeView = false;
	private STATE			connectState;

	/// <summary>
	/// Achievements from the last get response, appended in the callback and cleared by each
	/// Initialize; each id is looked up in the master achievement table to find its term.
	/// </summary>
	private List<api_json.achievement_data> AchievementAPIList = new List<api_json.achievement_data>();

	/// <summary>
	/// Refreshes tab sprites on every call but rebuilds content only after the server data has
	/// arrived; it runs from Initialize, Update and tab clicks.
	/// </summary>
	private void UpdateTabView()
	{
		for( int i=0; i<TabBtn.Length; ++i )
		{
			Button btn = TabBtn[i];
			Sprite nextImg = TabOFF;

			if ((int)currentSelect == i)
			{
				nextImg = TabON;
			}
			btn.image.sprite = nextImg;
		}
		
		// Before the response arrives only the sprites change; Update calls again, so whichever
		// tab is selected then gets built once the data is in.
		if( connectState != STATE.UPDATE ) return;

		// A list built earlier is destroyed first; after a claim initializeView is already false, so the
		// built list is asked.
		if (listView.GetDataCollection() != null)
		{
			listView.Destroy();
		}

		MasterAchievementTable master = PlayerData.Instance.GetMasterDataManager().GetMasterAchievementTable();
		
		//達成⚠表示
		if (AchievementAPIList.Count > 0)
		{
			// デイリーChecker
			for( int i=0; i<TabBtn.Length; ++i )
			{
				// Tab index doubles as the achievement term; the Login tab gets no completion marker.
				Effect[i].SetActive(false);

				if (i == (int)AchievementType.Login)
					continue;

				// Any COMPLETED entry in tab i's term lights that tab's Effect, so markers show on
				// tabs other than the current one; Effect needs at least as many entries as
				// TabBtn.
				List<api_json.achievement_data> dailyCheck = AchievementAPIList.FindAll(m => {return master.Find(m.id).term == i;});
				for (int j = 0; j < dailyCheck.Count; ++j )
				{
					if (dailyCheck[j] == null || dailyCheck[j].state != (int)achievement_data.State.COMPLETED)
						continue;

					Effect[i].SetActive(true);
					break;
				}
			}
		}

		// ログインボーナス
		if (currentSelect == AchievementType.Login)
		{
			listView.gameObject.SetActive(false);
			AchievementTitle.gameObject.SetActive(false);
			NoAchievement.SetActive(false);
			Arrow.SetActive(false);

			bonusTable.SetActive(true);
			loginBonus.SetActive(true);
			LoginBonusTitle.gameObject.SetActive(true);

			MasterDataManager manager = PlayerData.Instance.GetMasterDataManager();
			MasterLoginBonusTable loginBonusTable = manager.GetMasterLoginBonusTable();

			// A day outside 1..record count is replaced by count-1; e.g. with 7 records a day of 0
			// or 9 becomes 6, checking the first six.
			if (loginBonusDay < 1 || loginBonusDay > loginBonusTable.list.Count)
			{
				Debug.Log("AchievementDialog:loginbonusindexが範囲外です。");
				loginBonusDay = loginBonusTable.list.Count - 1;
			}
			
			// Records are looked up by 1-based key i+1 and drawn into Bonus[i], so Bonus needs one
			// slot per record; a missing record or item returns early, leaving initializeView
			// false so Update tries again next frame.
			for (int i = 0; i < loginBonusTable.list.Count; ++i)
			{
				MasterLoginBonusRecord record = loginBonusTable.Find(i + 1);
				if (record == null)
				{
					Debug.LogError("ログインボーナスレコードが見つかりません。ログインボーナスのレコード数を確認してください。");
					return;
				}

				MasterItemRecord item = manager.GetMasterItemTable().Find(record.item_id);
				if (item == null)
				{
					Debug.LogError("アイテムレコードが見つかりません。ログインボーナスマスタのアイテムIDを確認してください。");
					return;
				}
				
				Transform trans = Bonus[i].transform;
				// イメージ
				Sprite itemImg = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(item.name);
				// The item atlas is tried first, then the icon atlas; if neither has the name, the
				// slot keeps its previous image.
				if (itemImg == null) itemImg = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetIconAtlas().GetImgbyString(item.name);
				if (itemImg != null)
				{
					trans.Find("Image").GetComponent<UnityEngine.UI.Image>().sprite = itemImg;
				}
				
				// 個数
				Transform qua = trans.Find("Quantity").GetComponent<Transform>();
				qua.Find("Text").GetComponent<UnityEngine.UI.Text>().text = record.amount.ToString();
				
				// Example: loginBonusDay 3 checks the records whose days are 1, 2 and 3. Check
				// marks are only switched on here, never off.
				if (record.days <= loginBonusDay)
				{
					GameObject check = trans.Find("Check").gameObject;
					check.SetActive(true);
				}
			}
		}

		
		if (currentSelect != AchievementType.Login)
		{
			listView.gameObject.SetActive(true);
			AchievementTitle.gameObject.SetActive(true);
			loginBonus.SetActive(false);
			bonusTable.SetActive(false);
			LoginBonusTitle.gameObject.SetActive(false);
			Arrow.SetActive(true);
			
			float itemOffeset = ICON_INTERVAL;	
			int   column = COLUMN_NUM;
			int   row = ROW_NUM;
			
			// Clicks on list entries reach OnSelectUAchievementReceive through this wrapper.
			AchievementSelectableEvent selectEvent = new AchievementSelectableEvent(OnSelectUAchievementReceive);
			List<AchievementContainer> data = new List<AchievementContainer>();

			// getアチーブメントデータからコンテナにデータ詰め
			if (AchievementAPIList.Count != 0)
			{
				// ラインの取得データのみチェック
				List<api_json.achievement_data> picuplist = AchievementAPIList.FindAll(m => {return master.Find(m.id).term == (int)currentSelect;});

				// Higher state values come first, ties by ascending id; entries in the SECEIVED
				// state are dropped below, so only the rest are listed.
				IOrderedEnumerable<api_json.achievement_data> list = picuplist.OrderByDescending(a => a.state).ThenBy(a => a.id);
				foreach (api_json.achievement_data d in list)
				{
					if (d != null && d.state != (int)achievement_data.State.SECEIVED)
					{
						// Each listed entry pairs the master record with the server's progress
						// value.
						AchievementContainer con = AchievementContainer.CreateInstance(master.Find(d.id), d.value);
						data.Add(con);
					}
				}
			}

			if (data.Count != 0)
			{
				NoAchievement.SetActive(false);
				ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(column, row, itemOffeset, ListViewSystem.Anchor.TopLeft);
				listView.Initialize(data.ToArray(), layout, selectEvent, ListViewSystem.ScrollType.Vertical);
			}
			else
			{
				// With nothing to list, the empty message replaces the list and the arrow is
				// hidden.
				NoAchievement.SetActive(true);
				Arrow.SetActive(false);
			}
		}
		
		initializeView = true;
	}
    
	/// <summary>
	/// Sets texts and visibility, then starts the fetch; the content itself is built later by
	/// UpdateTabView once the callback has set UPDATE.
	/// </summary>
	private void Initialize(Args args)
	{
		MasterTextTable textmaster = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();

		if (args != null)
		{
			loginBonusDay		= args.loginday;
		}

		AchievementAPIList.Clear();
		listView.gameObject.SetActive(false);

		// ログイン
		AchievementTitle.text = textmaster.GetText("TITLE_ACHIEVEMENT");
		LoginBonusTitle.text = textmaster.GetText("TITLE_LOGINBONUS");
		
		// 実績がありません
		NoAchievement.transform.Find("Text").GetComponent<Text>().text = textmaster.GetText("DESCRIPTION_NOMOREACHIEVEMENT");

		loginBonus.SetActive(false);
		bonusTable.SetActive(false);
		LoginBonusTitle.gameObject.SetActive(false);

		// サーバー疎通
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = new NetworkHelper.ApiConnection.OnCompleteDelegate(
			(NetworkHelper.ResponseRoot.Result result) =>
			{
				// Entries are appended, so the Clear in Initialize must run before each request or
				// the list would hold duplicates.
				NetworkHelper.AchievementGet.Result res = result as NetworkHelper.AchievementGet.Result;
				
				//save achivement_data
				foreach (var arrayData in res.a)
				{
					// アチーブメントの一覧を保持
					AchievementAPIList.Add(arrayData);
				}
				
				connectState = STATE.UPDATE;
				Debug.Log(string.Format(" processlist max = {0} , connect sucess!", AchievementAPIList.Count));
			}
		);
		
		ApiConnector connector = ApiConnector.Instance;
		connector.AddConnection(new NetworkHelper.AchievementGetConnection(onComplete, this.transform));
		
		connectState = STATE.CONNECT;
		
		UpdateTabView();
	}
	
	/// <summary>
	/// Polls UpdateTabView until the view is built; this is how the asynchronous response reaches
	/// the screen.
	/// </summary>
	protected override void Update ()
	{
		if (!initializeView)
		{
			UpdateTabView();
		}
		base.Update();
	}
	
	/// <summary>
	/// タブを押した場合
	/// </summary>
	/// <param name="achievementType"></param>
	public void OnClickTab(int achievementType)
	{
		// Clicking the tab already selected does nothing: no sound and no rebuild.
		if ((int)currentSelect != achievementType)
		{
			AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
			currentSelect = (AchievementType)achievementType;
			UpdateTabView();
		}
	}

	public void OnClickClose()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		Hide();
	}

	/// <summary>
	/// リボイスのリクエスト
	/// </summary>
	/// <param name="data"></param>
	private void OnSelectUAchievementReceive(AchievementNodeData data)
	{
		MasterTextTable textmaster = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = new NetworkHelper.ApiConnection.OnCompleteDelegate(
			(NetworkHelper.ResponseRoot.Result result) =>
			{
                string Message = string.Empty;
				// A record with an unlock string reports what was unlocked; otherwise itemset is
				// split on commas and its second and third fields are parsed as ints for the item
				// text, so it needs at least three fields.
				if (data.Data.AchievementRecord.unlock != string.Empty)
				{
                    string Unlock = UIUtility.GetUnlockText(data.Data.AchievementRecord.unlock);
					Message = UIUtility.GetTextReplaceX(textmaster.GetText("DESCRIPTION_UNLOCKACHIEVEMENT"), Unlock);
				}
				else
				{
					string[] itemdata = data.Data.AchievementRecord.itemset.Split(',');
                    Message = UIUtility.GetItemText(int.Parse(itemdata[1]), int.Parse(itemdata[2])) + textmaster.GetText("DESCRIPTION_RECEIVEITEM");
				}
				AudioPlayer.PlaySe2D("SFX_achievement_complete", "Se2D");
				WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), "", Message, false);
				WarningDialog.ShowDialog(transform.parent, OnHideWarning, args, DialogAnimeType.Scaling);
			}
		);
		
		ApiConnector connector = ApiConnector.Instance;
		// The message is built only when the receive request completes; the list is not touched
		// until that message is closed.
		connector.AddConnection(new NetworkHelper.AchievementReceiveConnection(this.transform, onComplete, data.Data.AchievementRecord.achievement_id));
	}

	/// <summary>
	/// Refetches everything instead of editing the list, so the rebuilt view follows the server's
	/// state after the claim; passing null keeps loginBonusDay.
	/// </summary>
	public void OnHideWarning(object Result)
	{
		initializeView = false;
		Initialize(null);
	}
	
	public static void ShowDialog( Transform _parent, OnDialogHide _onHide, AchievementDialog.Args args)
	{
		AchievementDialog dialog = AchievementDialog.ShowDialog<AchievementDialog>("Prefabs/UI/AchievementDialog", _parent, _onHide);
		if (null == dialog)
		{
			return;
		}
		// Every opening starts on the Daily tab before the fetch begins.
		dialog.currentSelect = AchievementType.Daily;
		dialog.Initialize(args);
	}

	/// <summary>
	/// Adapts a plain click delegate to the list view's handler type; a null delegate makes clicks
	/// do nothing.
	/// </summary>
	public class AchievementSelectableEvent : AchievementListView.ClickEventHandler
	{
		AchievementListView.OnClickEvent	onSelect;
		AchievementNodeData					data;

		public AchievementSelectableEvent(AchievementListView.OnClickEvent onselect)
		{
			this.onSelect = onselect;
		}
		
		public override void OnClickEvent(AchievementNodeData Data)
		{
			if (onSelect != null) onSelect(Data);
		}
	}

	// デイリーミッション
	[System.Serializable]
	public class DailyView
	{
		public DailyView() { }

		public void UpdateView()
		{
			PlayerData player	= PlayerData.Instance;
			Player param		= player.GetPlayer();
		}
	}
}

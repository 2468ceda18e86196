/*
 * Builds and shows the shop. After the purchase system has initialized, it asks the server for
 * shop info and turns the returned buy counts and master-table records into an array of
 * ShopItemPanelData for each shop type. It then lays those out as item panels under the selected
 * tab. shopDataList, the three buy-count dictionaries and currentSelect are shared state, and
 * SetShopItem must run before UpdateTabView can show panels. Tab clicks and a closed purchase
 * confirmation redraw from the cached lists without refetching them. During a tutorial, only the
 * item the tutorial names is shown, and its shop tab is forced.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Timers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ショップダイアログクラス.
/// </summary>
public class ShopDialog : DialogBase
{
	/// <summary>
	/// パネル最大数.
	/// </summary>
	private const int PANEL_MAX_NUM = 999;

	/// <summary>
	/// パネル最小数.
	/// </summary>
	private const int PANEL_MIN_NUM = 4;

	/// <summary>
	/// 横間隔.
	/// </summary>
	private const float PANEL_INTERVAL_X = 260.0f;

	/// <summary>
	/// 座標Y.
	/// </summary>
	private const float PANEL_POS_Y = 30.0f;

	/// <summary>
	/// スタートダッシュパックのアイテム名.
	/// </summary>
	private const string START_DASH_PACK = "StartDashGift";

	/// <summary>
	/// ショップタイトルテキスト.
	/// </summary>
	[SerializeField]
	private Text ShopTitle;
	/// <summary>
	/// タブ選択中.
	/// </summary>
	[SerializeField]
	private Sprite TabON;
	/// <summary>
	/// タブ未選択.
	/// </summary>
	[SerializeField]
	private Sprite TabOFF;
	/// <summary>
	/// タブボタン群.
	/// </summary>
	[SerializeField]
	private Button[] TabBtn;

	/// <summary>
	/// ラベル 取扱なし.
	/// </summary>
	[SerializeField]
	private GameObject NotItem;

	/// <summary>
	/// コンテンツ.
	/// </summary>
	[SerializeField]
	private GameObject[] ContentsList;

	/// <summary>
	/// コンテンツ親.
	/// </summary>
	[SerializeField]
	private Transform ContentsRoot;

	/// <summary>
	/// コンテンツ親(パネル).
	/// </summary>
	[SerializeField]
	private RectTransform Contents;

	/// <summary>
	/// ランダム.
	/// </summary>
	[SerializeField]
	private RandomShopView randomShopView;

	/// <summary>
	/// 友好度.
	/// </summary>
	[SerializeField]
	private FriendsShopView friendShopView;

	/// <summary>
	/// 英雄.
	/// </summary>
	[SerializeField]
	private ChampionsShopView championsShopView;

	/// <summary>
	/// 防衛.
	/// </summary>
	[SerializeField]
	private DefenderShopView defenderShopView;

	/// <summary>
	/// ジェム.
	/// </summary>
	[SerializeField]
	private GemShopView gemShopView;

	/// <summary>
	/// 選択中のアイテム.
	/// </summary>
	private ShopItemPanelData selectItem;

	/// <summary>
	/// 選択中の取扱い.
	/// </summary>
	private ShopType currentSelect;

	/// <summary>
	/// コンテンツパネル
	/// </summary>
	private List<ShopItemPanel> shopItemPanel = new List<ShopItemPanel>();

	/// <summary>
	/// タイトルテキスト.
	/// </summary>
	private readonly string[] TITLE_TEXTIDS = {
		"TITLE_RANDOMSHOP",
		"TITLE_GACHASHOP",
		"TITLE_FRIENDSHOP",
		"TITLE_CHAMPIONSHOP",
		"TITLE_DEFENDERSHOP",
		"TITLE_GEMSHOP",
		"TITLE_PREMIUMSHOP",
	};

	/// <summary>
	/// ショップデータ.
	/// </summary>
	private Dictionary<ShopType, ShopItemPanelData[]> shopDataList;

	/// <summary>
	/// ランダムショップの購入済みデータ.
	/// </summary>
	private Dictionary<string, int> rndBuyNum;

	/// <summary>
	/// ランダム、パックショップ以外の購入済みデータ.
	/// </summary>
	private Dictionary<string, int> etcBuyNum;

	/// <summary>
	/// 月額プレミアムアイテムのデータ.
	/// </summary>
	private Dictionary<string, string> monthlyBuyNum;

	/// <summary>
	/// セットアップ完了かどうかのフラグ.
	/// </summary>
	private bool isReady;

	/// <summary>
	/// 準備ができているかどうか
	/// </summary>
	public override bool IsReady()
	{
		// Stays false from ShowDialog until the ShopInfoGet callback has built the shop data and
		// drawn the first tab.
		return isReady;
	}

	/// <summary>
	/// タブ更新.
	/// </summary>
	private void UpdateTabView()
	{
		// While a tutorial item exists, the tab switches to the shop holding it and overrides any
		// tab chosen by the caller or the player.
		ShopItemPanelData tutorialPanelData = this.GetTutorialShopItemPanelData();
		if (null != tutorialPanelData) {
			this.currentSelect = tutorialPanelData.shopType;
		}
		
		// Tab i drives ContentsList[i] and matches ShopType value i + 1, so ContentsList must be
		// at least as long as TabBtn. For example, tab 0 lights up only when (int)currentSelect is
		// 1.
		for (var i = 0; i < TabBtn.Length; i++)
		{
			GameObject tabContents = ContentsList[i];
			Button tabBtn = TabBtn[i];
			Text tabText = tabBtn.transform.Find("Text").GetComponent<Text>();
			Sprite tabSprite = TabOFF;
			bool tabFlag = false;
			Color textColor = Color.white;
			if (currentSelect == (ShopType)(i + 1))
			{
				tabSprite = TabON;
				tabFlag = true;
				textColor = Color.black;
			}

			tabBtn.image.sprite = tabSprite;
			tabText.color = textColor;
			tabContents.SetActive(tabFlag);
		}

		
		// 古いパネルを破棄
		for (var i = 0; i < shopItemPanel.Count; i++) {
			// Old panels are destroyed before the early return below, so a shop type with no data
			// ends up showing no panels.
			this.shopItemPanel[i].Destroy();
		}
		this.shopItemPanel.Clear();
		
		// Every currency view is refreshed on each call, even when its tab is hidden, so balances
		// shown after a purchase come straight from PlayerData.
		this.randomShopView.UpdateView();
		this.friendShopView.UpdateView();
		this.championsShopView.UpdateView();
		this.defenderShopView.UpdateView();
		this.gemShopView.UpdateView();
		
		string title = string.Empty;
		// Titles are indexed by ShopType value minus one. None falls back to the first title, the
		// same one value 1 uses.
		if (ShopType.None == currentSelect)
		{
			title = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(TITLE_TEXTIDS[0]);
		}
		else
		{
			title = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(TITLE_TEXTIDS[(int)currentSelect - 1]);
		}
		ShopTitle.text = title;

		// Returns here when SetShopItem has not yet built data for this shop type, for example
		// before the server reply arrives.
		if (null == shopDataList || !shopDataList.ContainsKey(this.currentSelect))
		{
			return;
		}
		
		// An empty array hides the tab's content area and shows the no-items label instead.
		ContentsList[(int)currentSelect - 1].SetActive(shopDataList[currentSelect].Length > 0);
		NotItem.SetActive(shopDataList[currentSelect].Length <= 0);
		
		ShopItemPanelData[] panelData = shopDataList[currentSelect];
		
		// パネル数計算
		int panelCount = Mathf.Clamp(panelData.Length, PANEL_MIN_NUM, PANEL_MAX_NUM);
		// The scroll content is sized for at least PANEL_MIN_NUM panels and then shifted right by
		// half its width. Two items still give 4 * 260 = 1040 wide at x 520, and ten items give
		// 2600 at x 1300.
		Vector2 sizeContents = Contents.sizeDelta;
		sizeContents.x = panelCount * PANEL_INTERVAL_X;
		Vector3 rootContentsPos = Vector3.zero;
		rootContentsPos.x = sizeContents.x / 2f;
		Contents.sizeDelta = sizeContents;
		Contents.anchoredPosition3D = rootContentsPos;

		for (int index = 0; index < panelData.Length; ++index)
		{
			// With a tutorial item active, every other item is skipped, so exactly one panel is
			// built.
			if (null != tutorialPanelData && panelData[index].item_id != tutorialPanelData.item_id) {
				continue;
			}
			
			Vector3 panelPos = Vector3.zero;
			
			ShopItemPanel shop_panel = ShopItemPanel.Create(ContentsRoot, panelData[index]);
			// X comes from the count of panels already built, not from the data index, so skipped
			// items leave no gaps. The third panel built sits at 520.
			panelPos.x = PANEL_INTERVAL_X * shopItemPanel.Count;
			panelPos.y = PANEL_POS_Y;
			
			shop_panel.GetComponent<RectTransform>().anchoredPosition3D = panelPos;
			// Each panel's click routes its own data to OnClickPurchase.
			shop_panel.OnClick = (panel) => OnClickPurchase(panel);
			shopItemPanel.Add(shop_panel);
		}
	}
	
	/// <summary>
	/// Returns the ShopItemPanelData whose item_id equals TutorialShopItemID. It returns null when
	/// there is no tutorial manager, no tutorial is playing or the ID is zero or less. The break
	/// leaves only the inner loop, so if the ID appears under several shop types, the match in the
	/// last one enumerated wins. It reads shopDataList, so SetShopItem must have built it first.
	/// </summary>
	private ShopItemPanelData GetTutorialShopItemPanelData()
	{
		if (null == TutorialManager.Instance ) {
			return null;
		}
		if (TutorialManager.Instance.IsPlayTutorial == false) {
			return null;
		}
		
		int shopItemID = TutorialManager.Instance.TutorialShopItemID;
		if (shopItemID <= 0 ) {
			return null;
		}

		// チュートリアルで表示が必要なアイテムを検索
		ShopItemPanelData tutorialPanelData = null;
		foreach (KeyValuePair<ShopType, ShopItemPanelData[]> shopData in shopDataList)
		{
			int length = shopData.Value.Length;
			for (int i = 0; i < length; i++) {
				if (shopData.Value[i].item_id == shopItemID) {
					tutorialPanelData = shopData.Value[i];
					break;
				}
			}
		}
		
		return tutorialPanelData;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	private IEnumerator Initialize(Args args)
	{
		// Waits for the purchase system first, because SetShopItem later reads its ProductIds to
		// build the premium list.
		yield return SolranoPurchase.Instance.WaitInit(this.transform.parent);
		
		// 初期情報を設定
		currentSelect = ShopType.Random;
		// A null args keeps the random shop as the first tab.
		if (null != args)
		{
			currentSelect = args.firstShopType;
		}
		
		//ショップデータリストの作成
		this.shopItemPanel = new List<ShopItemPanel>();
		
		// Runs when ShopInfoGet completes. The result is cast to ShopInfoGet.Result, and its rnd,
		// etc, monthly, mag and limit feed SetShopItem. The first tab is then drawn, and IsReady
		// turns true only after that, so anything polling IsReady sees a populated view.
		NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = (NetworkHelper.ResponseRoot.Result result) => {
			NetworkHelper.ShopInfoGet.Result shopInfo = result as NetworkHelper.ShopInfoGet.Result;
			this.SetShopItem(shopInfo.rnd, shopInfo.etc, shopInfo.monthly, shopInfo.mag, shopInfo.limit);
			this.UpdateTabView();
			this.isReady = true;
			return;
		};
		ApiConnector conn = ApiConnector.Instance;
		// The request is only queued here; the coroutine ends without waiting for the reply.
		conn.AddConnection(new NetworkHelper.ShopInfoGetConnection(onComplete, this.transform));
	}

	/// <summary>
	/// ショップアイテムを登録.
	/// </summary>
	/// <param name="monthly">月額プレミアムアイテムのデータ</param>
	public void SetShopItem(Dictionary<string, string> monthly, int mag, string limit)
	{
		// Stores only the monthly premium data. The rebuild happens only if random and other-shop
		// buy counts were stored by an earlier call. A null dictionary changes nothing.
		if (null == monthly)
		{
			return;
		}

		this.monthlyBuyNum = monthly;
		
		this.SetShopItem(mag, limit);
	}

	/// <summary>
	/// Stores random and other-shop buy counts, then rebuilds if monthly data is already present.
	/// If either argument is null, it returns without storing anything.
	/// </summary>
	public void SetShopItem(Dictionary<string, int> rnd, Dictionary<string, int> etc, int mag, string limit)
	{
		if (null == rnd)
		{
			return;
		}
		if (null == etc)
		{
			return;
		}

		this.rndBuyNum = rnd;
		this.etcBuyNum = etc;

		this.SetShopItem( mag, limit);
	}

	/// <summary>
	/// Stores all three dictionaries together, as the ShopInfoGet callback does. Any null argument
	/// aborts before anything is stored.
	/// </summary>
	public void SetShopItem(Dictionary<string, int> rnd, Dictionary<string, int> etc, Dictionary<string, string> monthly, int mag, string limit)
	{
		if (null == rnd)
		{
			return;
		}
		if (null == etc)
		{
			return;
		}
		if (null == monthly)
		{
			return;
		}

		this.rndBuyNum = rnd;
		this.etcBuyNum = etc;
		this.monthlyBuyNum = monthly;

		this.SetShopItem(mag, limit);
	}

	/// <summary>
	/// Rebuilds shopDataList from the three stored dictionaries plus the master tables. Dictionary
	/// keys are master record IDs parsed with int.Parse, and the int values are how many times each
	/// item was already bought. mag and limit raise the other shops' purchase limits while the
	/// limit date is active.
	/// </summary>
	private void SetShopItem( int mag, string limit)
	{
		if (null == this.rndBuyNum)
		{
			return;
		}
		if (null == this.etcBuyNum)
		{
			return;
		}
		if (null == this.monthlyBuyNum)
		{
			return;
		}

		if (null != this.shopDataList)
		{
			this.shopDataList.Clear();
		}
		// A fresh dictionary replaces the old one, so entries from an earlier call never linger.
		this.shopDataList = new Dictionary<ShopType, ShopItemPanelData[]>();

		MasterDataManager dataMaster = PlayerData.Instance.GetMasterDataManager();

		List<ShopItemPanelData> items = new List<ShopItemPanelData>();
		foreach (KeyValuePair<string, int> item in this.rndBuyNum)
		{
			// Random-shop entries get a fixed purchase limit of 1 and carry the already-bought
			// count from the dictionary value.
			MasterShopRandomRecord rndMaster = dataMaster.GetMasterShopRandomTable().Find(int.Parse( item.Key));
			//ランダムショップアイテムを登録
		
			items.Add(new ShopItemPanelData(
				ShopType.Random,
				(ShopItemType)rndMaster.shopitem_type,
				rndMaster.shoprandom_id,
				this.GetShopItemName((ShopItemType)rndMaster.shopitem_type, rndMaster.shopitem_type_id),
				item.Value,	// すでに購入した回数が入っている
				1,
				rndMaster.amount,
				rndMaster.price,
				string.Empty
			));

		}
		this.shopDataList.Add(ShopType.Random, items.ToArray());

		//その他ショップアイテムを登録
		for (int i = 2; i < Enum.GetValues(typeof(ShopType)).Length - 1; i++)
		{
			// The same items list is reused for every ShopType value from 2 up to two below the
			// enum's member count. Each value gets its own array, even an empty one, because
			// ToArray copies the list before it is cleared.
			items.Clear();
			foreach (KeyValuePair<string, int> item in this.etcBuyNum)
			{
				MasterShopItemRecord shopMaster = dataMaster.GetMasterShopItemTable().Find(int.Parse(item.Key));


				// Each pass walks every etc entry and keeps only records whose shop_id equals the
				// current shop type.
				if (shopMaster.shop_id != i)
				{
					continue;
				}

				int limitnum = shopMaster.limit;
				// Limit boost: when mag is positive and the limit end date passes IsActiveDate,
				// the master limit is multiplied. For example, limit 3 with mag 2 becomes 6.
				if (mag > 0 && !string.IsNullOrEmpty(limit) && TimeKeeper.GetInstance().IsActiveDate(startDate: null, endDate: limit))
				{
					limitnum *= mag;
				}

				// Shop id 2 uses the constructor that also takes a GachaType, taken from
				// shopitem_type_id.
				if (shopMaster.shop_id == 2)
				{
					items.Add(new ShopItemPanelData(
						(ShopType)shopMaster.shop_id,
						(GachaType)shopMaster.shopitem_type_id,
						(ShopItemType)shopMaster.shopitem_type,
						shopMaster.shopitem_id,
						this.GetShopItemName((ShopItemType)shopMaster.shopitem_type, shopMaster.shopitem_type_id),
						item.Value,	// すでに購入した回数が入っている
						limitnum,
						shopMaster.amount,
						shopMaster.price,
						string.Empty
					));
				}
				else
				{
					items.Add(new ShopItemPanelData(
						(ShopType)shopMaster.shop_id,
						(ShopItemType)shopMaster.shopitem_type,
						shopMaster.shopitem_id,
						this.GetShopItemName((ShopItemType)shopMaster.shopitem_type, shopMaster.shopitem_type_id),
						item.Value,	// すでに購入した回数が入っている
						limitnum,
						shopMaster.amount,
						shopMaster.price,
						string.Empty
					));
				}
			}
			this.shopDataList.Add((ShopType)i, items.ToArray());
		}

		//プレミアムアイテムを登録
		string[] productIds = new string[0];

		// Premium items come from the product IDs the purchase system holds. IDs without an
		// enabled payment record are skipped.
		productIds = SolranoPurchase.Instance.ProductIds;
		items.Clear();
		for (int i = 0; i < productIds.Length; i++)
		{
			MasterPaymentRecord paymentMaster = dataMaster.GetMasterPaymentTable().FindByProductIdEnable(productIds[i]);
			if (paymentMaster == null)
			{
				continue;
			}
			// paymentCnt starts at 1. A monthly entry with the same item_id replaces it with 1 or
			// 0, from IsActiveDate applied to that entry's start date. The value is passed in the
			// limit position of the panel data.
			int paymentCnt = 1;
			foreach (KeyValuePair<string, string> item in this.monthlyBuyNum)
			{
				if (paymentMaster.item_id != int.Parse(item.Key))
				{
					continue;
				}
				paymentCnt = System.Convert.ToInt32(TimeKeeper.GetInstance().IsActiveDate(startDate: item.Value, endDate: null));
			}

			// The start dash pack is hidden when its count came out as 0. Other premium items stay
			// listed even at 0.
			if (dataMaster.GetMasterItemTable().Find(paymentMaster.item_id).name == START_DASH_PACK
				&& paymentCnt <= 0)
			{
				continue;
			}

			// Premium panels carry a bought count and price of 0, with the store product ID as the
			// last argument.
			items.Add(new ShopItemPanelData(
						ShopType.Premium,
						ShopItemType.Item,
						paymentMaster.payment_master_id,
						this.GetShopItemName(ShopItemType.Item, paymentMaster.item_id),
						0,
						paymentCnt,
						paymentMaster.amount,
						0,
						productIds[i]
					));

		}
		this.shopDataList.Add(ShopType.Premium, items.ToArray()); ;

	}
	
	/// <summary>
	/// Looks up a display name in the item, unit or gacha master table, chosen by type. Any other
	/// type yields an empty string.
	/// </summary>
	private string GetShopItemName(ShopItemType shopitemType, int shopitemType_id)
	{
		string strName = string.Empty;

		switch (shopitemType)
		{

			case ShopItemType.Item:
				strName = PlayerData.Instance.GetMasterDataManager().GetMasterItemTable().Find(shopitemType_id).name;
				break;
			case ShopItemType.Unit:
				strName = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().Find(shopitemType_id).name;
				break;
			case ShopItemType.Gacha:
				strName = PlayerData.Instance.GetMasterDataManager().GetMasterGachaTable().Find(shopitemType_id).name;
				break;
			default:
				break;
		}
		return strName;
	}

	/// <summary>
	/// タブ切り替え.
	/// </summary>
	/// <param name="shopType">コンテンツ種別.</param>
	public void OnClickTab(int shopType)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// The button's int is used directly as the ShopType, so it must stay within TITLE_TEXTIDS
		// and ContentsList once reduced by one.
		currentSelect = (ShopType)shopType;
		UpdateTabView();
	}

	/// <summary>
	/// ダイアログを閉じる.
	/// </summary>
	public void OnClickClose()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		Hide();
	}

	/// <summary>
	/// 商品ボタン.
	/// </summary>
	/// <param name="data">商品データ.</param>
	public void OnClickPurchase(ShopItemPanelData data)
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		selectItem = data;
		// The chosen data is kept in selectItem and handed to the confirmation dialog.
		// OnHideConfirmDialog redraws when that dialog closes.
		PurchaseConfirmDialog.ShowDialog(this.transform, OnHideConfirmDialog, new PurchaseConfirmDialog.Args(selectItem));
	}

	/// <summary>
	/// 表示更新
	/// 確認ダイアログが閉じた時に呼び出される
	/// </summary>
	public void OnHideConfirmDialog(object result)
	{
		// Redraws currencies and panels from the cached shopDataList. Buy counts are not refetched
		// here.
		this.UpdateTabView();
	}

	/// <summary>
	/// ダイアログを開く.
	/// </summary>
	public static new void ShowDialog(Transform _parent, OnDialogHide _onHide, Args args)
	{
		// Loads the prefab with no open animation. A null result means nothing else runs.
		ShopDialog dialog = ShowDialog<ShopDialog>("Prefabs/UI/ShopDialog", _parent, _onHide, DialogAnimeType.None, null);
		if (dialog == null)
		{
			return;
		}

		//チュートリアルでは操作出来ないように
		if(	null != TutorialManager.Instance &&
		  	true  == TutorialManager.Instance.IsPlayTutorial	&& 
		  	null != dialog.BlackScreen )
		{
			// During a tutorial, the dialog's BlackScreen is switched on when one is assigned.
			dialog.BlackScreen.gameObject.SetActive ( true );
		}

		// The coroutine runs on the new dialog itself, so it stops if that dialog's object is
		// destroyed.
		dialog.StartCoroutine(dialog.Initialize(args));
	}

	/// <summary>
	/// 開くときのパラメータ.
	/// </summary>
	public class Args
	{
		/// <summary>
		/// Shop tab to open first. Without Args, the random shop opens.
		/// </summary>
		public ShopType firstShopType;
	}

	/// <summary>
	/// ランダムショップ表示領域.
	/// </summary>
	[Serializable]
	public class RandomShopView
	{
		public Text goldText;

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateView()
		{
			Player player = PlayerData.Instance.GetPlayer();
			// Shows the player's gold with digit grouping, e.g. 1234567 as 1,234,567 under a
			// comma-grouping culture.
			this.goldText.text = player.GetHaveGold().ToString("#,0");
		}
	}

	/// <summary>
	/// Follows the RandomShopView pattern for friend points. ShopDialog refreshes this and the
	/// other currency views on every tab update.
	/// </summary>
	[Serializable]
	public class FriendsShopView
	{
		public Text fpText;

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateView()
		{
			Player player = PlayerData.Instance.GetPlayer();
			this.fpText.text = player.GetFriendPoint().ToString("#,0");
		}
	}
	[Serializable]
	public class ChampionsShopView
	{
		public Text cpText;

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateView()
		{
			Player player = PlayerData.Instance.GetPlayer();
			this.cpText.text = player.GetChampionPoint().ToString("#,0");
		}
	}

	[Serializable]
	public class DefenderShopView
	{
		public Text dpText;

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateView()
		{
			Player player = PlayerData.Instance.GetPlayer();
			this.dpText.text = player.GetDefensePoint().ToString("#,0");
		}
	}

	[Serializable]
	public class GemShopView
	{
		public Text dpText;

		/// <summary>
		/// 更新
		/// </summary>
		public void UpdateView()
		{
			Player player = PlayerData.Instance.GetPlayer();
			this.dpText.text = player.GetHaveGem().ToString("#,0");

		}
	}
}

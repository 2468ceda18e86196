/*
 * Shows the news list after fetching news from the server. The list stays hidden until the
 * response arrives. If the response has at least one item, the list is built from its non-null
 * entries and a single open banner is created under the dialog. Selecting a list entry passes its
 * data to that banner. Going back destroys the banner and hides the dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class NewsDialog : DialogBase {

	private const string OPEN_BANNAR_PATH = "Prefabs/UI/NewsBannerOpen";
	private const float ICON_INTERVAL = 130.0f;

	private const int COLUMN_NUM = 1;
	private const int ROW_NUM = 4;

	private const float SCROLL_RANGE_WIDTH = 1000f;
	private const float SCROLL_RANGE_HEIGHT = 920f;

	[SerializeField] NewsListView newsListView;

	GameObject openBanner;
	NewsOpenBanner openBannerComponent;
	private List<api_json.news_data> newsListGetAPIList = new List<api_json.news_data>();

	private void Initialize() {
		// リスト初期化
		newsListView.gameObject.SetActive(false);

		NetworkHelper.ApiConnection.OnCompleteDelegate callback = (NetworkHelper.ResponseRoot.Result result) =>{
			NetworkHelper.NewsInfoGet.Result newsResult = result as NetworkHelper.NewsInfoGet.Result;

			// Items are appended, so calling Initialize again adds to the earlier results.
			foreach (var item in newsResult.news) {
				newsListGetAPIList.Add (item);
			}

			// With no news, neither the list nor the banner is created and the list stays hidden.
			if (newsListGetAPIList.Count > 0) {
				// リスト表示
				CreateNewsListView ();

				// オープンバナー
				CreateOpenBanner ();
			}
		};

		ApiConnector.Instance.AddConnection (new NetworkHelper.NewsInfoGetConnection (transform, callback));

	}

	private void CreateNewsListView() {

		int ColumnNum = COLUMN_NUM;
		int RowNum = ROW_NUM;
		float Interval = ICON_INTERVAL;

		NewsSelectableEvent eventHandler = new NewsSelectableEvent( OnSelectNewsList );

		newsListView.gameObject.SetActive(true);

		// リスト初期化
		List<NewsContainer> newsDatalist = new List<NewsContainer>();
		for(int i = 0; i < newsListGetAPIList.Count; i++) {			
			api_json.news_data addedListData = newsListGetAPIList[i];
			if (addedListData != null){
				// バナー生成
				NewsContainer newsContainer = NewsContainer.CreateInstance(addedListData);
				newsDatalist.Add (newsContainer);
			}
		}

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout( ColumnNum,RowNum, Interval, ListViewSystem.Anchor.TopCenter );
		newsListView.Initialize( newsDatalist.ToArray(), eventHandler, layout, ListViewSystem.ScrollType.Vertical );
	}

	private void OnSelectNewsList( NewsNodeData data )
	{
		// Depends on CreateOpenBanner having run, which the response handler does right after
		// building the list.
		openBannerComponent.Initialize (data);
	}


	/**
	 * 戻るボタン
	 */	 
	public void OnClickBack()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		ButtonEnabled( false );

		Destroy(openBanner);

		Hide( null );
	}

	void CreateOpenBanner() {
		// バナー表示用生成
		GameObject loadObj = ReplacementResources.XLoad(OPEN_BANNAR_PATH) as GameObject;
		openBanner = Instantiate(loadObj);

		RectTransform rectTransform = openBanner.GetComponent<RectTransform>();
		openBannerComponent = openBanner.GetComponent<NewsOpenBanner>();
		// The banner is parented to the dialog and reset to its origin, with no rotation and unit
		// scale.
		rectTransform.SetParent(transform);
		rectTransform.anchoredPosition3D = Vector3.zero;
		rectTransform.localRotation = Quaternion.identity;
		rectTransform.localScale    = Vector3.one;

		// The banner is created inactive.
		openBanner.SetActive(false);
	}


	//*********
	//ダイヤログ関数
	//*********
	public static void ShowDialog( Transform _parent, OnDialogHide _onHide )
	{
		NewsDialog dialog = ShowDialog<NewsDialog>("Prefabs/UI/NewsDialog", _parent, _onHide, DialogAnimeType.Scaling);
		if(null == dialog)
			return;

		dialog.Initialize();
	}

	public class NewsSelectableEvent : NewsListView.ClickEventHandler
	{
		private NewsListView.OnClickEvent onSelect;
		private NewsNodeData data;

		public NewsSelectableEvent( NewsListView.OnClickEvent onselect) {
			onSelect = onselect;
		}

		public override void OnClickEvent( NewsNodeData Data )
		{
			// Passes the selected entry on only when a handler was given.
			if ( onSelect != null )
				onSelect( Data );

		}
	}

}

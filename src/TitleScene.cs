/*
 * Runs the title screen's start-up: game initialization with the server, tutorial setup,
 * asset-bundle system setup and a download of uncached bundles, then reveals the start and
 * Facebook login buttons. GameInit performs this work in order and keeps each async task in a
 * field. ProgressBarLoadingCoroutine reads those fields through Progress and ProgressAB and eases
 * progressValue toward them. Update turns progressValue into the bar, the percent text and the
 * comment texts. Progress values are integers in ten-thousandths, so 10000 means done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NetworkHelper;
using UnityEngine.UI;

public class TitleScene : SceneBase
{
	[SerializeField] private Image m_Press_to_StartImage;
	[SerializeField] private Text m_LoadText;
	[SerializeField] private Text m_LoadProgressRateText;
	[SerializeField] private List<Text> m_LoadCommentTextList;
	[SerializeField] private List<Text> m_LoadABText;
	[SerializeField] private List<int> m_ChangeLoadCommentTextNumberList;
	[SerializeField] private bool m_IsLoadingEnd;
	[SerializeField] private Slider m_LoadProgressBar;
	[SerializeField]private GameObject	m_GoToMenuButton;
	[SerializeField] private GameObject m_FBLoginButton;

	private float m_TextShowStartPercent = 0f;
	private int m_NewAssetBundleCount = 0;


	private AssetBundleUtility.ASyncTask		gameInit;
	private AssetBundleUtility.ASyncTask		abInit;
	private AssetBundleUtility.ASyncTask		abLoaderInit;
	private AssetBundleUtility.ASyncTask		abDL;

	/// <summary>
	/// Shown progress in ten-thousandths, written only by the easing loops; the start-up phase and
	/// the download phase both reuse it, and LoadABCoroutine resets it to 0.
	/// </summary>
	private int progressValue;
	// GameInit skipped the game init for the tutorial (decided once; the tutorial may end meanwhile).
	private bool isTutorial;

	/// <summary>
	/// Downloads every manifest bundle not already cached under version 0, eight at a time, and
	/// unloads each one as soon as its load is done. During a tutorial that needs battle loading,
	/// only the bundles the loader marks as used by the tutorial are taken.
	/// </summary>
	public class DownloadAllAssetBundlesSync : AssetBundleUtility.ASyncTask
	{
		private int count;
		private const int MAX_LOAD = 8;

		private List<AssetBundleUtility.ASyncTask> synclist;

		public DownloadAllAssetBundlesSync(MonoBehaviour b) : base(b)
		{
			this.count = 0;
			this.synclist = new List<AssetBundleUtility.ASyncTask>();
		}
		public int Count { get { return this.count; } }

		/// <summary>
		/// Averages over count rather than over the tasks started so far, so unstarted bundles
		/// count as 0: with 10 bundles and the first 8 each half done, this is 4 / 10 = 0.4. With
		/// nothing to download it reports 1.
		/// </summary>
		public override float Progress
		{
			get{
				if( count == 0 )
				{
					return 1.0f;
				}
				float	t = count;
				float	prog = 0.0f;
				for( int idx = 0; idx < synclist.Count; ++ idx )
				{
					prog += synclist[idx].Progress;
				}
				return( prog / t );
			}
		}

		protected override IEnumerator DoBackground()
		{
			AssetBundleManager	assetBundleManager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
			AssetBundleManifest	manifest = assetBundleManager.GetAssetBundleManifest();
			string[] abs = manifest.GetAllAssetBundles();
			List<string>	ablist = new List<string>();
			for( int i = 0; i < abs.Length; ++ i )
			{
				string ab = abs[i];
				string url = assetBundleManager.GetBaseURL() + ab;
				if( Caching.IsVersionCached( url, 0 ) )
				{
					// すでにキャッシュされてるのはパス
					continue;
				}

				// Read for each bundle; the tutorial filter applies only when the tutorial is
				// playing and NeedTutorialBattleLoading is set.
				bool isTutorial = TutorialManager.Instance.IsPlayTutorial;
				if( !TutorialManager.Instance.NeedTutorialBattleLoading )
				{
					isTutorial = false;
				}

				if( isTutorial )
				{
					// チュートリアル中
					if( SingletonMonoBehaviour<ResourceLoader>.Instance.GetAssetBundleLoader().IsUsingTutorial( ab ) )
					{
						Debug.Log( "チュートリアル中:assetBundle「" + ab + "」を追加" );
						ablist.Add( ab );
					}
				}
				else
				{
					Debug.Log( "assetBundle「" + ab + "」を追加" );
					ablist.Add( ab );
				}
			}

			count = ablist.Count;
			Debug.Log( "Tutorial:" + TutorialManager.Instance.IsPlayTutorial );
			Debug.Log( string.Format( "{0}件見つかりました。ダウンロードします…", count ) );

			while( ablist.Count > 0 )
			{
				List<string>	workABList = new List<string>();
				List<AssetBundleUtility.ASyncTask>			workSync = new List<AssetBundleUtility.ASyncTask>();

				// ワーク作り
				while( workABList.Count < MAX_LOAD && ablist.Count > 0 )
				{
					// Takes up to MAX_LOAD names from the front of the list, so 20 bundles go in
					// batches of 8, 8 and 4, and each batch waits until the whole previous batch
					// has finished.
					workABList.Add( ablist[0] );
					ablist.RemoveAt(0);
				}

				// 同期開始
				for( int i = 0; i < workABList.Count; ++ i )
				{
					string ab = workABList[i];
					AssetBundleUtility.ASyncTask sync = assetBundleManager.LoadAssetBundle( ab, false );
					workSync.Add( sync );
					synclist.Add( sync );
				}

				// 待ち
				while( workSync.Count > 0 )
				{
					for( int i = 0; i < workSync.Count; ++ i )
					{
						AssetBundleManager.LoadAssetBundleSync	sync = (AssetBundleManager.LoadAssetBundleSync)workSync[i];
						AssetBundle	ab = sync.GetAsyncObject();
						if( sync.IsDone )
						{
							assetBundleManager.UnloadAssetBundle( sync.AssetBundleName );
							workSync.RemoveAt( i );
							i--;
						}
					}
					yield return null;
				}

				yield return null;
			}
		}
	}

	/// <summary>
	/// step is what Update shows, and gameInitStep is how far GameInit has got; both start as
	/// GameInit, the enum's default value.
	/// </summary>
	public enum STEP
	{
		GameInit,
		LoadAB,

		END,
	}
	private STEP						step;
	private STEP                        gameInitStep;

	protected override void Awake ()
	{
		base.Awake ();
		m_SceneType = SceneType.Title;
	}

	protected override void PostStart ()
	{
		base.PostStart ();
		StartCoroutine (Init ());
	}

	protected override void Update ()
	{
		base.Update ();
		// Both values come from progressValue: 5000 gives 0.5 for the slider, whose maxValue is
		// set to 1, and 50.00 in the percent text.
		var vProgress = fProgressValue;
		var progress = ProgressPercent;

		m_LoadProgressRateText.text = string.Format( "({0}%)", progress.ToString( "F2" ) );   // 小数点は2桁まで表示

		// UIにバインド
		m_LoadProgressBar.value = vProgress;

		switch( step )
		{
		case STEP.GameInit:
			UpdateGameInit( progress );
			break;
		case STEP.LoadAB:
			UpdateLoadAB( progress );
			break;
		case STEP.END:
			break;
		}
	}



	private IEnumerator Init()
	{
		AudioPlayer.PlayBGM ("BGM_main", "BGM");

		// 画面演出
		SingletonMonoBehaviour<FadeManager>.Instance.SetFadeImageAlpha (1.0f);
		StartCoroutine (SingletonMonoBehaviour<FadeManager>.Instance.FadeIn (1.0f, Color.black));

		StartCoroutine( ProgressBarLoadingCoroutine() );

		StartCoroutine( GameInit() );
		yield break;
	}



	private void	UpdateGameInit( float percent )
	{
		// ゲーム初期化状態
		int		active = 0;
		// m_TextShowStartPercent stays 0 until GameInit records it, so comment 0 is shown until
		// then.
		if( 0.0f < m_TextShowStartPercent )
		{
			// Rescales the rest of the bar to 0–100, starting from the point where the texts
			// began: a start of 40 and a percent of 70 give 30 / 60 * 100 = 50, which selects
			// comment 2.
			float	t = ( percent - m_TextShowStartPercent ) / ( 100f - m_TextShowStartPercent );
			t *= 100f;
			if( t >= 00f && t <= 20f ) { active = 0; }
			if( t >= 21f && t <= 40f ) { active = 1; }
			if( t >= 41f && t <= 60f ) { active = 2; }
			if( t >= 61f && t <= 80f ) { active = 3; }
			if( t >= 81f && t <= 100f ) { active = 4; }
		}
		for( int idx = 0; idx < m_LoadCommentTextList.Count; ++ idx )
		{
			GameObject obj = m_LoadCommentTextList[idx].gameObject;
			bool	flag = false;
			// At most one comment text is active, and none if active is past the end of the list.
			if( idx == active )
			{
				flag = true;
			}
			obj.SetActive( flag );
		}
	}

	// AssetBundle読み込み中
	private void UpdateLoadAB( float percent )
	{
		// どの場面でも非表示
		for( int idx = 0; idx < m_LoadCommentTextList.Count; ++ idx )
		{
			GameObject obj = m_LoadCommentTextList[idx].gameObject;
			obj.SetActive( false );
		}

		// assetbundle装着
		{
			bool	flag = true;
			// The two download texts appear only when the download task reported at least one new
			// bundle.
			if( m_NewAssetBundleCount <= 0 )
			{
				flag = false;
			}
			m_LoadABText[0].gameObject.SetActive( flag );
			m_LoadABText[1].gameObject.SetActive( flag );
		}
	}

	public void GoToMenu()
	{
		AudioPlayer.PlaySe2D ("SFX_gacha_get");

		// When the user is logged in to Facebook but the profile has not been fetched, it fetches
		// the profile first and changes scene in that callback.
		if (FacebookManager.Instance.MyInfo == null && FacebookManager.Instance.IsLogined) {
			FacebookManager.Instance.GetMyInfo (() => {
				OnOneSecondBlackFadeChangeScene( "MenuScene" );
			});
		} else {
			OnOneSecondBlackFadeChangeScene( "MenuScene" );
		}
	}

	public void OnFacebookLogin()
	{
		if( FacebookManager.Instance.IsLogined )
		{
			return;
		}

		AudioPlayer.PlaySe2D ("SFX_button_push");
		StartCoroutine (FBLogin ());
	}

	IEnumerator FBLogin ()
	{
		if (!FacebookManager.Instance.IsLogined) {
			// Runs after the Facebook login attempt. Only on success does it send the Facebook ID
			// and token to the server, with application ID 0; when the server completes, it hides
			// the login button and goes to the menu.
			FacebookManager.OnCallbackDelegate onCallback = () => {
				if (FacebookManager.Instance.IsLogined) {

					string	facebookID 			= FacebookManager.Instance.MyInfo.Id;
					int		applicationID		= 0;
					string  facebookAccessToken = FacebookManager.Instance.UserAccessToken;

					ApiConnection.OnCompleteDelegate	onComplete;
					onComplete = ( ResponseRoot.Result result ) => {
						m_FBLoginButton.SetActive( false );
						GoToMenu();
					};

					// 接続開始
					ApiConnector	api = ApiConnector.Instance;
					api.AddConnection( new FacebookSetConnection(
						m_FBLoginButton.transform.parent,
						onComplete,
						facebookID,
						applicationID,
						facebookAccessToken
					) );
				}
			};
			FacebookManager.Instance.Login (onCallback);

			while( FacebookManager.Instance.OnCallback != null )
			{
				yield return null;
			}
		}
	}

	// 進捗率をゲームの構成要素から求めるプロパティ。めも。
	private int Progress
	{
		// Sums the three start-up tasks, each 0 to 1, and divides by 3. A task not yet created
		// adds 0, except in a tutorial run, where the skipped game init adds a full 1. For
		// example, game init done and abInit at 0.5 give 1.5 / 3, which returns 5000.
		get{
			float	max = 3f;
			float	prog = 0f;
			float	t = 0f;

			if( gameInit != null )
			{
				prog += gameInit.Progress;
			}else if( isTutorial ) {
				prog += 1;
			}

			if( abInit != null )
			{
				prog += abInit.Progress;
			}
			if( abLoaderInit != null )
			{
				prog += abLoaderInit.Progress;
			}

			t = prog / max;
			return Mathf.FloorToInt( t * 10000f );                  // すべてにおいて、10000進率で扱う
		}
	}
	private int ProgressAB
	{
		get{
			float	max = 1f;
			float	prog = 0f;
			float	t = 0f;

			if( abDL != null )
			{
				prog += abDL.Progress;
			}

			t = prog / max;
			return Mathf.FloorToInt( t * 10000f );
		}
	}



	private float fProgressValue
	{
		get{
			int	prog = progressValue;
			float	t = prog;
			t /= 10000.0f;
			return t;
		}
	}
	private float ProgressPercent
	{
		get{
			int	prog = progressValue;
			float	t = prog;
			t /= 10000.0f;
			t *= 100.0f;
			return t;
		}
	}


	private bool IsSync
	{
		get{
			if( gameInit == null )
			{
				return false;
			}
			if( abInit == null )
			{
				return false;
			}
			if( abLoaderInit == null )
			{
				return false;
			}
			if( abDL == null )
			{
				return false;
			}

			if( !gameInit.IsDone )
			{
				return false;
			}
			if( !abInit.IsDone )
			{
				return false;
			}
			if( !abLoaderInit.IsDone )
			{
				return false;
			}
			if( !abDL.IsDone )
			{
				return false;
			}
			return true;
		}
	}



	private IEnumerator TutorialInit()
	{
		// チュートリアルの初期化（非同期初期化でチュートリアルのアセットバンドル取得などを初期化に内包しています。）
		if( null != SingletonMonoBehaviour<TutorialManager>.Instance )
		{
			// Waits for the tutorial manager's own initialization, which GameInit runs even
			// outside a tutorial; it is skipped only when no instance exists.
			SingletonMonoBehaviour<TutorialManager>.Instance.TutorialInitialize();
			while( !SingletonMonoBehaviour<TutorialManager>.Instance.Initialized )
			{
				yield return null;
			}
		}
	}


	private IEnumerator GameInit()
	{
		isTutorial = false;
		if( TutorialManager.Instance.IsPlayTutorial )
		{
			// チュートリアル中
			isTutorial = true;
		}

		// チュートリアル以外でゲーム初期化システム
		if( !isTutorial )
		{
			// 処理中
			gameInitStep = STEP.GameInit;

			ApiConnector	api = ApiConnector.GetInstance();


			PlayerData	player = PlayerData.Instance;
			// 同期待ち
			player.LoadAccount();
			UserAccountData userAccount = player.GetUserAccount ();
			// A missing or invalid account gets a new UUID, which is saved before the init request
			// is sent.
			if (!userAccount.IsValid ()) {
				userAccount.CreateNewUUID ();
				UserAccountData.Save (userAccount);
			}

			// ゲーム初期化
			ApiConnection.OnCompleteDelegate	onComplete;
			onComplete = ( ResponseRoot.Result result ) => {
				// なにかしら、するなら
				GameInit.Result gameInitResult = result as GameInit.Result;
				Debug.LogWarning( "Resource Version: " + gameInitResult.rv );

				VersionInfo versionInfo = PlayerData.Instance.GetVersion();
				// Keeps the stored master version and cbv and replaces only the resource version,
				// using rv from the response.
				VersionInfo newVersion = new VersionInfo( versionInfo.GetMasterVersion(), gameInitResult.rv, versionInfo.GetCbv() );
				VersionInfo.Save( newVersion );
			};
			ApiConnector	conn = ApiConnector.Instance;
			gameInit = conn.AddConnection(new GameInitConnection( onComplete, SceneCanvasList[0].transform));
			while( !gameInit.IsDone )
			{
				yield return null;
			}
			while( conn.GetRequestCount() > 0 )
			{
				yield return null;
			}
		}
		yield return StartCoroutine( TutorialInit() );

		var mst = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
		m_LoadABText[0].text = mst.GetText("DESCRIPTION_DOWNLOADGAMEDATA1");
		m_LoadABText[1].text = mst.GetText("DESCRIPTION_DOWNLOADGAMEDATA2");

		// バーの進捗状況と文言表示のタイミング調整をする
		m_TextShowStartPercent = ProgressPercent;

		TextMasterTextSettingBehaviour tsettingBehaviour = GetComponent<TextMasterTextSettingBehaviour>();
		if( null != tsettingBehaviour )
		{
			tsettingBehaviour.Apply();
		}

		// AssetBundle初期化
		abInit = SingletonMonoBehaviour<AssetBundleManager>.Instance.Initialize();
		while( !abInit.IsDone )
		{
			yield return null;
		}
		abLoaderInit = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAssetBundleLoader().Initialize();
		while( !abLoaderInit.IsDone )
		{
			yield return null;
		}
		abDL = AssetBundleUtility.ASyncTask.Run( new DownloadAllAssetBundlesSync(this) );

		// 読み込み中を表示するフラグをON
		DownloadAllAssetBundlesSync	abSync = (DownloadAllAssetBundlesSync)abDL;

		// Copies the count right after Run; UpdateLoadAB and the bar coroutine use it to decide
		// whether the download phase is shown.
		m_NewAssetBundleCount = abSync.Count;

		gameInitStep = STEP.LoadAB;

		while( !abDL.IsDone )
		{
			yield return null;
		}

		gameInitStep = STEP.END;
		yield break;
	}

	private IEnumerator LoadABCoroutine()
	{
		int		progress = 0;
		int		prevProgress = 0;
		float	time = 0f;
		progressValue = 0;
		while( progress < 10000 )
		{
			progress = ProgressAB;
			if( progress != prevProgress )
			{
				time = 0f;
				// Each change is eased over about one second: t = time / 0.85 reaches 1 after 0.85
				// s, and Lerp clamps it, so the value holds at the target for the rest of the
				// second. Going from 0 to 4000, it shows 2000 at 0.425 s.
				while( time <= 1f )
				{
					// t -> max区間内でxからyまで徐々に変化させる
					float	max = 0.85f;
					float	cur;
					float	t;
					cur = time;
					t = cur / max;
					float f = Mathf.Lerp( prevProgress, progress, t );
					progressValue = Mathf.FloorToInt(f);

					time += Time.deltaTime;
					yield return null;
				}
			}
			prevProgress = progress;

			yield return null;
		}
	}

	private IEnumerator	ProgressBarLoadingCoroutine()
	{
		step = STEP.GameInit;

		m_LoadProgressBar.gameObject.SetActive( true );
		m_LoadText.gameObject.SetActive( true );
		m_LoadProgressRateText.gameObject.SetActive( true );
		m_LoadCommentTextList[0].gameObject.SetActive( true );

		m_LoadProgressBar.maxValue = 1f;

		// フェードが終わるのを待つ
		while( SingletonMonoBehaviour<FadeManager>.Instance.IsDuringFade )
		{
			yield return null;
		}

		int		progress = 0;
		int		prevProgress = 0;
		float	time = 0f;
		// Fills the bar with the start-up tasks first; it reaches 10000 only after game init (or
		// the tutorial credit), abInit and abLoaderInit all report full progress.
		while( progress < 10000 )
		{
			progress = Progress;
			if( progress != prevProgress )
			{
				time = 0f;
				while( time <= 1f )
				{
					// t -> max区間内でxからyまで徐々に変化させる
					float	max = 0.85f;
					float	cur;
					float	t;
					cur = time;
					t = cur / max;
					float f = Mathf.Lerp( prevProgress, progress, t );
					progressValue = Mathf.FloorToInt(f);

					time += Time.deltaTime;
					yield return null;
				}
			}
			prevProgress = progress;

			yield return null;
		}


		// AssetBundleのダウンロードが行われているなら
		step = STEP.LoadAB;

		// Waits for GameInit to create the download task, so m_NewAssetBundleCount is known before
		// choosing whether to show the download phase.
		while( gameInitStep == STEP.GameInit )
		{
			yield return null;
		}
		if( m_NewAssetBundleCount <= 0 )
		{
			// AssetBundleのダウンロードが行われていない
			step = STEP.END;
		}
		if( step == STEP.LoadAB )
		{
			yield return StartCoroutine( LoadABCoroutine() );
		}

		yield return SolranoPurchase.Instance.WaitInit( m_GoToMenuButton.transform.parent );

		yield return new WaitForSeconds( 1.0f );

		if (FacebookManager.Instance.IsLogined) {
			// If the user is logged in to Facebook but the server has no Facebook ID, the user is
			// logged out and the login button is shown again.
			string facebookId = PlayerData.Instance.GetPlayer ().GetFacebookId ();
			if (string.IsNullOrEmpty (facebookId)) {
				Debug.Log("FaceBook上ではログイン、サーバー側ではログインしていないので強制ログアウトさせる。");
				FacebookManager.Instance.Logout (() => {
					m_FBLoginButton.SetActive (true);
					m_Press_to_StartImage.gameObject.SetActive (true);
				});

			} else {
				m_FBLoginButton.SetActive (!FacebookManager.Instance.IsLogined);
				m_Press_to_StartImage.gameObject.SetActive (true);
			}
		} else {
			m_FBLoginButton.SetActive (!FacebookManager.Instance.IsLogined);
			m_Press_to_StartImage.gameObject.SetActive (true);
		}


		m_GoToMenuButton.SetActive( true );
		m_LoadProgressBar.gameObject.SetActive( false );
		m_LoadText.gameObject.SetActive( false );
		m_LoadProgressRateText.gameObject.SetActive( false );
		m_LoadCommentTextList[m_LoadCommentTextList.Count-1].gameObject.SetActive( false );
		step = STEP.END;





		Debug.Log("deviceModel:"+SystemInfo.deviceModel);
		Debug.Log("deviceName:"+SystemInfo.deviceName);
		Debug.Log("deviceType:"+SystemInfo.deviceType);
		Debug.Log("deviceUniqueIdentifier:"+SystemInfo.deviceUniqueIdentifier);
		Debug.Log("operatingSystem:"+SystemInfo.operatingSystem);


		yield break;
	}
}

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 起動画面のManagerクラス.
/// </summary>
public class BootScene : SceneBase
{
	[SerializeField] Text debugText;

	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		m_SceneType = SceneType.Boot;
	}
	
	protected override void PostStart() {
		// @Override
		base.PostStart();
		
		StartCoroutine( MainProcess() );
	}
	
	protected override void Update() {
		// @Override
		base.Update();
	}

	public void TutorialDebug( bool flag ){
	}

	 private IEnumerator MainProcess() {
		// どんな起動方法でも最初の１回だけはここを必ず通るので、セーブデータがフレッシュな間はこのシーンで確認を行う.
		SingletonMonoBehaviour<FadeManager>.Instance.SetFadeImageAlpha(1f);
		
		// プレイヤー情報の読込.
		PlayerData player = PlayerData.Instance;
		// The account must be loaded before its validity check below.
		player.LoadAccount();
		
		// アカウントが未設定ならUUIDを生成して保存する.
		UserAccountData account = player.GetUserAccount();
		// A UUID is only created when none is valid, and it is saved right away so later launches
		// reuse it.
		if( !account.IsValid() ) {
			account.CreateNewUUID();
			UserAccountData.Save( account );
		}
		
		// GameInit問合せ.
		var connectQueueTask = ApiConnector.Instance.AddConnection(
				new NetworkHelper.GameInitConnection(
						result => {
						},
						this.transform
				)
		);
		
		// フェードイン.
		yield return StartCoroutine(
				SingletonMonoBehaviour<FadeManager>
				.Instance
				.FadeIn( 1f, Color.white )
		);

		// 通信処理待ち.
		while( !connectQueueTask.IsDone ) {
			// The fade-in runs while the request is in flight; this loop then waits for the
			// request to finish.
			yield return null;
		}
		// A failed attempt also counts as done; as TitleScene does, wait until the queue has drained
		// (a retried request stays at its head until it succeeds).
		while( ApiConnector.Instance.GetRequestCount() > 0 ) {
			yield return null;
		}

		// チュートリアルの初期化.
	    if( null != TutorialManager.Instance ){
		    TutorialManager.Instance.TutorialInitialize();
		    while( !TutorialManager.Instance.Initialized ){
			    yield return null;
		    }
		}
		
		// タイトルへ遷移.
		OnFadeChangeScene( "TitleScene", 1.0f, Color.white );
	}
}

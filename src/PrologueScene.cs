/*
 * Shows the prologue: the screen starts fully faded, and the prologue master text is set if the
 * text field is assigned. A one-second white fade-in follows, then after a two-second wait the
 * scene fades to TitleScene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// プロローグ画面のManagerクラス.
/// </summary>
public class PrologueScene : SceneBase
{
	[SerializeField] Text prologueText;
	
	/// <summary>
	/// Reports its scene type as Boot, the same value BootScene uses.
	/// </summary>
	protected override void Awake() {
		// @Override
		base.Awake();
		
		// 共通処理.
		m_SceneType = SceneType.Boot;
	}
	
	protected override void PostStart() {
		// @Override
		base.PostStart();
		
		// 固有処理
		StartCoroutine( MainProcess() );
	}
	
	protected override void Update() {
		// @Override
		base.Update();
	}
	
	private IEnumerator MainProcess() {
		// どんな起動方法でも最初の１回だけは通るので、　シーンがフレッシュの間は毎回通る想定で記述.
		
		SingletonMonoBehaviour<FadeManager>.Instance.SetFadeImageAlpha( 1.0f );
		
		// プロローグテキストを表示.
		if( null != prologueText ) {
			prologueText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText( "DESCRIPTION_TUTORIAL15" );
		}
		
		// フェードイン.
		yield return StartCoroutine(
				SingletonMonoBehaviour<FadeManager>.Instance.FadeIn( 1f, Color.white )
		);

		// 適当に待つ.
		yield return new WaitForSeconds( 2 );
		
		// タイトルへ遷移.
		OnFadeChangeScene( "TitleScene", 1.0f, Color.white );
	}
}

/*
 * Singleton UI behind the battle pause menu. ShowPauseUI toggles the pause panel together with its
 * backplate and an open or close sound. Pause forwards to the battle scene. GoToMap first sends
 * the current match state and only navigates to the map once the response arrives.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 戦闘ステージシーンの一時停止ビヘイビアです。
/// </summary>
public class BattleStagePauseBehaivour : SingletonMonoBehaviour<BattleStagePauseBehaivour>
{
	#region serialized members

	/// <summary>
	/// m_PauseObjectの参照。
	/// </summary>
	[SerializeField]
	private GameObject m_PauseObject;

	/// <summary>
	/// m_BackplateBehaviourの参照。
	/// </summary>
	[SerializeField]
	private BackplateBehaviour m_BackplateBehaviour;

	#endregion


	void Start()
	{
		if (null == m_PauseObject)
		{
			Debug.LogError(this.name + "m_PauseObjectの参照がされていません。　       インスペクター設定をして下さい。");
		}

		if (null == m_BackplateBehaviour)
		{
			Debug.LogError(this.name + "m_BackplateBehaviourの参照がされていません。　インスペクター設定をして下さい。");
		}

		// x, y座標とwidthは0に、heightはキャンバスの大きさに合わせておく。
		RectTransform rect = GetComponent<RectTransform>();
		// Zero offsets make the rect match its anchors exactly.
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;
	}

	/// <summary>
	/// 一時停止ボタンを制御します
	/// </summary>
	public void ShowPauseUI(bool isShow)
	{
		m_PauseObject.SetActive(isShow);

		if (isShow)
		{
			m_BackplateBehaviour.BackplateSetting();
			AudioPlayer.PlaySe2D("SFX_scalein_open", "Se2D");
		}
		else
		{
			// BackplateReset undoes the BackplateSetting applied when the panel opens.
			m_BackplateBehaviour.BackplateReset();
			AudioPlayer.PlaySe2D("SFX_scaleout_close", "Se2D");
		}

		return;
	}

	/// <summary>
	/// ゲームを一時停止します
	/// </summary>
	public void Pause()
	{
		var battleStageSceneIns = BattleStageScene.BattleStageSceneInstance;
		
		// ゲームポーズ
		battleStageSceneIns.Pause();
		
		return;
	}

	/// <summary>
	/// マップへ戻ります
	/// </summary>
	public void GoToMap()
	{
		// パラメータ登録
		NetworkHelper.ApiConnection.OnCompleteDelegate action = delegate( NetworkHelper.ResponseRoot.Result result )
		{
			// 戦闘ステージシーンのマップへ戻るメソッドを呼び出す。
			BattleStageScene.BattleStageSceneInstance.GoToMap();
			
			// ゲームの一時停止を解除
			SingletonMonoBehaviour<GameSystem>.Instance.TimeScale = 1f;
			
			return;
		};

		// マップへ戻る前の試合状況を送信する。
		BattleStageScene.ConnectResult(BattleStageResultState.None, 0, action);

		return;
	}
}

/*
 * Cycles the battle speed through a configured list of multipliers, writes the choice into
 * GameSystem.Instance.TimeScale and shows it on a button label. Awake loads the saved speed from
 * player config, or forces 1 in tutorial mode. Saving writes the current choice back into that
 * config object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TimeScaleControlUI : SingletonMonoBehaviour<TimeScaleControlUI>
{
	[SerializeField]
	private float		m_SaveTimeScale				= 1.0f;
	[SerializeField]
	private List<float>	m_TimeScaleList				= new List<float>(){ 1.0f, 2.0f, 4.0f };
	[SerializeField]
	private Text		m_ButtonText				= null;

	protected override void Awake()
	{
		base.Awake ();

		//タイムスケールをプレイヤーデータから取得
		if( BattleStageScene.BattleStageSceneInstance.IsTutorialMode ){
			m_SaveTimeScale = 1.0F;	//チュートリアル時には等速固定とする
		} else {
			GameConfig	gameConfig = PlayerData.Instance.GetConfig();
			m_SaveTimeScale = gameConfig.TimeScale;
		}
		GameSystem.Instance.TimeScale = m_SaveTimeScale;
		m_ButtonText.text = "x" + GameSystem.Instance.TimeScale.ToString();
	}

	/// <summary>
	/// Picks the first list entry larger than the current value, or wraps to the first entry at the
	/// end. With {1, 2, 4}, 1 goes to 2, 2 to 4 and 4 back to 1; a value not in the list, such as
	/// 3, moves to 4.
	/// </summary>
	public void SetBattleStageTimeScaleChange(){
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );

		//存在している配列数だけチェック
		for( int i = 0 ; i < m_TimeScaleList.Count ; ++i ){
			//現在の値より大きいかどうか
			if( m_SaveTimeScale < m_TimeScaleList[i] ){
				//値入替処理
				m_SaveTimeScale = m_TimeScaleList[i];
				SetTimeScale();
				m_ButtonText.text = "x" + GameSystem.Instance.TimeScale.ToString();
				break;
			}else if( i == ( m_TimeScaleList.Count - 1 ) ){
				//１回転して、１に戻す
				m_SaveTimeScale = m_TimeScaleList[0];
				SetTimeScale();
				m_ButtonText.text = "x" + GameSystem.Instance.TimeScale.ToString();
				break;
			}
		}
	}

	//自分にセットしたセーブ用変数をプレイヤーデータに送る
	public void Saving(){
		GameConfig	gameConfig	= PlayerData.Instance.GetConfig();
		gameConfig.TimeScale	= m_SaveTimeScale;
	}
	
	//現在のタイムスケールを設定
	public void SetTimeScale(){
		GameSystem.Instance.TimeScale = m_SaveTimeScale;
	}
}

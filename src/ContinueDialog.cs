/*
 * Lets a paused quest either continue or give up. Continue checks the player's gem count locally,
 * then sends a QuestContinueConnection for the current battle_id. Only when that request completes
 * does the dialog close and the battle time scale and multi-touch come back. Giveup closes the
 * dialog, then has BattleStageScene give up, and saves UI and game settings.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 復帰ダイアログ.
/// </summary>
public class ContinueDialog : DialogBase
{
    [SerializeField]
    private BackplateBehaviour m_BackplateBehaviour;

    public static ContinueDialog GetInstance()
    {
        return DialogBase.GetInstance<ContinueDialog>();
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // A missing inspector reference is only logged, and the base Start still runs.
        if (m_BackplateBehaviour == null)
        {
            Debug.LogError(name + " : m_BackplateBehaviour == nullです。 インスペクター設定をして下さい。");
        }
        base.Start();
    }

	private IEnumerator ContinueCoroutine()
	{
		// ダイアログを閉じます。
		yield return StartCoroutine(HideDialogCoroutine(null));
	}


	/// <summary>
	/// ボタン選択時の処理.
	/// </summary>
	public void Continue()
	{
		// This is the number of gems needed. With 0 gems, 0 < 1 shows the not-enough-currency
		// warning and no request is sent.
		int gains = 1;

		int currentGains = PlayerData.Instance.GetPlayer().GetHaveGem();

		// 所持数チェック
		if ( currentGains < gains)
		{
			Debug.Log(string.Format("NeedGems : {0}", gains));
			Debug.Log(string.Format("HaveGems : {0}", PlayerData.Instance.GetPlayer().GetHaveGem()));
			WarningDialog.ShowNotEnoughCurrencyDialog( this.transform , MasterText.CURRENCY_GEM);
			return;
		}




        // This runs only after the continue request completes. It closes the dialog, restores the
        // battle time scale, and turns multi-touch back on if it is off.
        NetworkHelper.ApiConnection.OnCompleteDelegate completeDelegate =
            (NetworkHelper.ResponseRoot.Result result) =>
			{
				StartCoroutine(ContinueCoroutine());
				{
					SingletonMonoBehaviour<TimeScaleControlUI>.Instance.SetTimeScale();
				}
				if(Input.multiTouchEnabled == false)
				{
					Input.multiTouchEnabled = true;
				}
		};


        // The battle id is read from the stored quest start result, so a quest must have been
        // started before Continue is called.
        var connection = new NetworkHelper.QuestContinueConnection(
            this.transform,
            completeDelegate,
            PlayerData.Instance.GetTemporaryVariables().GetQuestStartResult().battle_id
        );
        ApiConnector.Instance.AddConnection(connection);
	}



	private IEnumerator GiveupCoroutine()
	{
		// ダイアログを閉じます。
		yield return StartCoroutine(HideDialogCoroutine(null));

		// This runs only after the hide coroutine has finished, so the dialog is already closed
		// when the scene handles the give-up.
		BattleStageScene.BattleStageSceneInstance.Giveup();
	}


	/// <summary>
	/// ボタン選択時の処理.
	/// </summary>
	public void Giveup()
	{
		StartCoroutine(GiveupCoroutine());


		
		// スピードダイアログのキャンセル用セーブ
		if( null != SingletonMonoBehaviour< TimeScaleControlUI>.Instance )
		{
			SingletonMonoBehaviour< TimeScaleControlUI>.Instance.Saving();
		}
		// スキル実行ダイアログのキャンセル用セーブ
		if( null != SingletonMonoBehaviour< PlayerAutoContorlUI>.Instance )
		{
			SingletonMonoBehaviour< PlayerAutoContorlUI>.Instance.Saving();
		}

		// The PlayerData config is saved whether or not either UI singleton exists; each Saving
		// call above is skipped when its singleton is missing.
		GameConfig.Save( PlayerData.Instance.GetConfig() );

	}



	/// <summary>
	/// ダイアログを表示します。
	/// </summary>
	public static void ShowDialog(
		Transform parent ,
		DialogBase.OnDialogHide onHide = null
		)
	{
		ContinueDialog continueDialog = DialogBase.ShowDialog<ContinueDialog>(
			"Prefabs/UI/ContinueDialog",
			parent ,
			onHide ,
			DialogBase.DialogAnimeType.Scaling
		);
	}
}

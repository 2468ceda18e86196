/*
 * Shows a confirmation of a pending mix, placing one icon per material unit, and on OK sends the
 * mix request to the server. The request follows args.type: level up sends every material serial
 * ID, while evolution and arousal send only the first. On success the dialog hides with a callback
 * that refreshes the base unit from the player's unit manager, writes it into each non-tutorial
 * platoon holding that serial ID, and opens the mix effect dialog. When that dialog closes, the
 * refreshed base icon goes back through args.callback. Initialize must run before OnClickDone,
 * since both read args.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkHelper;

public class LevelUpCheckDialog : DialogBase {

	[SerializeField]
	Transform[] PanelPosition;

	private Args args;

	private UnitIconData MixUnit;

	public void Initialize( Args args )
    {
		this.args = args;
		// PanelPosition needs at least as many entries as selectUnitList, because material i is
		// placed under PanelPosition[i].
		for ( int i = 0; i < this.args.selectUnitList.Count; i++ ) {
			UnitIcon.Create( PanelPosition[ i ], this.args.selectUnitList[ i ] );
		}
    }

	/**
	 * 確認OKボタン
	 */	 
	public void OnClickDone()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		// レベルアップ時の再生用コールバック
		System.Action<object> HideCallback = (object result) =>
		{
			// 更新したBの召喚獣データを作る
			UnitContainer BUnitParam = args.baseUnit.Data;
			ulong BUnitID = BUnitParam.SerialID;
			// The base unit is looked up again by serial ID so the icon gets the unit data as it
			// stands after the request.
			UnitContainer BUnit = PlayerData.Instance.GetUserUnitManager().FindUnitBySerialID( BUnitID );
			// 素材ユニットの計算は終わっている前提なので、ソートなしで問題ない
			MixUnit.Data = BUnit;

			// Walks QuestType by integer index, so this expects the enum's values to run from zero
			// without gaps; tutorial platoons are skipped.
			int ps_len = System.Enum.GetNames(typeof(QuestType)).Length;
			for(int ps_index = 0; ps_index < ps_len; ps_index++)
			{
				QuestType elem_ps = (QuestType)ps_index;
				if(elem_ps == QuestType.Tutorial) continue;

				UnitPlatoon up = PlayerData.Instance.GetUserUnitManager().GetPlatoon(elem_ps);
				if(up != null)
				{
					UnitContainer[] sbuc = up.SummonBeastUnitContainerArray;
					for(int suc_index = 0; suc_index < sbuc.Length; suc_index++)
					{
						// Only slots whose serial ID matches the base unit are replaced; the
						// others keep their containers.
						if(BUnitID != sbuc[suc_index].SerialID) continue;

						// パラメータが変わったので新しいものにセットする
						sbuc[suc_index] = BUnit;
					}

					// The array is written back to the platoon even when no slot matched.
					up.SetSummonBeasts(sbuc, false);
				}
			}

			// 演出ダイアログ表示
			UnitMixEffectDialog.ShowDialog(
				this.transform.parent,
				MixResultCallback,
				BUnit,
				args.type );
		};

		// 通信成功時の処理
		ApiConnection.OnCompleteDelegate OnCompleteDelegate = ( ResponseRoot.Result result ) =>
		{
			// HideCallback is handed to Hide, so the platoon refresh and effect dialog run from
			// the hide rather than directly here.
			Hide( HideCallback );

		};

		// 通信に失敗した時の処理
		ApiConnection.OnErrorDelegate OnErrorDelegate = () =>
		{
			Hide( null );
		};

		// MixUnit is set before the request so the hide callback can fill in its Data and
		// MixResultCallback can return it.
		MixUnit = args.baseUnit;

		// サーバーにレベルアップ要求を送信
		UnitIconData BUnitIcon = MixUnit;
		List<UnitIconData> MUnitList = args.selectUnitList;

		ulong BaseSerialID = BUnitIcon.Data.SerialID;
		ulong[] MaterialSerialIDList = new ulong[ MUnitList.Count ];
		for ( int i = 0; i < MaterialSerialIDList.Length; i++ ) {
			MaterialSerialIDList[ i ] = MUnitList[ i ].Data.SerialID;
		}

		switch ( args.type ) {
		case MixType.LevelUp:
			ApiConnector.GetInstance().AddConnection( new SummonLevelUpConnection( transform, OnCompleteDelegate, OnErrorDelegate, BaseSerialID, MaterialSerialIDList ) );
			break;
		case MixType.Evolution:
			// Evolution and arousal take a single material, the first selected one.
			ApiConnector.GetInstance().AddConnection( new SummonRankUpConnection( transform, OnCompleteDelegate, BaseSerialID, MaterialSerialIDList[ 0 ] ) );
			break;
		case MixType.Arousal:
			ApiConnector.GetInstance().AddConnection( new SummonLimitbreakConnection( transform, OnCompleteDelegate, BaseSerialID, MaterialSerialIDList[ 0 ] ) );
			break;
		}

	}

	/**
	 * キャンセルボタン
	 */	 
	public void OnClickCancel()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		Hide( null );
	}

	private void MixResultCallback( object result )
    {
		// Returns the base icon, whose Data was replaced with the refreshed unit in the hide
		// callback.
		if( args.callback != null )
			args.callback( MixUnit );
	}

	//*********
	//ダイヤログ関数
	//*********
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, Args args)
	{
		// If the prefab dialog is not created, Initialize is not called and args stays unset.
		LevelUpCheckDialog dialog = ShowDialog<LevelUpCheckDialog>("Prefabs/UI/LevelUpCheckDialog", _parent, _onHide, DialogAnimeType.None);
		if(null == dialog)
			return;

		dialog.Initialize(args);

	}

	public class Args
    {
		public UnitIconData baseUnit;
		public List<UnitIconData> selectUnitList;
		public int nextLevel;
		public int cost;
		public MixType type;

		public MixCallback callback;

	}

	public delegate void MixCallback( UnitIconData Data );

}

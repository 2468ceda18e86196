/*
 * Hub for unit management. Its buttons open the level-up, evolution and limit-break fusion dialogs
 * and the unit and summon lists as children of this dialog. Before base.Start runs, UnLockCheck
 * shows a lock overlay with an explanation for each fusion mode whose unlock value is 0.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ユニットの融合ダイアログ
/// </summary>
public class UnitTopDialog : DialogBase
{

	[SerializeField] GameObject LevelupLock;
	[SerializeField] GameObject RankupLock;
	[SerializeField] GameObject ArousalLock;

	/// <summary>
	/// 唯一実在するインスタンスを返します
	/// </summary>
	public static UnitTopDialog GetInstance() 
	{
		return DialogBase.GetInstance<UnitTopDialog>();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		UnLockCheck();
		
		base.Start();
	}
	
	protected override void Update()
	{
		base.Update();
	}
	
	/// <summary> レベルアップボタンのイベント </summary>
	public void OnLevelupClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
		LevelUpMixDialog.ShowDialog(gameObject.transform, LevelUpMixDialogCallback);
	}
	
	private void LevelUpMixDialogCallback(object result)
	{
		
	}
	
	public void OnRankupClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
		EvolutionMixDialog.ShowDialog(gameObject.transform, EvolutionMixDialogCallback);
	}
	
	private void EvolutionMixDialogCallback(object result)
	{
		
	}
	
	public void OnArousalClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
		ArousalMixDialog.ShowDialog(gameObject.transform, ArousalMixDialogCallback);
	}
	
	private void ArousalMixDialogCallback(object result)
	{
		
	}
	
	//-------------------------------------------------------
	// ユニットリストを表示する
	//-------------------------------------------------------
	public void OnUnitListClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
		// Both list dialogs open without a hide callback.
		UnitListDialog.ShowDialog(transform, null);
	}
	
	//-------------------------------------------------------
	// 召喚獣リストを表示
	//-------------------------------------------------------
	public void OnSummonListClick()
	{
		AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
		SummonListDialog.ShowDialog(transform, null);
	}
	
	// 閉じるボタンのイベント
	public void OnHideClick()
	{
		ButtonEnabled(false);
		Hide();
	}
	
	private void UnLockCheck()
	{
		// Each flag is checked separately. A value of 0 activates that mode's overlay and sets the
		// text of its child named Text; any other value leaves the overlay as the prefab set it.
		api_json.unlock_data unlock = PlayerData.Instance.GetPlayer().GetUnlockData();
		
		if(unlock.levelupfusion == 0)
		{
			//レベルアップ
			LevelupLock.SetActive(true);
			LevelupLock.transform.Find("Text").GetComponent<Text>().text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_LEVELUPFUSIONLIMIT");
		}
		if(unlock.rankupfusion == 0)
		{
			//進化
			RankupLock.SetActive(true);
			RankupLock.transform.Find("Text").GetComponent<Text>().text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_EVOLVEFUSIONLIMIT");
		}
		if(unlock.limitbreak == 0)
		{
			//限界突破
			ArousalLock.SetActive(true);
			ArousalLock.transform.Find("Text").GetComponent<Text>().text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_LIMITBREAKLIMIT");
		}
	}
	
	/// <summary>
	/// Opens with the scaling animation; the created instance is not used further.
	/// </summary>
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
		// ダイアログ表示
		ShowDialog<UnitTopDialog>("Prefabs/UI/UnitTopDialog", _parent, _onHide, DialogAnimeType.Scaling );
	}
}

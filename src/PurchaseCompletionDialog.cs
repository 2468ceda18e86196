/*
 * Shows a purchase-completion dialog from its prefab; the back button plays the button sound and
 * hides it.
 */
using UnityEngine;

public class PurchaseCompletionDialog : DialogBase {

	/**
	 * 戻るボタン
	 */	 
	public void OnClickBack()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		Hide( null );
	}

	//*********
	//ダイヤログ関数
	//*********
	public static void ShowDialog( Transform _parent, OnDialogHide _onHide )
	{
		PurchaseCompletionDialog dialog = ShowDialog<PurchaseCompletionDialog>("Prefabs/UI/PurchaseCompletionDialog", _parent, _onHide, DialogAnimeType.None);
		if(null == dialog)
			return;
	}




}

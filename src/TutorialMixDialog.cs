/*
 * Shows a one-page tutorial image for a summon fusion mode and, when it is first dismissed,
 * records that the tutorial has been seen. Initialize picks the sprite from the flag key and
 * remembers the flag's value at open time. OnClickBack uses that value to decide whether to update
 * the server before hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using NetworkHelper;

public class TutorialMixDialog : DialogBase
{

	[SerializeField] private Sprite[] images;
	[SerializeField] private Image image;

	private TutorialFlagKey tutorialFlag;
	private TutorialFlagValue tutorialFlagValue;

	private void Initialize(TutorialFlagKey key)
	{
		tutorialFlag = key;
		tutorialFlagValue = (TutorialFlagValue)PlayerData.Instance.GetTutorialFlag(tutorialFlag);

		switch(tutorialFlag)
		{
		case TutorialFlagKey.SummonLevelUp:
			// images needs at least three sprites, in level-up, rank-up and limit-break order; any
			// other key keeps the prefab's sprite.
			image.sprite = images[0];
			break;
		case TutorialFlagKey.SummonRankUp:
			image.sprite = images[1];
			break;
		case TutorialFlagKey.SummonLimitBreak:
			image.sprite = images[2];
			break;
		}
	}
	
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, TutorialFlagKey key)
	{
		// ダイアログ表示
		TutorialMixDialog result = ShowDialog<TutorialMixDialog>("Prefabs/UI/TutorialMixDialog", _parent, _onHide, DialogAnimeType.Scaling );
		if( null != result )
		{
			result.Initialize(key);
		}
	}
	
	public void OnClickBack()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null );
		ButtonEnabled(false);	// ボタン無効
		
		if(tutorialFlagValue == TutorialFlagValue.OFF)
		{
			// Sets the flag locally, then sends all player flags. The dialog hides only when the
			// request completes or fails, so both callbacks call Hide.
			PlayerData.Instance.SetTutorialFlag(tutorialFlag, TutorialFlagValue.ON);
			
			Dictionary<string,object> flags = PlayerData.Instance.GetFlags();
			ApiConnector.Instance.AddConnection( new NetworkHelper.TutorialConnection( transform, 
			                                                                          OnComplete, 
			                                                                          OnError,
			                                                                          0, 
			                                                                          flags 
			                                                                          ) );
		}
		else
		{
			Hide();
		}
	}
	
	public void OnComplete( NetworkHelper.ResponseRoot.Result result )
	{
		Hide();
	}
	
	public void OnError()
	{
		Hide();
	}
	
}

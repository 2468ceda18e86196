/*
 * Lets the player choose which owned summons go into the platoon for the selected quest type.
 * Start copies the stored platoon, fills the platoon view from that copy and the horizontal
 * owned-summon list from the user's summon list, and marks owned icons already in the copy as
 * selected. Clicks on either list change only the copy's BattleUnitContainerArray and the icons'
 * IsSelect flags. OnCompletionClick writes the copy back into the stored platoon and saves, while
 * OnHideClick drops it. During a tutorial the owned list is reordered so the summon with the
 * highest SerialID sits at a fixed slot, which is then highlighted.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;
using NetworkHelper;

// -------------------------------
// 召喚獣編成ダイアログ
// -------------------------------
public class SummonSettingDialog : DialogBase
{
	//--------------------------------------------------
	// 入力用フィールド
	//--------------------------------------------------
	
	private int m_PlatoonSummonLength;
	[SerializeField] private UnitPlatoonView m_PlatoonListView;		// 召喚獣の編成リスト
	[SerializeField] private UnitListView m_SubListView;				// 召喚獣の所持リスト
	
	/// <summary>
	/// Icon data for each entry of m_SubSummon at the same index; OnClickIconInPlatoon depends on
	/// this alignment to deselect the right icon.
	/// </summary>
	private List<UnitIconData> m_SubIconData = null;
	/// <summary>
	/// Working copy of the quest's platoon; every edit made in this dialog goes here until
	/// OnCompletionClick commits it.
	/// </summary>
	UnitPlatoon m_CurrentPlatoon;
	UnitContainer[] m_SubSummon;
	
	QuestType m_CurrentQuestType;

	/// <summary>
	/// 唯一実在するインスタンスを返します
	/// </summary>
	public static SummonSettingDialog GetInstance() 
	{
		return DialogBase.GetInstance<SummonSettingDialog>();
	}
	
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Start()
	{
		base.Start();

		m_CurrentQuestType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();
		// Duplicate gives a separate platoon, so cancelling leaves the stored one as it was.
		m_CurrentPlatoon = PlayerData.Instance.GetUserUnitManager().GetPlatoon(m_CurrentQuestType).Duplicate(true);
		m_PlatoonListView.Initialize(
			m_CurrentPlatoon, 
			OnClickIconInPlatoon, 
			OnLongSelectUnitIcon
			);

		m_SubSummon = PlayerData.Instance.GetUserUnitManager().GetSummonList().ToArray();

		ListViewSystem.GridLayout layout = new ListViewSystem.GridLayout(
			8, 1,
			115.0f,
			ListViewSystem.Anchor.MiddleLeft
			);

		m_SubIconData = new List<UnitIconData>();

		//----------------
		// チュートリアル
		//----------------
		
		int guideTargetIndex = -1;

		if(null != SingletonMonoBehaviour<TutorialManager>.Instance)
		{
			if(SingletonMonoBehaviour<TutorialManager>.Instance.IsPlayTutorial)
			{
				// 獲得した召喚獣のシリアルIDでソートする
				Array.Sort(m_SubSummon, (a, b) =>  (int)(a.SerialID - b.SerialID));

				// 何体目に表示するか
				int viewIndex = 2;
				int length = m_SubSummon.Length;
				int min = Mathf.Min(length, viewIndex);
				List<UnitContainer> newSubSummon = new List<UnitContainer>(length);

				// After the SerialID sort, the last entry is moved to index viewIndex and the rest
				// shift right. With five summons [a,b,c,d,e] the result is [a,b,e,c,d] and
				// guideTargetIndex is 2. With one or two summons the order is kept and the guide
				// points at the last index, e.g. 1 for two summons. With none, an error is logged
				// and guideTargetIndex stays -1.
				if(length == 0)
				{
					Debug.LogError("一体も召喚獣がいないのはおかしい");
				}
				else if(viewIndex+1 > length)
				{
					for(int i = 0; i < length; i++)
					{
						newSubSummon.Add(m_SubSummon[i] );
					}

					m_SubSummon = newSubSummon.ToArray();
					guideTargetIndex = length - 1;
				}
				else
				{					
					for(int i = 0; i < viewIndex; i++)
					{
						newSubSummon.Add(m_SubSummon[i]);
					}
					
					newSubSummon.Add(m_SubSummon[length-1]);
					
					for(int i = viewIndex; i < length-1; i++)
					{
						newSubSummon.Add(m_SubSummon[i]);
					}
					
					m_SubSummon = newSubSummon.ToArray();
					guideTargetIndex = viewIndex;
				}

				m_SubListView.Initialize(
					m_SubSummon,
					layout, 
					new UnitListView.ClickableEvent(OnClickIconInSub), 
					new UnitListView.LongPressableEvent(OnLongSelectUnitIcon),
					ListViewSystem.ScrollType.Horizontal,
					null
					);
			}
			else
			{
				m_SubListView.Initialize(
					m_SubSummon,
					layout, 
					new UnitListView.ClickableEvent(OnClickIconInSub), 
					new UnitListView.LongPressableEvent(OnLongSelectUnitIcon),
					ListViewSystem.ScrollType.Horizontal
					);
			}
		}
		else
		{
			m_SubListView.Initialize(
				m_SubSummon,
				layout, 
				new UnitListView.ClickableEvent(OnClickIconInSub), 
				new UnitListView.LongPressableEvent(OnLongSelectUnitIcon),
				ListViewSystem.ScrollType.Horizontal
				);
		}

		if(m_SubSummon.Length == 0)
		{
			// もし要素がなかったらなにもしない
			return;
		}

		// ユーザーユニットとして存在している場合は選択状態にする
		for(int i = 0; i < m_SubSummon.Length; i++)
		{
			// Icons are looked up in m_SubSummon order and start selected when the copied platoon
			// already holds that summon.
			m_SubIconData.Add(m_SubListView.Find(m_SubSummon[i]));
			if(m_CurrentPlatoon.ContainsSummon(m_SubSummon[i])){m_SubIconData[i].IsSelect = true;}
		}

		// ガイド対象がある場合はハイライトする
		if(0 <= guideTargetIndex)
		{
			StartCoroutine(ShowHighlight(guideTargetIndex));
		}
	}

	//------------------
	// チュートリアル
	//------------------
	
	private void TutorialLastGetUnitClick()
	{
		// Moves the tutorial highlight to the Completion button after the guided icon is clicked;
		// outside a tutorial it does nothing.
		if(null != SingletonMonoBehaviour<TutorialManager>.Instance)
		{
			if(SingletonMonoBehaviour<TutorialManager>.Instance.IsPlayTutorial)
			{
				Highlight("offset/Bottom/Completion", 
				          "offset/Highlight_Bottom");
			}
		}
	}

	/// <summary>
	/// Tutorial guide: logs and stops if the list has too few items for the index. Otherwise it
	/// sets the BlackScreen alpha to 0 and highlights the icon at guideTargetIndex. It also hooks
	/// that icon's button so a click moves the highlight to the Completion button. It then waits
	/// frame by frame until m_Offset's x scale reaches 0.99 and restores the original BlackScreen
	/// color.
	/// </summary>
	private IEnumerator ShowHighlight(int guideTargetIndex)
	{
		if(m_SubListView.ItemList.Count <= guideTargetIndex)
		{
			Debug.LogError("ユニットアイコン数が足りない！" + m_SubListView.ItemList.Count + " < guideTargetIndex:" + guideTargetIndex);
			yield break;
		}

		Color defaultColor = BlackScreen.color;
		BlackScreen.color = new Color(defaultColor.r, 
		                              defaultColor.g,
		                              defaultColor.b,
		                              0);

		var lastGetUnitTransform = m_SubListView.ItemList[guideTargetIndex].transform.FindChild("LevelUpMixIcon");

		Button lastGetUnitButton = lastGetUnitTransform.FindChild("Button").GetComponent<Button>();

		lastGetUnitButton.onClick.AddListener(TutorialLastGetUnitClick);										 
		
		Highlight(lastGetUnitTransform,
		          transform.FindChild("offset/Highlight_Center"));
		
		while(0.99 > m_Offset.transform.localScale.x)
		{
			yield return null;
		}
		
		BlackScreen.color = defaultColor;
	}

	/// <summary>
	/// 編成リストのアイコンがクリックされた
	/// </summary>
	void OnClickIconInPlatoon(UnitIconData data)
	{
		// Empty platoon slots pass null Data and are ignored. Otherwise the slot holding the same
		// SerialID is set to null without compacting the array, and the matching owned icon is
		// deselected.
		if(data.Data == null){ return; }

		// 編成表から検索したユニットをリリース
		for(int i = 0; i < m_CurrentPlatoon.BattleUnitContainerArray.Length; i++)
		{
			if(m_CurrentPlatoon.BattleUnitContainerArray[i] == null){ continue; }
			if(m_CurrentPlatoon.BattleUnitContainerArray[i].SerialID == data.Data.SerialID)
			{
				AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
				m_CurrentPlatoon.BattleUnitContainerArray[i] = null;
				break;
			}
		}

		// 順番に調べる
		for(int i = 0; i < m_SubSummon.Length; i++)
		{
			if(m_SubSummon[i] == null){ continue; }

			// シリアルで判定する
			if(m_SubSummon[i].SerialID == data.Data.SerialID)
			{
				m_SubIconData[i].IsSelect = false;
				break;
			}
		}
	}

	/// <summary>
	/// アイコンリストのアイコンがクリックされた
	/// </summary>
	void OnClickIconInSub(UnitIconData data)
	{
		
		// 編成されているか確認
		UnitContainer[] container = m_CurrentPlatoon.BattleUnitContainerArray;
		// Toggles the clicked summon. If a slot holds its SerialID, that slot is emptied and the
		// icon deselected. If a slot holds another unit with the same ID, a duplicate warning is
		// shown and nothing changes. Both checks run slot by slot, so the first matching slot
		// decides.
		for(int i = 0; i < container.Length; i++)
		{
			if(container[i] == null){ continue; }
			
			// シリアルで調べる
			if(container[i].SerialID == data.Data.SerialID)
			{
				// 編成状態を解除
				AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
				container[i] = null;
				data.IsSelect = false;
				return;
			}

			if(container[i].ID == data.Data.ID)
			{
				AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
				
				WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), 
				                                                 string.Empty,
				                                                 PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_UNITOVERLAP"), 
				                                                 false );
				WarningDialog.ShowDialog( transform, null, args );
				return;
			}
		}

		// 編成されていない場合は空きスロットに登録する
		for(int i = 0; i < container.Length; i++)
		{
			// 未編成の場合
			if(container[i] == null)
			{
				// 最初に見つかった未編成のスロットに装填
				AudioPlayer.PlaySe2D( "SFX_button_push", "Se2D", null );
				// Otherwise the summon fills the first empty slot; if every slot is taken, nothing
				// happens and no sound plays.
				UnitIconData select = data;
				select.IsSelect = true;
				container[i] = select.Data;
				break;
			}		
		}
	}
	
	/// <summary>
	/// アイコンがロングクリックされた
	/// </summary>
	/// <param name="icon">Icon.</param>
	void OnLongSelectUnitIcon(UnitIconData icon)
	{
		SummonDetailsDialog.ShowDialog(transform, null, icon);
	}

	protected override void Update()
	{
		base.Update();
	}

	//------------------
	// ボタン
	//------------------

	// 決定
	public void OnCompletionClick()
	{
		// Copies the working platoon into the stored one for the current quest type and saves the
		// unit manager. Buttons are disabled before the dialog hides.
		UserUnitManager manager = PlayerData.Instance.GetUserUnitManager();
		UnitPlatoon basePlatoon = manager.GetPlatoon(m_CurrentQuestType);
		
		Debug.Log("OnCompletionClick!!");
		ButtonEnabled(false);
		// 編成情報を保存して適応させる
		basePlatoon.SetPlatoon(m_CurrentPlatoon, true);
		
		// 編成情報の保存
		UserUnitManager.Save(manager);
		
		Hide();
	}
	
	// キャンセル
	public void OnHideClick()
	{
		// Leaves the stored platoon untouched, discarding every edit made to the copy.
		ButtonEnabled(false);
		Hide();
	}

	/// <summary>
	/// Opens the prefab with the scaling animation and stores _length on the new instance in
	/// m_PlatoonSummonLength.
	/// </summary>
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, int _length)
	{
		// ダイアログ表示
		SummonSettingDialog result = ShowDialog<SummonSettingDialog>("Prefabs/UI/SummonSettingDialog", _parent, _onHide, DialogAnimeType.Scaling );
		if( null == result )
		{
			return;
		}
		
		result.m_PlatoonSummonLength = _length;
	}
}

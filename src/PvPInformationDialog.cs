/*
 * Opens a dialog listing each PvP league's name and reward set, from the highest league ID down.
 * Start builds a two-column string table from the master records and hands it to the reward list
 * manager before that manager builds its buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class PvPInformationDialog : DialogBase {

    [SerializeField]
    PvPRewardListManager m_rewardListManager;

    protected override void Start()
    {
        base.Start();

        TextInit();

    }

    private void TextInit()
    {
        // A copy in descending id order; the master list stays in id order, which the stage
        // lookups by league id rely on.
        List<MasterPvpRecord> list = new List<MasterPvpRecord>(PlayerData.Instance.GetMasterDataManager().GetMasterPvpMasterTable().list);
        list.Sort((a, b) => b.pvp_master_id - a.pvp_master_id);
        // Column 0 holds the league's display name and column 1 holds its itemset string, with
        // rows in descending ID order.
        string[,] list2 = new string[list.Count, 2];

        for (int i = 0; i < list.Count; i++)
        {
            list2[i, 0] = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(list[i].text_id);
            list2[i, 1] = list[i].itemset;

        }
        m_rewardListManager.RewardList = list2;
        // The table has to be assigned before this call, which builds the list from it.
        m_rewardListManager.SelectStageButtonInit();
    }

	public void OnHideClick()
	{
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);
        Hide();
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
	{
        var _dialog = ShowDialog<PvPInformationDialog>("Prefabs/UI/PvPInformationDialog", _parent, _onHide);
		if(null == _dialog) return;

    }
}

/*
 * Shows the defense reward table for the current game week. Start runs TextInit, which takes that
 * week's reward records from master data and sorts them by score. It then hands a score and
 * defense-point grid to the reward list manager and tells it to build its buttons.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using NetworkHelper;

using System.Xml.Serialization;


public class DefensiveInformationDialog : DialogBase
{
    #region Variables

    [SerializeField]
    private DefenseRewardListManager m_rewardListManager;

    #endregion

    #region MonoBehaviour Functions 
    protected override void Start()
    {
        base.Start();

        Player player = PlayerData.Instance.GetPlayer();
        TextInit();
    }


    #endregion

    private void TextInit()
    {
        MasterDefensiveBattleRewardTable table = PlayerData.Instance.GetMasterDataManager().GetMasterDefensiveBattleRewardTable();
        List<MasterDefensiveBattleRewardRecord> dbRecordList = table.FindAllbyWeekday(TimeKeeper.GetInstance().GetGameWeek());
        // Sorts by score in ascending order, so scores 300, 100 and 200 become 100, 200 and 300.
        dbRecordList.Sort((MasterDefensiveBattleRewardRecord a, MasterDefensiveBattleRewardRecord b) =>
        {
            return (a.score - b.score);
        });
        // There is one row per record. Column 0 holds the score and column 1 the defense points,
        // both as strings.
        string[,] pointList = new string[dbRecordList.Count, 2];
        for (int i = 0; i < dbRecordList.Count; i++)
        {
            pointList[i, 0] = dbRecordList[i].score.ToString();
            pointList[i, 1] = dbRecordList[i].defense_point.ToString();
        }
        // m_rewardListManager must be assigned in the inspector, because it is used without a null
        // check during Start.
        m_rewardListManager.ScorePointList = pointList;
        m_rewardListManager.SelectStageButtonInit();


    }



	/// <summary>
	/// ダイアログを閉じます。
	/// </summary>
	public void OnHideClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", AudioPlayer.AudioBusType.Se2D);
		this.Hide(null);
	}





    public static void ShowDialog(
        Transform _parent,
        DialogBase.OnDialogHide _onHide)
    {
        DefensiveInformationDialog dialog = DialogBase.ShowDialog<DefensiveInformationDialog>(
                    "Prefabs/UI/DefenseInformationDialog" ,
                    _parent , _onHide );
    }
}

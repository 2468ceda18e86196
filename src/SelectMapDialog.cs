/*
 * Lists the maps for the selected quest type and hands their display names to the map button
 * manager. Awake builds the name list first and then passes it on, so the buttons are set up
 * before Start runs. OnHideClick closes this dialog along with any open stage list and brings back
 * the quest top buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SelectMapDialog : DialogBase
{
    [SerializeField]
    private MapSelectButtonManager m_MapSelectButtonManager;
    [SerializeField]
    private Text m_MapTitleText;

    /// <summary>
    /// Display names in which entry 0 is a placeholder and table record i sits at index i+1.
    /// </summary>
    private List<string> MAP_NAME = new List<string>();

    public static SelectMapDialog GetInstance()
    {
        return DialogBase.GetInstance<SelectMapDialog>();
    }

    protected override void Awake()
    {
        base.Awake();
        TextInit();
        StageSelectButtonInit();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    private void TextInit()
    {
        MasterDataManager MasterData = PlayerData.Instance.GetMasterDataManager();

        MasterTextTable MasterText = MasterData.GetMasterTextTable();
        MAP_NAME = new List<string>();

        // Only normal and advent quests fill the list. For any other type the title text is left
        // unchanged and the list stays empty.
        switch(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType())
        {
            case QuestType.NormalQuest:
                m_MapTitleText.text = MasterText.GetText("BUTTON_QUEST");
                List<MasterQuestMapRecord> queststagelist = MasterData.GetMasterQuestMapTable().list;
                // The empty placeholder at index 0 shifts every map name up by one.
                MAP_NAME.Add( string.Empty );
                for (int i = 0; i < queststagelist.Count;i++ )
                {
                    MAP_NAME.Add(MasterText.GetText(queststagelist[i].text_id));
                }
                break;
            case QuestType.Advent:
                m_MapTitleText.text = MasterText.GetText("BUTTON_EVENTDUNGEON");
                MasterAdventTable advent = MasterData.GetMasterAdventTable();
                // Fixed literal placeholder at index 0, the advent counterpart of the empty entry
                // above.
                MAP_NAME.Add("降臨クエスト００");
                foreach (var adventMap in advent.list)
                {
                    MAP_NAME.Add(MasterText.GetText(adventMap.text_id));
                }
                break;
        }
    }

    private void StageSelectButtonInit()
    {

        // When arriving through a transition, the inherited m_ShowSeName is cleared before the
        // buttons are set up.
        if(QuestTopDialog.transitionType != TransitionType.None)
        {
            m_ShowSeName = string.Empty;
        }

        // Copies the list built by TextInit, so TextInit must run first.
        m_MapSelectButtonManager.provisionalMapNameList = MAP_NAME.ToArray();
        m_MapSelectButtonManager.SelectMapButtonInit();
    }

    public void OnHideClick()
    {
        ButtonEnabled(false);
        Hide();
        // A stage list that is still open is closed as well.
        if (null != StageListDialog.GetInstance())
        {
            StageListDialog.GetInstance().OnHideClick();
        }
        DialogBase.GetInstance<QuestTopDialog>().ButtonScaleIn();
    }

    public static void ShowDialog(Transform _parent, OnDialogHide _onHide)
    {
        SelectMapDialog dialog = DialogBase.ShowDialog<SelectMapDialog>("Prefabs/UI/NormalQuestDialog", _parent, _onHide, DialogAnimeType.Scaling);
        if (null == dialog)
        {
            return;
        }
    }
}

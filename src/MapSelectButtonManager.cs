/*
 * Builds a vertical column of map-select buttons for the selected quest type and slides the chosen
 * one sideways. SelectMapButtonInit first calls GetMapNum, which turns the player's stage id
 * arrays into a filtered, deduplicated and sorted list of map ids. It then creates one button per
 * entry, names each with the prefix plus its map id, and sizes the scroll area to the count. Three
 * arrays stay index-aligned: m_showSelectIDList, m_MapSelectBtnObjList and m_MoveStateList. A
 * click marks the clicked button to slide left, sends any selected button back, and opens or
 * refreshes the stage list dialog. Update drives the slide every frame and, for Advent quests,
 * refreshes each button's remaining-time text.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.UI;

internal class MapSelectButtonManager : MonoBehaviour
{
    /// <summary>
    /// Resources path loaded through ResourceLoader.Load once for every button created.
    /// </summary>
    [SerializeField]
    private string m_StageSelectButtonPrefabPath = "Prefabs/UI/SelectStageButton";

    /// <summary>
    /// Each button's name is this prefix plus its map id. The id is read back by removing this text
    /// with Regex.Replace, so the prefix acts as a regex pattern and must leave only digits behind.
    /// </summary>
    [SerializeField]
    private string m_StageSelectButtonName = "Map_";

    /// <summary>
    /// Anchored y of the top button; each earlier list entry sits one BUTTON_INTERVAL_Y lower.
    /// </summary>
    private const float BUTTON_MAX_Y = -43.0f;
    private const float BUTTON_INTERVAL_Y = 94.0f;

    /// <summary>
    /// Width given to both the ScrollRect and the button parent.
    /// </summary>
    private const float SCROLL_RANGE_WIDTH = 430.0f;
    private const float SCROLL_RANGE_HEIGHT = 94.0f;

    /// <summary>
    /// At this many buttons or fewer, scrolling is switched off.
    /// </summary>
    private const int SCROLL_BUTTON_NUM = 5;

    /// <summary>
    /// Distance a selected button slides left: its x goes from 0 to -50 and back.
    /// </summary>
    private const float MOVE_RANGE_HORIZONTAL = 50.0f;

    /// <summary>
    /// Null until SelectMapButtonInit runs; MoveButton and UpdateTimeSpanText return early while it
    /// is null.
    /// </summary>
    private GameObject[] m_MapSelectBtnObjList;
    /// <summary>
    /// Slide cycle per button: None rests at x 0, Move slides left, Select rests at -50, Back
    /// slides right to 0.
    /// </summary>
    private enum MoveState
    {
        None,
        Move,
        Select,
        Back,
    }
    private MoveState[] m_MoveStateList;

    private RectTransform m_ButtonParentTransform;

    public SceneBase scene;
    /// <summary>
    /// Display names indexed by map id (select_id), not by button position.
    /// </summary>
    public string[] provisionalMapNameList;

    public Transform m_DialogParentTransform;

    /// <summary>
    /// One entry per button: the map id and which badge the button shows.
    /// </summary>
    public class ShowSelectData
    {
        public int select_id;
        public showSelectType show_type;
        public ShowSelectData()
        {
            select_id = 0;
            show_type = showSelectType.NoActive;
        }
        public ShowSelectData(int id, showSelectType type)
        {
            select_id = id;
            show_type = type;
        }
        public ShowSelectData(ShowSelectData data)
        {
            select_id = data.select_id;
            show_type = data.show_type;
        }
    }
    /// <summary>
    /// Rebuilt by GetMapNum on every SelectMapButtonInit; its order is the button order.
    /// </summary>
    private List<ShowSelectData> m_showSelectIDList = new List<ShowSelectData>();

    /// <summary>
    /// Next leaves the prefab's images as they are, Cleared shows the clear image and hides the new
    /// one, and None hides both. NoActive is only set by the parameterless constructor.
    /// </summary>
    public enum showSelectType
    {
        NoActive,
        None,
        Next,
        Cleared
    }

    public ScrollRect m_ScrollRect;

    private void Awake()
    {
    }

    void Start()
    {
    }

    /// <summary>
    /// The countdown text is refreshed only while Advent is the selected quest type.
    /// </summary>
    private void Update()
    {
        MoveButton();

        if (PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType() == QuestType.Advent)
        {
            UpdateTimeSpanText();
        }
    }

    /// <summary>
    /// Linear search by map id, so the first entry added for an id is the one kept.
    /// </summary>
    private bool IsContainShowSelectData(int id)
    {
        foreach (var dat in m_showSelectIDList)
        {
            if (dat.select_id == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// For normal quests the map id is the record's map_type; for Advent it is advent_id. The
    /// method returns 0 when the record is missing or the quest type is neither, and GetMapNum
    /// skips 0.
    /// </summary>
    private int GetSelectIDByStageID(int id)
    {
        BattleStageInfoManager b_Stage = SingletonMonoBehaviour<BattleStageInfoManager>.Instance;
        switch (PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType())
        {
            case QuestType.NormalQuest:
                MasterQuestStageRecord normalMasterQuestStageRecord = b_Stage.GetNormalMasterQuestStageRecord(id);
                if (normalMasterQuestStageRecord != null)
                {
                    return normalMasterQuestStageRecord.map_type;
                }
                break;
            case QuestType.Advent:
                MasterAdventStageRecord masterAdventStageRecord = b_Stage.GetMasterAdventStageRecord(id);
                if (masterAdventStageRecord != null)
                {
                    return masterAdventStageRecord.advent_id;
                }
                break;
        }
        return 0;
    }

    /// <summary>
    /// Stage ids from arrays s and n become Next entries, and ids from c become Cleared, in that
    /// order. Duplicates are dropped on first sight, so a map id found in s or n stays Next even if
    /// it also appears in c. Returns the count after sorting and filtering.
    /// </summary>
    private int GetMapNum()
    {
        api_json.stage_info stageInfo = PlayerData.Instance.GetPlayer().GetStageInfoByQuestType(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());
        m_showSelectIDList = new List<ShowSelectData>();
        // While a tutorial runs this becomes 1, and the filters below then pass only map id 1.
        int isPlayTutorial_Stage = 0;
        if (SingletonMonoBehaviour<TutorialManager>.Instance != null)
        {
            if (SingletonMonoBehaviour<TutorialManager>.Instance.IsPlayTutorial) { isPlayTutorial_Stage = 1; }
        }
        if (stageInfo.s != null && (stageInfo.s.Length != 0))
        {
            foreach (var stageId in stageInfo.s)
            {
                int select_id = GetSelectIDByStageID(stageId);
                if (0 < isPlayTutorial_Stage && isPlayTutorial_Stage != select_id) { continue; }
                if (select_id == 0) continue;
                if (!IsContainShowSelectData(select_id)) m_showSelectIDList.Add(new ShowSelectData(select_id, showSelectType.Next));
            }
        }
        if (stageInfo.n != null && (stageInfo.n.Length != 0))
        {
            foreach (var stageId in stageInfo.n)
            {
                int select_id = GetSelectIDByStageID(stageId);
                if (0 < isPlayTutorial_Stage && isPlayTutorial_Stage != select_id) { continue; }
                if (select_id == 0) continue;
                if (!IsContainShowSelectData(select_id)) m_showSelectIDList.Add(new ShowSelectData(select_id, showSelectType.Next));
            }
        }
        if (stageInfo.c != null && (stageInfo.c.Length != 0))
        {
            foreach (var stageId in stageInfo.c)
            {
                int select_id = GetSelectIDByStageID(stageId);
                if (0 < isPlayTutorial_Stage && isPlayTutorial_Stage != select_id) { continue; }
                if (select_id == 0) continue;
                if (!IsContainShowSelectData(select_id)) m_showSelectIDList.Add(new ShowSelectData(select_id, showSelectType.Cleared));
            }
        }

        m_showSelectIDList = SortByQuestType(m_showSelectIDList, PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());
        return m_showSelectIDList.Count;
    }

    /// <summary>
    /// Filters and sorts the given list in place, then returns it. NormalQuest sorts by ascending
    /// id and drops every entry after the first Next: [1 Cleared, 2 Cleared, 3 Next, 4 Next]
    /// becomes [1, 2, 3]. Advent drops events not open now and orders the rest by closing time,
    /// soonest first. Other quest types pass through unchanged.
    /// </summary>
    private List<ShowSelectData> SortByQuestType(List<ShowSelectData> list, QuestType type)
    {
        List<ShowSelectData> RemoveList = new List<ShowSelectData>();
        switch (type)
        {
            case (QuestType.NormalQuest):
                list.Sort((a, b) => a.select_id - b.select_id);

                // Becomes true once the first Next entry has been passed; that entry itself is
                // kept.
                bool removeKey = false;
                foreach (ShowSelectData dat in list)
                {
                    if (removeKey) { RemoveList.Add(dat); }
                    else if (dat != null && dat.show_type == showSelectType.Next) { removeKey = true; }
                }
                // Removal happens after the loop because a List cannot be changed while foreach
                // enumerates it.
                foreach (ShowSelectData rm in RemoveList)
                {
                    list.Remove(rm);
                }

                break;
            case (QuestType.Advent):
                foreach (ShowSelectData dat in list)
                {
                    if (!isAdventOpenNow(dat.select_id))
                    {
                        RemoveList.Add(dat);
                    }
                }

                foreach (ShowSelectData rm in RemoveList)
                {
                    list.Remove(rm);
                }

                list.Sort(SpanSortFunction);
                break;
            default:
                break;
        }
        return list;
    }

    /// <summary>
    /// The same now is subtracted from both close dates, so the result equals comparing the close
    /// dates directly. Both strings are parsed again on every comparison.
    /// </summary>
    private int SpanSortFunction(ShowSelectData a, ShowSelectData b)
    {
        MasterAdventTable masterAdventTable = PlayerData.Instance.GetMasterDataManager().GetMasterAdventTable();
        MasterAdventRecord aR = masterAdventTable.Find(a.select_id);
        MasterAdventRecord bR = masterAdventTable.Find(b.select_id);

        DateTime now = TimeKeeper.GetInstance().GetNow();
        TimeSpan ai = DateTime.Parse(aR.close) - now;
        TimeSpan bi = DateTime.Parse(bR.close) - now;

        return ai.CompareTo(bi);
    }

    /// <summary>
    /// True only when open &lt;= now &lt; close; an id with no master record counts as closed.
    /// </summary>
    private bool isAdventOpenNow(int advent_id)
    {
        MasterAdventTable masterAdventTable = PlayerData.Instance.GetMasterDataManager().GetMasterAdventTable();
        MasterAdventRecord adventRecord = masterAdventTable.Find(advent_id);
        if (adventRecord == null) { return false; }

        DateTime now = TimeKeeper.GetInstance().GetNow();
        if (DateTime.Parse(adventRecord.open).CompareTo(now) <= 0 && DateTime.Parse(adventRecord.close).CompareTo(now) > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Recovers each button's map id from its name and shows the time left until the event closes.
    /// Once the close time has passed, the value is clamped to zero instead of going negative.
    /// </summary>
    private void UpdateTimeSpanText()
    {
        if (m_MapSelectBtnObjList == null) { return; }

        MasterAdventTable masterAdventTable = PlayerData.Instance.GetMasterDataManager().GetMasterAdventTable();

        for (int i = 0; i < m_MapSelectBtnObjList.Length; i++)
        {
            int select_id = int.Parse(Regex.Replace(m_MapSelectBtnObjList[i].name, m_StageSelectButtonName, string.Empty));
            MasterAdventRecord adventRecord = masterAdventTable.Find(select_id);

            TimeSpan timeLeft = DateTime.Parse(adventRecord.close) - TimeKeeper.GetInstance().GetNow();

            if (timeLeft.CompareTo(TimeSpan.Zero) < 0)
            {
                timeLeft = TimeSpan.Zero;
            }

            GameObject obj = m_MapSelectBtnObjList[i].transform.FindChild("Button").gameObject;
            GameObject text = obj.transform.FindChild("TimeLimitText").gameObject;

            text.GetComponent<Text>().text = UIUtility.GetTimeSpanText(timeLeft);
        }
    }

    public void SelectMapButtonInit()
    {
        // Must run first: it rebuilds m_showSelectIDList, which the naming and labels below index
        // by instanceCount.
        int stageButtonNum = GetMapNum();
        m_MapSelectBtnObjList = new GameObject[stageButtonNum];
        m_MoveStateList = new MoveState[stageButtonNum];
        m_ButtonParentTransform = gameObject.GetComponent<RectTransform>();

        for (int instanceCount = 0; instanceCount < stageButtonNum; instanceCount++)
        {
            var go = ResourceLoader.Load(m_StageSelectButtonPrefabPath) as GameObject;
            if (go == null)
            {
                return;
            }

            m_MapSelectBtnObjList[instanceCount] = GameObject.Instantiate(go);
            m_MapSelectBtnObjList[instanceCount].name = m_StageSelectButtonName + m_showSelectIDList[instanceCount].select_id;
            m_MapSelectBtnObjList[instanceCount].transform.SetParent(m_ButtonParentTransform, true);
            // With 3 buttons, index 0 gets y -43 - 94*2 = -231, index 1 gets -137 and index 2 gets
            // -43, so the last list entry sits on top.
            m_MapSelectBtnObjList[instanceCount].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0.0f, BUTTON_MAX_Y - BUTTON_INTERVAL_Y * (m_MapSelectBtnObjList.Length - 1 - instanceCount), 0.0f);
            m_MapSelectBtnObjList[instanceCount].transform.localRotation = Quaternion.identity;
            m_MapSelectBtnObjList[instanceCount].transform.localScale = Vector3.one;
            m_MapSelectBtnObjList[instanceCount].SetActive(true);

            GameObject btnObj = m_MapSelectBtnObjList[instanceCount].transform.FindChild("Button").gameObject;
            if (btnObj == null)
            {
                return;
            }

            // ボタンが押された時のイベントの登録.
            GameObject tObj = m_MapSelectBtnObjList[instanceCount];
            // tObj is a fresh local in each iteration, so each listener holds its own button.
            // Capturing instanceCount would share one variable, which holds the final count by the
            // time a click happens.
            btnObj.GetComponent<Button>().onClick.AddListener(() => { this.OnSelectMapClick(tObj); });

            if (provisionalMapNameList == null)
            {
                return;
            }

            // The label is looked up by map id, so provisionalMapNameList must reach the highest
            // id shown.
            btnObj.transform.FindChild("Text").gameObject.GetComponent<Text>().text = provisionalMapNameList[m_showSelectIDList[instanceCount].select_id];
            if (m_showSelectIDList[instanceCount].show_type == showSelectType.Cleared)
            {
                btnObj.transform.FindChild("NewImage").gameObject.SetActive(false);
                btnObj.transform.FindChild("ClearImage").gameObject.SetActive(true);
            }
            if (m_showSelectIDList[instanceCount].show_type == showSelectType.None)
            {
                btnObj.transform.FindChild("NewImage").gameObject.SetActive(false);
                btnObj.transform.FindChild("ClearImage").gameObject.SetActive(false);
            }

            // Only Advent buttons reveal the countdown text, which Update then fills every frame.
            if (PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType() == QuestType.Advent)
            {
                GameObject text = btnObj.transform.FindChild("TimeLimitText").gameObject;
                if (text == null)
                {
                    return;
                }

                text.SetActive(true);
            }

            // Each button starts at rest.
            m_MoveStateList[instanceCount] = MoveState.None;
        }

        // Anchors the parent at the top centre, so the buttons' negative y values measure down
        // from the top edge.
        m_ButtonParentTransform.anchorMin = new Vector2(0.5f, 1.0f);
        m_ButtonParentTransform.anchorMax = new Vector2(0.5f, 1.0f);

        // スクロール範囲の設定
        RectTransform nextparent = m_ScrollRect.transform as RectTransform;
        nextparent.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, nextparent.sizeDelta.y);

        if (m_MapSelectBtnObjList.Length <= SCROLL_BUTTON_NUM)
        {
            m_ScrollRect.enabled = false;

            m_ButtonParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ButtonParentTransform.sizeDelta.y);
            m_ButtonParentTransform.anchoredPosition3D = Vector3.zero;
        }
        else
        {
            m_ScrollRect.enabled = true;

            // With 8 buttons, the parent grows by 94*8 = 752 in height and is then moved down by
            // half its new height.
            float moveRange = BUTTON_INTERVAL_Y * m_MapSelectBtnObjList.Length;
            m_ButtonParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ButtonParentTransform.sizeDelta.y + moveRange);

            m_ButtonParentTransform.anchoredPosition3D = new Vector3(0.0f, -(m_ButtonParentTransform.sizeDelta.y / 2.0f), 0.0f);
        }

        // 一時変数に値が残っていれば、選択されているステージをを開く
        if (QuestTopDialog.transitionType == QuestTopDialog.TransitionType.CurrentStage || QuestTopDialog.transitionType == QuestTopDialog.TransitionType.NextStage)
        {
            OnSelectQuest();
        }
    }

    /// <summary>
    /// Reopens the map stored in QuestTopDialog.mapID. Buttons with that id start sliding, and the
    /// dialog opens with that map's name.
    /// </summary>
    private void OnSelectQuest()
    {
        for (int obj_i = 0; obj_i < m_showSelectIDList.Count; ++obj_i)
        {
            if (m_showSelectIDList[obj_i].select_id == QuestTopDialog.mapID)
            {
                m_MoveStateList[obj_i] = MoveState.Move;
            }
        }

        StageListDialog.ShowDialog(m_DialogParentTransform, null, provisionalMapNameList[QuestTopDialog.mapID], QuestTopDialog.mapID);
    }

    public void OnSelectMapClick(GameObject _obj)
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);

        // A button named Map_12 gives obj_id 12 with the default prefix.
        int obj_id = int.Parse(Regex.Replace(_obj.name, m_StageSelectButtonName, string.Empty));

        if (obj_id < 0)
        {
            return;
        }
        Debug.Log("map番号" + obj_id + "を設定します");

        // Any button resting in Select slides back, so only the clicked button ends up out.
        for (int i = 0; i < m_MoveStateList.Length; i++)
        {
            if (m_MoveStateList[i] == MoveState.Select)
            {
                m_MoveStateList[i] = MoveState.Back;
            }
        }
        // This list position is shared by all three index-aligned arrays.
        int index = m_showSelectIDList.FindIndex(m => m.select_id == obj_id);
        // Stored statically so OnSelectQuest can reopen the same map on a later init.
        QuestTopDialog.mapID = m_showSelectIDList[index].select_id;

        m_MoveStateList[index] = MoveState.Move;

        // An open dialog is reused by retitling it and calling Init again, instead of opening a
        // second one.
        if (!StageListDialog.GetInstance())
        {
            StageListDialog.ShowDialog(m_DialogParentTransform, null, provisionalMapNameList[obj_id], obj_id);
        }
        else
        {
            StageListDialog.GetInstance().m_MapTitleText.text = provisionalMapNameList[obj_id];
            StageListDialog.GetInstance().m_parentID = m_showSelectIDList[index].select_id;
            StageListDialog.GetInstance().Init();
        }
    }
    
    void PrepareDialogCallback()
    {
    }

    /// <summary>
    /// Each frame moves a sliding button by MOVE_RANGE_HORIZONTAL*10/targetFrameRate. At 60 fps
    /// that is 500/60, about 8.33 units, so a full slide to -50 takes 6 frames, about 0.1 s.
    /// </summary>
    private void MoveButton()
    {
        if (m_MapSelectBtnObjList == null || m_showSelectIDList == null){return;}

        for (int instanceCount = 0; instanceCount < m_MapSelectBtnObjList.Length; instanceCount++)
        {
            Vector3 ps = m_MapSelectBtnObjList[instanceCount].transform.localPosition;
            switch (m_MoveStateList[instanceCount])
            {
                case MoveState.Move:

                    ps.x -= MOVE_RANGE_HORIZONTAL * 10 / Application.targetFrameRate;
                    m_MapSelectBtnObjList[instanceCount].transform.localPosition = ps;

                    // Clamps the overshoot to exactly -50, then rests in Select.
                    if (m_MapSelectBtnObjList[instanceCount].transform.localPosition.x < -MOVE_RANGE_HORIZONTAL)
                    {
                        ps.x = -MOVE_RANGE_HORIZONTAL;
                        m_MapSelectBtnObjList[instanceCount].transform.localPosition = ps;

                        m_MoveStateList[instanceCount] = MoveState.Select;
                    }
                    break;
                case MoveState.Back:

                    ps.x += MOVE_RANGE_HORIZONTAL * 10 / Application.targetFrameRate;
                    m_MapSelectBtnObjList[instanceCount].transform.localPosition = ps;

                    // Clamps the overshoot back to exactly 0, then rests in None.
                    if (m_MapSelectBtnObjList[instanceCount].transform.localPosition.x > 0.0f)
                    {
                        ps.x = 0.0f;
                        m_MapSelectBtnObjList[instanceCount].transform.localPosition = ps;

                        m_MoveStateList[instanceCount] = MoveState.None;
                    }
                    break;
            }
        }
    }
}

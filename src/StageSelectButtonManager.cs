/*
 * Builds the vertical list of stage buttons for the quest type selected in PlayerData, keeping
 * only stages whose group id equals parentID. GetStageNum gathers stage ids from the player's
 * stage info arrays s, n and c and tags each one, and SortByQuestType trims that list.
 * SelectStageButtonInit then instantiates one prefab per entry, stacks the buttons and switches
 * scrolling on or off. A button click, or an automatic jump requested through
 * QuestTopDialog.transitionType, stores the stage id in PlayerData and opens the prepare dialog
 * for the quest type. For defensive battles, Update refreshes each button's countdown every frame.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;

class StageSelectButtonManager : MonoBehaviour
{
	/// <summary>
	/// States returned by GetStageStateByID when a stage number is compared against the s and n
	/// arrays of m_stageInfo.
	/// </summary>
	private enum StageState
	{
		NoPlay,				// 未プレイ
		Next,				// 次のステージ
		NoClear,			// プレイ済み
		Cleared,			// Sランククリア
	}

	private enum showSelectType
	{
		NoActive,	//非表示
		None,	//プレイ済み未クリア
		Next,	//プレイ回数０
		Cleared, //クリア済み
	}

	/// <summary>
	/// One entry per button to create: the stage id, which also becomes the button name suffix, and
	/// the type that decides its NEW and CLEAR marks.
	/// </summary>
	private class ShowSelectData{

		public int select_id;
		public showSelectType show_type;

		public ShowSelectData(){
			this.select_id = 0;
			this.show_type = showSelectType.NoActive;
		}

		public ShowSelectData(int id, showSelectType type){
			this.select_id = id;
			this.show_type = type;
		}

		public ShowSelectData(ShowSelectData data){
			this.select_id = data.select_id;
			this.show_type = data.show_type;
		}
	}

	/// <summary>
	/// Y position of the last button; each earlier button sits one BUTTON_INTERVAL_Y lower.
	/// </summary>
	const float BUTTON_MAX_Y = -43.0f;
	const float BUTTON_INTERVAL_Y = 94.0f;

	const float SCROLL_RANGE_WIDTH = 400.0f;
	const float SCROLL_RANGE_HEIGHT = 94.0f;

	// スクロールすべきボタンの数
	const int SCROLL_BUTTON_NUM = 4;

	/// <summary>
	/// Resources path of the button prefab for quest types other than NormalQuest and Advent; those
	/// two use the Left path below.
	/// </summary>
	[SerializeField]
	string m_StageSelectButtonRightPrefabPath = "Prefabs/UI/SelectStageButton";

	[SerializeField]
	string m_StageSelectButtonLeftPrefabPath = "Prefabs/UI/StageListButton";

	/// <summary>
	/// Prefix of each button's name, followed by the stage id; click handling parses the id back
	/// from it and OnSelectQuest finds buttons by it.
	/// </summary>
	[SerializeField]
	string m_StageSelectButtonName = "Quest_";

	List<GameObject> m_StageSelectBtnObjList = new List<GameObject>();

	RectTransform m_ButtonParentTransform = null;

	/// <summary>
	/// Built by GetStageNum and read by index in SelectStageButtonInit, so entry i pairs with
	/// provisionalStageNameList[i].
	/// </summary>
	private List<ShowSelectData> m_showSelectIDList = new List<ShowSelectData>();

	// 他のコンポーネントから利用する用の表示親オブジェクトトランスフォーム
	public Transform m_DialogParentTransform;

	// スクロール用
	public ScrollRect m_ScrollRect = null;

	bool isAllStageCleared = false;

	/// <summary>
	/// Set when GetStageStateByID reports a stage as Next; while it is true, the first entry of n
	/// is no longer reported as Next.
	/// </summary>
	bool isSetNext = false;

	api_json.stage_info m_stageInfo = null;

	private QuestType m_questType;

	private int m_parentID;

	// Browseからもらう
	public SceneBase scene;

	public string[] provisionalStageNameList;

	/// <summary>
	/// Only stages whose master record group id (map, advent or defensive id) equals this value get
	/// buttons.
	/// </summary>
	public int parentID
	{
		get { return m_parentID; }
		set { m_parentID = value; }
	}

	void Awake()
	{
	}

	private void Start(){
	}

	/// <summary>
	/// Only defensive battle buttons carry a time limit text, so other quest types do nothing per
	/// frame.
	/// </summary>
	void Update()
	{
		QuestType type = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();

		switch(type){
			case QuestType.DefensiveBattle:	// 防衛クエストステージだったら
				UpdateTimeSpanText ();
				break;
		}
	}

	void UpdateTimeSpanText()
	{
		if (m_StageSelectBtnObjList == null)
			return;

		DateTime now = TimeKeeper.GetInstance().GetNow();
		// Subtracting the hour, minute and second fields gives the start of the current day, and
		// adding a day gives the next midnight; at 21:30:00 the remaining span is 2:30:00.
		DateTime timeLimitTime = now - new TimeSpan(now.Hour, now.Minute, now.Second);
		timeLimitTime = timeLimitTime.AddDays(1);

		for (int i = 0; i < m_StageSelectBtnObjList.Count; i++)
		{
			TimeSpan timeSpan = timeLimitTime - TimeKeeper.GetInstance().GetNow();

			// Each button prefab must have a child "Button" with a child "TimeLimitText" that
			// holds a Text.
			GameObject obj = m_StageSelectBtnObjList[i].transform.FindChild( "Button" ).gameObject;

			GameObject timeLimitTextObj = obj.transform.FindChild("TimeLimitText").gameObject;
			timeLimitTextObj.SetActive(true);
			timeLimitTextObj.GetComponent<Text>().text = UIUtility.GetTimeSpanText( timeSpan );
		}
	}

	/// <summary>
	/// Picks the stage treated as next: the first entry of s, else the first of n, else the last of
	/// c, in which case isAllStageCleared is set.
	/// </summary>
	int GetNextStageID()
	{
		int id = 0;

		if (m_stageInfo.s != null && 0 < m_stageInfo.s.Length)
		{
			id = m_stageInfo.s[0];
		}
		else if (m_stageInfo.n != null && 0 < m_stageInfo.n.Length)
		{
			id = m_stageInfo.n[0];
		}
		else
		{
			isAllStageCleared = true;
			id = m_stageInfo.c[m_stageInfo.c.Length - 1];
		}

		// 本部クエストだったら
		if (m_questType == QuestType.NormalQuest)
		{
			// クリア済みステージ数取得
			int clearMapStageNum = GetTotalClearedMapStageNum(QuestTopDialog.mapID);

			// For normal quests the global id becomes a number within the current map by
			// subtracting the stage counts of earlier maps; ids past the current map are clamped
			// to its stage count. With 10 stages per map and mapID 2 the sum is 20, so id 15
			// becomes 15 - (20 - 10) = 5 and id 25 becomes 10.
			if (id > clearMapStageNum)
			{
				id = SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetMapStageNum(QuestTopDialog.mapID);
			}
			else
			{
				id -= (clearMapStageNum - SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetMapStageNum(QuestTopDialog.mapID));
			}
		}

		return id;
	}

	/// <summary>
	/// Adds up the stage counts of maps 1 through mapid as reported by BattleStageInfoManager; for
	/// mapid below 1 the loop doesn't run and it returns 0.
	/// </summary>
	int GetTotalClearedMapStageNum(int mapid)
	{
		int num = 0;

		for (int i = 1; i <= mapid; ++i)
		{
			num += SingletonMonoBehaviour<BattleStageInfoManager>.Instance.GetMapStageNum(i);
		}

		return num;
	}

	/// <summary>
	/// Turns a zero-based stage index into a state. The index is made one-based and, for normal
	/// quests, offset by the stage counts of all earlier maps. It is then checked against s and n;
	/// a stage found in neither is Cleared.
	/// </summary>
	StageState GetStageStateByID(int stageid)
	{
		// ステージ番号は0から始まっているので+1している
		stageid++;

		// 本部クエストだったら
		if (m_questType == QuestType.NormalQuest)
		{
			// 現在のマップ番号を足して本部クエスト基準のステージ番号にしている
			stageid += GetTotalClearedMapStageNum(QuestTopDialog.mapID - 1);
		}

		// Only s[0] can be Next; later entries of s are NoClear.
		if (m_stageInfo.s != null && 0 < m_stageInfo.s.Length)
		{
			if (m_stageInfo.s[0] == stageid)
			{
				isSetNext = true;
				return StageState.Next;
			}
			else
			{
				for (int i = 0; i < m_stageInfo.s.Length; i++)
				{
					if (stageid == m_stageInfo.s[i])
						return StageState.NoClear;
				}
			}
		}

		if (m_stageInfo.n != null && 0 < m_stageInfo.n.Length)
		{
			// The first entry of n is Next only when no Next already came from s; other entries of
			// n are NoPlay.
			if (!isSetNext && m_stageInfo.n[0] == stageid)
			{
				isSetNext = true;
				return StageState.Next;
			}
			else
			{
				for (int i = 0; i < m_stageInfo.n.Length; i++)
				{
					if (stageid == m_stageInfo.n[i])
						return StageState.NoPlay;
				}
			}
		}

		return StageState.Cleared;
	}

	/// <summary>
	/// Maps a stage id to its group id, looked up in the master record for the selected quest type;
	/// it returns 0 when the record is missing or the quest type has no case here.
	/// </summary>
	int GetSelectIDByStageID(int id){
		BattleStageInfoManager stageManager = SingletonMonoBehaviour<BattleStageInfoManager>.Instance;
		switch(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType()){
			case QuestType.NormalQuest:
				MasterQuestStageRecord normal_record = stageManager.GetNormalMasterQuestStageRecord(id);
				if(normal_record != null){
					return normal_record.map_type;
				}

				break;
			case QuestType.Advent:
				MasterAdventStageRecord advent_record = stageManager.GetMasterAdventStageRecord(id);
				if(advent_record != null){
					return advent_record.advent_id;
				}

				break;
			case QuestType.DefensiveBattle:
				MasterDefensiveBattleStageRecord defence_record = stageManager.GetMasterDefensiveBattleStageRecord(id);
				if(defence_record != null){
					return defence_record.defensive_id;
				}

				break;
		}

		return 0;
	}

	/// <summary>
	/// Linear search by stage id that keeps GetStageNum from adding a stage twice, so a stage
	/// listed in several arrays keeps the type from the first array that listed it.
	/// </summary>
	bool IsContainShowSelectData(int id){
		foreach(ShowSelectData data in m_showSelectIDList){
			if(data.select_id == id){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rebuilds m_showSelectIDList from the player's stage info for the selected quest type and
	/// returns its size. Arrays are read in the order s, n, c. Stages from s and n are tagged Next
	/// and stages from c Cleared; stages of other groups are skipped.
	/// </summary>
	int GetStageNum()
	{
		api_json.stage_info stageinfo =
		PlayerData.Instance.GetPlayer().GetStageInfoByQuestType(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType());

		m_showSelectIDList = new List<ShowSelectData>();
		bool isNext = false;
		
		if(stageinfo.s != null && stageinfo.s.Length > 0) { 
			foreach(int id in stageinfo.s){
				int select_id = GetSelectIDByStageID(id);
				if(select_id != m_parentID){
					continue;
				}

				if(!IsContainShowSelectData(id)){
					m_showSelectIDList.Add(new ShowSelectData(id, showSelectType.Next));
				}
			}
		}
		if (stageinfo.n != null && stageinfo.n.Length > 0)
		{
			foreach (int id in stageinfo.n)
			{
				int select_id = GetSelectIDByStageID(id);
				if(select_id != m_parentID){
					continue;
				}

				if(!IsContainShowSelectData(id)){
					m_showSelectIDList.Add(new ShowSelectData(id, showSelectType.Next));
				}
			}
		}

		if (stageinfo.c != null && stageinfo.c.Length > 0)
		{
			foreach (int id in stageinfo.c)
			{
				int select_id = GetSelectIDByStageID(id);
				if(select_id != m_parentID){
					continue;
				}

				if(!IsContainShowSelectData(id)){
					m_showSelectIDList.Add(new ShowSelectData(id, showSelectType.Cleared));
				}
			}
		}

		m_showSelectIDList = SortByQuestType(m_showSelectIDList);

		return m_showSelectIDList.Count;
	}

	/// <summary>
	/// Sorts the list in place by stage id, then removes every entry after the first Next one. For
	/// ids 1 Cleared, 2 Cleared, 3 Next, 4 Next it keeps 1, 2 and 3; with no Next entry the list is
	/// only sorted. It returns the same list object.
	/// </summary>
	List<ShowSelectData> SortByQuestType(List<ShowSelectData> list){
		List<ShowSelectData> wait_list = new List<ShowSelectData>();
		list.Sort(
			(a,b) => a.select_id - b.select_id
		);
		bool startSelect = false;
		foreach(ShowSelectData data in list){
			if(startSelect){
				wait_list.Add(data);
			}else if(data != null && data.show_type == showSelectType.Next){
				startSelect = true;
			}
		}

		foreach(ShowSelectData data in wait_list){
			list.Remove(data);
		}

		return list;
	}

	/// <summary>
	/// Rebuilds every button for the current quest type and lays them out; PlayerData's selected
	/// quest type must be set before the call.
	/// </summary>
	public void SelectStageButtonInit()
	{
		m_questType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();

		// ボタン削除
		foreach( Transform child in transform ){
			// Unity completes Destroy after the current frame, so the old children disappear then.
			Destroy( child.gameObject );
		}


		// Undoes the height added for scrolling by the previous call, using the old button count
		// and that call's parent reference, so this must run before the list is cleared. On the
		// first call the list is empty and the still-null parent reference isn't touched.
		if(m_StageSelectBtnObjList != null && m_StageSelectBtnObjList.Count > SCROLL_BUTTON_NUM){
			float del = (BUTTON_INTERVAL_Y * m_StageSelectBtnObjList.Count);
			m_ButtonParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ButtonParentTransform.sizeDelta.y - del);
		}
		m_ButtonParentTransform = gameObject.GetComponent<RectTransform>();

		int startStateNum = -1;
		// During a tutorial startStateNum is 0, so only the first entry gets a button.
		bool isTutorial = ((null != TutorialManager.Instance) && TutorialManager.Instance.IsPlayTutorial);
		if (isTutorial)
		{
			startStateNum = 0;
		}

		// 表示するステージ以外を生成しない
		int stageCount = 0;
		m_StageSelectBtnObjList.Clear();
		int showNum = GetStageNum();

		for (int i = 0; i < showNum; ++i)
		{
			// 表示可能ステージ以外生成しない
			if(0 <= startStateNum && startStateNum != i)
			{
				continue;
			}

			string selectStagePrefabPath = m_StageSelectButtonRightPrefabPath;
			switch(m_questType){
			case QuestType.NormalQuest :	// 本部ステージ
			case QuestType.Advent :	// 連星ステージ
				// Normal and advent quests use the Left prefab path; other types use the Right
				// one.
				selectStagePrefabPath = m_StageSelectButtonLeftPrefabPath;
				break;
			}
			GameObject baseObj = ResourceLoader.Load( selectStagePrefabPath ) as GameObject;

			// If the prefab can't be loaded the method returns here, skipping layout, scroll setup
			// and any automatic jump.
			if( null == baseObj ){
				return;
			}

			++stageCount;

			// ボタンの生成
			GameObject buttonGameObject = Instantiate( baseObj );
			// Name is the prefix plus the stage id, e.g. "Quest_12", which OnSelectStageClick
			// parses back into 12.
			buttonGameObject.name = m_StageSelectButtonName + m_showSelectIDList[i].select_id;
			buttonGameObject.transform.SetParent( m_ButtonParentTransform, true );
			buttonGameObject.transform.localRotation = Quaternion.identity;
			buttonGameObject.transform.localScale = Vector3.one;
			buttonGameObject.SetActive( true );


			// パラメータ設定
			GameObject obj = buttonGameObject.transform.FindChild( "Button" ).gameObject;
			if( null == obj ){
				return;
			}

			// ボタンのイベントリスナ登録
			obj.GetComponent<Button>().onClick.AddListener(()=> OnSelectStageClick(buttonGameObject));

			// Without a name list the method returns here, before the button is added to
			// m_StageSelectBtnObjList and before layout.
			if(provisionalStageNameList == null){
				return;
			}
			if(m_questType == QuestType.NormalQuest || m_questType == QuestType.ChallengerOfTower){
				obj.transform.FindChild( "Text" ).gameObject.GetComponent<Text>().text = provisionalStageNameList[i];
			}else{
				obj.transform.FindChild( "Text" ).gameObject.GetComponent<Text>().text = provisionalStageNameList[i];
			}

			// Next leaves the NEW and CLEAR marks as the prefab has them; the other types hide NEW
			// and show CLEAR only for Cleared.
			switch( m_showSelectIDList[i].show_type )
			{
				case showSelectType.Next:
					break;
				case showSelectType.None:
					// NEW, CLEARマーク非表示
					obj.transform.FindChild("NewImage").gameObject.SetActive(false);
					obj.transform.FindChild("ClearImage").gameObject.SetActive(false);
					break;
				case showSelectType.Cleared:
					// NEWマーク非表示, CLEARマーク表示
					obj.transform.FindChild("NewImage").gameObject.SetActive(false);
					obj.transform.FindChild("ClearImage").gameObject.SetActive(true);
					break;
				case showSelectType.NoActive:
					// NEW, CLEARマーク非表示
					obj.transform.FindChild("NewImage").gameObject.SetActive(false);
					obj.transform.FindChild("ClearImage").gameObject.SetActive(false);
					break;
			}

			m_StageSelectBtnObjList.Add( buttonGameObject );
		}

		int count = m_StageSelectBtnObjList.Count;
		for( int i = 0; i < count; ++i ){
			// Buttons stack upward: the last sits at BUTTON_MAX_Y and each earlier one 94 lower,
			// so three buttons land at -231, -137 and -43.
			m_StageSelectBtnObjList[i].GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0, BUTTON_MAX_Y - (BUTTON_INTERVAL_Y * ((count - 1) - i)) ,0);
		}

		// スクロールの有効無効判定
		if(SCROLL_BUTTON_NUM >= m_StageSelectBtnObjList.Count
		){
			// Four buttons or fewer fit without scrolling, so the parent is pinned to the top
			// centre at its current size.
			m_ScrollRect.enabled = false;
			m_ButtonParentTransform.anchorMin = new Vector2(0.5f, 1.0f);
			m_ButtonParentTransform.anchorMax = new Vector2(0.5f, 1.0f);
			m_ButtonParentTransform.anchoredPosition3D = Vector3.zero;
		}else{
			// With more buttons the parent grows by 94 per button and moves down by half its
			// height; the next call subtracts this growth again.
			m_ScrollRect.enabled = true;
			m_ButtonParentTransform.anchorMin = new Vector2(0.5f, 1.0f);
			m_ButtonParentTransform.anchorMax = new Vector2(0.5f, 1.0f);
			float add = (BUTTON_INTERVAL_Y * m_StageSelectBtnObjList.Count);
			m_ButtonParentTransform.sizeDelta = new Vector2(SCROLL_RANGE_WIDTH, m_ButtonParentTransform.sizeDelta.y + add);
			m_ButtonParentTransform.anchoredPosition3D = new Vector3(0, -m_ButtonParentTransform.sizeDelta.y / 2, 0);
		}

		// クエスト選択から飛んできた場合はそのまま選んだクエストのステージ選択に入る
		if(QuestTopDialog.transitionType == QuestTopDialog.TransitionType.CurrentStage || QuestTopDialog.transitionType == QuestTopDialog.TransitionType.NextStage){
			// Entering from quest selection with CurrentStage or NextStage opens the prepare
			// dialog straight away.
			OnSelectQuest(QuestTopDialog.transitionType);
		}
	}

	/// <summary>
	/// Reads the stored stage id minus one and adds one for NextStage, so a stored 5 with NextStage
	/// gives 5 and stores 6 back. transitionType is reset before the range check, so the jump
	/// happens only once.
	/// </summary>
	void OnSelectQuest(QuestTopDialog.TransitionType _transition){
		int quest_id = PlayerData.Instance.GetTemporaryVariables().GetSelectedStageID() - 1;
		if(_transition == QuestTopDialog.TransitionType.NextStage){
			quest_id++;
		}
		QuestTopDialog.transitionType = QuestTopDialog.TransitionType.None;
		if(quest_id < 0){
			return;
		}
		Debug.Log("ステージ番号"+quest_id+"を設定します");
		PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(quest_id + 1);
		// Looks for the button of that id and falls back to the one before it when no such button
		// exists.
		GameObject select_button = GameObject.Find(m_StageSelectButtonName + quest_id);
		if(select_button == null){
			quest_id--;
			select_button = GameObject.Find(m_StageSelectButtonName + quest_id);
		}
		if(PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType() != QuestType.DefensiveBattle){
			QuestPrepareDialog.ShowDialog(m_DialogParentTransform, PrepareDialogCallback, scene);
		}else{
			DefensePrepareDialog.ShowDialog(m_DialogParentTransform, PrepareDialogCallback, scene);
		}
	}

	/// <summary>
	/// Handles a button click: recovers the stage id from the button name, stores it in PlayerData
	/// and opens the prepare dialog for the quest type under m_DialogParentTransform.
	/// </summary>
	public void OnSelectStageClick( GameObject _obj )
	{
		QuestType selectQuestType = PlayerData.Instance.GetTemporaryVariables().GetSelectedQuestType();
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);
		// The name prefix is used as a regular expression pattern and replaced with nothing;
		// int.Parse throws if anything other than a number remains.
		int quest_id = int.Parse( Regex.Replace( _obj.name, m_StageSelectButtonName, string.Empty ) );
		if(quest_id < 0){
			Debug.LogError("指定されたステージ番号["+quest_id+"]は不正です。");
			return;
		}
		Debug.Log("クエストタイプ"+selectQuestType.ToString()+" ステージID"+quest_id+"を設定します");
		PlayerData.Instance.GetTemporaryVariables().SetSelectedStageID(quest_id);
		GameObject button = _obj.transform.FindChild("Button").gameObject;

		if(selectQuestType != QuestType.DefensiveBattle){
			QuestPrepareDialog.ShowDialog(m_DialogParentTransform, PrepareDialogCallback, scene);
		}else{
			DefensePrepareDialog.ShowDialog(m_DialogParentTransform, PrepareDialogCallback, scene);
		}
	}

	/// <summary>
	/// Passed to both prepare dialogs; the result is not used here.
	/// </summary>
	private void PrepareDialogCallback( object result )
	{
	}
}

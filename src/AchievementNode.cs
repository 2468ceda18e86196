/*
 * A list row that loads the achievement prefab, caches its text, button and image parts, and fills
 * them from an AchievementNodeData. Create instantiates the prefab and calls Initialize, which
 * looks up the child parts and then calls SetupView. Set reuses an existing row for new data
 * through the same SetupView. SetupView reads the master text and item tables to build the reward,
 * the mission text and the progress display, and hides the row when there is no data. A click on
 * the Receive button passes the row's current data to OnClick.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class AchievementNode : ListViewItem
{
	private const string NODE_PREFAB_PATH = "Prefabs/UI/AchievementMission";
	private GameObject missionObj;
	private Button button_NoReceive;
	private Button button_Receive;
	private Image rewardImage;
	private Text missionText;
	private Text rewardText;

	private AchievementNodeData data;
	private bool visible = false;

	/// <summary>
	/// 空かどうか
	/// </summary>
	/// <returns></returns>
	public override bool IsEmpty()
	{
		// A row counts as empty when it has no data or its data wraps no container; SetupView then
		// skips all filling and hides the row.
		if (data == null)
			return true;
		if (data.Data == null)
			return true;

		return false;
	}

	/// <summary>
	/// データの変更をした時
	/// </summary>
	/// <param name="newData"></param>
	public override void Set(ListViewItemData newData)
	{
		AchievementNodeData data = newData as AchievementNodeData;
		SetupView(data);
	}

	/// <summary>
	/// 表示非表示の切り替え
	/// </summary>
	public override bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
			// Only the reward image and the two texts are toggled; the buttons keep their current
			// state.
			rewardImage.enabled = visible;
			missionText.enabled = visible;
			rewardText.enabled = visible;
		}
	}

	/// <summary>
	/// 所持データの取得
	/// </summary>
	public override ListViewItemData Data
	{
		get { return data; }
	}

	/// <summary>
	/// クリック時通知
	/// </summary>
	public Action<AchievementNodeData> OnClick { get; set; }

	/// <summary>
	/// 対象データがあるかどうか
	/// [引数] 対象のデータ
	/// </summary>
	public bool Contains(AchievementNodeData data)
	{
		if (data == null)
			return false;

		if (IsEmpty())
			return false;

		// Compares by reference, so a distinct data object with equal contents does not match.
		return this.data == data;
	}



	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize(AchievementNodeData data, GameObject prefab)
	{
		missionObj = prefab;
		missionObj.transform.SetParent(transform);
		missionObj.transform.localScale = Vector3.one;
		missionObj.transform.localPosition = Vector3.zero;

		missionText = transform.FindChild("Text").GetComponent<Text>();

		Transform receive = missionObj.transform.FindChild("Receive");
		button_Receive = receive.FindChild("Button").GetComponent<Button>();
		// Only the Receive button gets a listener; the NoReceive button has no click handling
		// here.
		button_Receive.onClick.AddListener(OnClickEvent);

		Transform noReceive = missionObj.transform.FindChild("NoReceive");
		button_NoReceive = noReceive.FindChild("Button").GetComponent<Button>();


		Transform reward = transform.FindChild("Reward");
		rewardImage = reward.FindChild("RewardImage").GetComponent<Image>();
		rewardText = reward.FindChild("Text").GetComponent<Text>();

		// Fills the view straight away, so Create with null data produces a hidden row.
		SetupView(data);
	}

	/// <summary>
	/// クリックされた時
	/// </summary>
	private void OnClickEvent()
	{
		if (OnClick != null)
		{
			OnClick(data);
		}
	}

	/// <summary>
	/// 見た目に従って設定する
	/// [引数] 初期化に使ったパラメータ
	/// </summary>
	private void SetupView(AchievementNodeData newData)
	{
		// Stores the data first, because IsEmpty reads this field.
		this.data = newData;
		bool active = !(IsEmpty());
        if (active)
        {
			MasteAchievementRecord AchievementRecord = newData.Data.AchievementRecord;
			MasterTextTable textTable = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable();
			MasterItemTable itemTable = PlayerData.Instance.GetMasterDataManager().GetMasterItemTable();

			string[] str;
			Sprite img;
			int ID;
			// itemset is split on commas: field 1 is parsed as the item ID and field 2 is shown as
			// the reward text. For example, "x,12,300" gives item 12 and the text "300". Fewer
			// than three fields, or a non-number in field 1, makes the indexing or int.Parse
			// throw.
			if ( !string.IsNullOrEmpty(AchievementRecord.itemset))
			{
				str = AchievementRecord.itemset.Split(',');
				rewardText.text = str[2];
				ID = int.Parse(str[1]);

				string iconpath = itemTable.Find(ID).name;

				// Looks up the icon by the item's name in the item atlas, and falls back to the
				// icon atlas when it is not found there.
				img = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(iconpath);

				if (img == null)
				{
					img = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetIconAtlas().GetImgbyString(iconpath);
				}

				rewardImage.sprite = img;

				Text text = button_Receive.transform.FindChild("Text").GetComponent<Text>();
				text.text = textTable.GetText("BUTTON_RECEIVEACHIEVE");
				
			}

			// Runs after the itemset branch, so when both fields are set, the unlock text, lock
			// icon and button label replace the reward ones.
			if ( !string.IsNullOrEmpty(AchievementRecord.unlock))
			{
				rewardText.text = UIUtility.GetUnlockText(AchievementRecord.unlock);
				rewardImage.sprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetIconAtlas().GetImgbyString("lock_icon");

				Text text = button_Receive.transform.FindChild("Text").GetComponent<Text>();
				text.text = textTable.GetText("BUTTON_UNLOCK");
			}

			int goal = AchievementRecord.achieved_value;
			int current = newData.Data.ProcessCnt;
			
			int Arg = AchievementRecord.achievement_arg;
			string txt = textTable.GetText(AchievementRecord.text_id);

			// A nonzero achievement_arg is inserted into the mission text in place of the goal.
			// For example, with arg 0 and goal 50, the text gets 50.
			if (Arg != 0)
			{
				missionText.text = UIUtility.GetTextReplaceX(txt, Arg.ToString());
			}
			else
			{
				missionText.text = UIUtility.GetTextReplaceX(txt, goal.ToString());
			}

			// For example, with goal 10: a current count of 10 shows the Receive group, while a
			// count of 3 shows the NoReceive group labelled "3/10". The button parents are
			// toggled, so whole groups switch.
			if (goal <= current)
			{
				button_Receive.transform.parent.gameObject.SetActive(true);
				button_NoReceive.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				button_Receive.transform.parent.gameObject.SetActive(false);
				button_NoReceive.transform.parent.gameObject.SetActive(true);

				button_NoReceive.transform.FindChild("Text").gameObject.GetComponent<Text>().text = current.ToString() + "/" + goal.ToString();
			}
        }
		// missionObj is the node's own GameObject, because Create passes the instance in, so empty
		// data hides the whole row.
		missionObj.SetActive(active);
	}


	/// <summary>
	/// 更新関数
	/// </summary>
	private void Update()
	{
		if (!this.Visible)
			return;
		if (IsEmpty())
			return;
	}

	/// <summary>
	/// オブジェクトを生成する
	/// 戻り値は自分自身のクラス
	/// [引数] 親オブジェクト
	/// </summary>

	public static AchievementNode Create(Transform parent)
	{
		// An empty name keeps the instantiated object's default name.
		return Create("", parent, null);
	}

	/// <summary>
	/// オブジェクトを生成する
	/// 戻り値は自分自身のクラス
	/// [引数] 親オブジェクト
	/// [引数] 初期化用のパラメータ
	/// </summary>
	public static AchievementNode Create(Transform parent, AchievementNodeData data)
	{
		return Create("", parent, data);
	}

	/// <summary>
	/// オブジェクトを生成する
	/// 戻り値は自分自身のクラス
	/// [引数] 名前
	/// [引数] 親オブジェクト
	/// [引数] 初期化用のパラメータ
	/// </summary>
	public static AchievementNode Create(string objectName, Transform parent, AchievementNodeData data)
	{
		// The prefab is loaded through ReplacementResources.XLoad on every call.
		GameObject mainPrefab = ReplacementResources.XLoad(NODE_PREFAB_PATH) as GameObject;

		GameObject obj = GameObject.Instantiate(mainPrefab);
		if (!String.IsNullOrEmpty(objectName))
			obj.name = objectName;
		RectTransform rectTransform = obj.GetComponent<RectTransform>();
		AchievementNode node = obj.GetComponent<AchievementNode>();
		// Resets position, rotation and scale after parenting, so the row sits at the parent's
		// origin at unit scale before being filled.
		rectTransform.SetParent(parent);
		rectTransform.anchoredPosition3D = Vector3.zero;
		rectTransform.localRotation = Quaternion.identity;
		rectTransform.localScale = Vector3.one;
		obj.SetActive(true);
		node.Initialize(data, obj);
		return node;
	}
}

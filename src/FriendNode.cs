/*
 * Displays one friend entry in a list. Create instantiates the FriendList prefab under a parent,
 * and Initialize hooks up the button click. SetupView fills the name texts, picture, league icon
 * and present and select markers from a FriendNodeData; it is also reached through Set when the
 * list reassigns the node. The node's own object is hidden whenever it holds no data. Clicks are
 * passed to OnClick with the data currently shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendNode : ListViewItem {

	[SerializeField] private Button button;
	[SerializeField] private Text firstNameText;
	[SerializeField] private Text lastNameText;
	[SerializeField] private Image accountImage;
	[SerializeField] private Image leagueIconImage;
	[SerializeField] private GameObject sendFriendObj;
	[SerializeField] private Image sendImage;
	[SerializeField] private GameObject checkObj;

	private FriendNodeData data = null;
	private bool visible = false;

	public FriendNode() { }

	/// <summary>
	/// A node counts as empty both when no data is assigned and when the assigned wrapper carries
	/// no inner record. SetupView and Contains rely on this to skip filling or matching.
	/// </summary>
	public override bool IsEmpty() {
		if (data == null) {
			return(true);
		}
		if (data.Data == null) {
			return(true);
		}
		return(false);
	}
	public override void  Set(ListViewItemData newData) {
		FriendNodeData friendData = newData as FriendNodeData;
		SetupView(friendData);
	}
	/// <summary>
	/// This only toggles the image and text components; the button, send object and check mark keep
	/// their active state.
	/// </summary>
	public override bool Visible {
		get{ return(visible); }
		set {
			visible = value;
			firstNameText.enabled = visible;
			lastNameText.enabled  = visible;
			accountImage.enabled  = visible;
			leagueIconImage.enabled  = visible;
			sendImage.enabled  = visible;
		}
	}
	public override ListViewItemData Data {
		get{ return(data); }
	}
	public System.Action<FriendNodeData> OnClick { get; set;}

	public bool Contains(FriendNodeData data) {
		if (data == null) {
			return(false);
		}
		if (IsEmpty()) {
			return(false);
		}
		// Matches by reference, so a separate data object with the same contents returns false.
		return(this.data == data);
	}



	private void Initialize(FriendNodeData data, GameObject prefab) {

		friendListObj = prefab;
		friendListObj.transform.SetParent(transform);
		friendListObj.transform.localScale = Vector3.one;
		friendListObj.transform.localPosition = Vector3.zero;

		button.onClick.AddListener(OnClickEvent);

		SetupView(data);
	}

	private void OnClickEvent() {
		if (OnClick != null) {
			OnClick(data);
		}
	}	

	private GameObject friendListObj;
	private void SetupView(FriendNodeData newData) {

		data = newData;

		bool hasData = !(IsEmpty());

		if (hasData) {

			FacebookInfo facebookInfo = newData.Data.Info;

			firstNameText.text = facebookInfo.FirstName;
			lastNameText.text = facebookInfo.LastName;

			if(facebookInfo.Picture != null) {
				accountImage.sprite = facebookInfo.Picture;
			}

			// Entries with UserId 0 get no league icon, no send object and no change to the button
			// state. League is used as a 1-based index: League 1 picks the bronze name and League
			// 6 the champion name.
			if (facebookInfo.UserId != 0) {
				string[] leagueIconName = new string[6] {
				"league_bronze_icon",
				"league_silver_icon",
				"league_gold_icon",
				"league_crystal_icon",
				"league_master_icon",
				"league_champion_icon",
				};

				Sprite[] spriteAry = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/icon_atlas");
				// The whole atlas is loaded on each setup and searched by sprite name. If no
				// sprite has that name, Find returns null and the image gets no sprite.
				Sprite sprite = System.Array.Find(spriteAry,(Sprite s) => {return(s.name.Equals(leagueIconName[facebookInfo.League - 1]));});
				leagueIconImage.sprite = sprite;
			}

			leagueIconImage.gameObject.SetActive(!(facebookInfo.UserId == 0));
			sendFriendObj.SetActive(!(facebookInfo.UserId == 0));

			// For UserId 0 the button's enabled state is left as it was, so a reassigned node
			// keeps the previous entry's state.
			if(facebookInfo.UserId != 0)
				button.enabled = !(facebookInfo.PresentState == 0);

			sendImage.gameObject.SetActive(!(facebookInfo.PresentState == 0));

			checkObj.SetActive(this.data.IsSelect == true);
		}

		// Hiding the node's object when it is empty means Set(null) clears the entry from view
		// without destroying it.
		friendListObj.SetActive(hasData);

	}

	void Update() {
		if (!Visible)  {
			return;
		}
		if (IsEmpty()) {
			return;
		}
	}

	public static FriendNode Create(Transform parent) {
		return(Create(null, parent, null));
	}
	public static FriendNode Create(Transform parent, FriendNodeData data) {
		return(Create(null, parent, data));
	}
	/// <summary>
	/// Loads and instantiates the prefab and resets its local transform under the parent, then
	/// calls Initialize. With null data, SetupView leaves the node hidden.
	/// </summary>
	public static FriendNode Create(string objectName, Transform parent, FriendNodeData data) {
		Object prefab = ReplacementResources.XLoad("Prefabs/UI/FriendList");
		GameObject gObj = Object.Instantiate(prefab) as GameObject;
		if (! string.IsNullOrEmpty(objectName)) {
			gObj.name = objectName;
		}
		RectTransform rect = gObj.GetComponent<RectTransform>();
		FriendNode mgr = gObj.GetComponent<FriendNode>();
		rect.SetParent(parent);
		rect.anchoredPosition3D = Vector3.zero;
		rect.localRotation = Quaternion.identity;
		rect.localScale = Vector3.one;

		gObj.SetActive(true);
		mgr.Initialize(data, gObj);
		return(mgr);
	}
}

/*
 * Shows a hero unit as a selectable icon in a list view. Create instantiates the HeroUnitIcon
 * prefab under a parent. Initialize adds a VehiclePanel child and finds its button, panel, vehicle
 * image and select marker by name. SetupView then loads the unit's sprite by its prefab name.
 * Selection is stored in the data object, not the icon: Update copies IsSelect onto the select
 * marker each frame while the icon is visible and not empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroUnitIcon : ListViewItem {

	GameObject iconObj;
	Button button;
	Image panelImage;
	Image vehicleImage;
	GameObject selectObj;

	HeroUnitIconData data    = null;
	bool visible = false;


    public HeroUnitIcon() { }

	public override bool IsEmpty() {
		if (data == null) {
			return(true);
		}
		if (data.Data == null) {
			return(true);
		}
		return(false);
	}
	/// <summary>
	/// Called when the list assigns other data to the icon; no new child objects are created.
	/// </summary>
	public override void Set(ListViewItemData data) {
		SetupView(data as HeroUnitIconData);
	}
	public override bool Visible {
		get{ return(visible); }
		set {
			visible = value;
			panelImage.enabled   = visible;
			vehicleImage.enabled = visible;
			// Hiding clears the marker at once, because Update stops refreshing it while the icon
			// is invisible. It reappears from IsSelect once the icon is visible again.
			if(!visible)
			{
				selectObj.SetActive(false);
			}
		}
	}
	public override ListViewItemData Data {
		get{ return(data); }
	}
	public System.Action<HeroUnitIconData> OnClick { get; set;}
	/// <summary>
	/// Scales the whole icon uniformly; for example, Small gives a localScale of (0.8, 0.8, 0.8).
	/// Values not listed keep a scale of 1.
	/// </summary>
	public void SetSize(IconSizeType size) {
		RectTransform rtrans = GetComponent<RectTransform>();

		float scale = 1f;
		Vector3 scaleVec = Vector3.one;

		switch (size) {
		case IconSizeType.Normal:
			scale = 1.0f;
			break;
		case IconSizeType.Small:
			scale = 0.8f;
			break;
		case IconSizeType.XSmall:
			scale = 0.5f;
			break;
		case IconSizeType.Large:
			scale = 1.2f;
			break;
		case IconSizeType.XLarge:
			scale = 1.5f;
			break;
		}

		scaleVec *= scale;
		rtrans.localScale = scaleVec;
	}

	/// <summary>
	/// Reads and writes the selection flag on the data object, so it needs non-null data.
	/// </summary>
	private bool IsSelect {
		get { return data.IsSelect; }
		set { data.IsSelect = value; }
	}
	public bool Contains(UnitContainer data) {
		if (data == null) {
			return(false);
		}
		if (IsEmpty()) {
			return(false);
		}
		// Matches by unit ID, not by reference, so a different UnitContainer instance for the same
		// unit counts as contained.
		return(this.data.Data.ID == data.ID);
	}

	private void Initialize(HeroUnitIconData data) {
		Object prefab = ResourceLoader.Load("Prefabs/UI/VehiclePanel");
		iconObj = Object.Instantiate(prefab) as GameObject;
        iconObj.transform.SetParent(transform);
        iconObj.transform.localScale = Vector3.one;
        iconObj.transform.localPosition = Vector3.zero;

		// These names must match the VehiclePanel prefab's hierarchy, with Panel, VehicleTexture
		// and Select nested under Button.
		button       = iconObj.transform.FindChild("Button").GetComponent<Button>();
		panelImage   = button.transform.FindChild("Panel").GetComponent<Image>();
		vehicleImage = button.transform.FindChild("VehicleTexture").GetComponent<Image>();
		selectObj    = button.transform.FindChild("Select").gameObject;

		button.onClick.AddListener(OnClickEvent);

		SetupView(data);
	}
	public void SetPressEffectEnable(bool enable)
	{
		ColorBlock colors    = button.colors;
		colors.pressedColor  = enable ? Color.gray : Color.white;
		button.colors        = colors ;
	}

	private void OnClickEvent() {
		if (OnClick != null) {
			OnClick(data);
		}
	}

	private void SetupView(HeroUnitIconData newData) {
		data = newData;

		bool hasData = !(IsEmpty());

		if (hasData) {
			var vehicleTexture = ReplacementResources.XLoad<Sprite> ("Graphics/Texture/UI/UnitIcon/" + data.Data.UnitBaseRecord._UnitPrefabName);
			vehicleImage.sprite = vehicleTexture;
		}

		// The panel background always shows; for an empty icon only the vehicle image disappears.
		vehicleImage.gameObject.SetActive(hasData);
		panelImage.gameObject.SetActive(true);
	}

	void Update() {
		if (!Visible)  {
			return;
		}
		if (IsEmpty()) {
			return;
		}
		selectObj.SetActive(IsSelect);
	}

	public static HeroUnitIcon Create(Transform parent) {
		return(Create(null, parent, null));
	}
	public static HeroUnitIcon Create(Transform parent, HeroUnitIconData data) {
		return(Create(null, parent, data));
	}
	public static HeroUnitIcon Create(string objectName, Transform parent, HeroUnitIconData data) {
		Object prefab = ReplacementResources.XLoad("Prefabs/Common/HeroUnitIcon");
		GameObject gObj = Object.Instantiate(prefab) as GameObject;
		if (! string.IsNullOrEmpty(objectName)) {
			gObj.name = objectName;
		}
		RectTransform rect = gObj.GetComponent<RectTransform>();
		HeroUnitIcon mgr = gObj.GetComponent<HeroUnitIcon>();
		rect.SetParent(parent);
		rect.anchoredPosition3D = Vector3.zero;
		rect.localRotation = Quaternion.identity;
		gObj.SetActive(true);
		mgr.Initialize(data);
		// Create leaves every icon at Normal size.
		mgr.SetSize(IconSizeType.Normal);
		return(mgr);
	}
}

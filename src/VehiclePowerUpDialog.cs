/*
 * Shows one vehicle's HP, speed and attack levels, their current values and the cost of each
 * upgrade, and sends an upgrade request when a stat button is clicked. ShowDialog loads the prefab
 * and calls Initialize, which stores the Args and has SetStatus fill every text. SetStatus also
 * decides which buttons stay usable, based on the level cap and the owned material count. Post
 * queues a VehiclePowerUpConnection whose callback, OnUpgradeCallback, reloads the unit from the
 * user unit manager, renders again through Initialize and spawns a level-up effect.
 */
using UnityEngine;
using UnityEngine.UI;

using NetworkHelper;

public class VehiclePowerUpDialog : DialogBase
{
	/// <summary>
	/// Carries the vehicle to show; OnUpgradeCallback replaces selected with a fresh copy after
	/// each upgrade.
	/// </summary>
	public class Args
	{
		public UnitContainer selected { get; set; }

		public Args(UnitContainer selected)
		{
			this.selected = selected;
		}
	}

	/// <summary>
	/// Level cap shown as the denominator of each level text, for example 12/60; a stat at or above
	/// it has its upgrade button disabled.
	/// </summary>
	public const int MAX_LEVEL = 60;

	/// <summary>
	/// Set by Initialize and read by Post and OnUpgradeCallback, so Initialize must run before any
	/// upgrade click.
	/// </summary>
	Args param;

	[SerializeField]
	Image Chara;

	[SerializeField]
	Text Name;

	[SerializeField]
	Text HPLevel;

	[SerializeField]
	Text HPValue;

	[SerializeField]
	Text SpeedLevel;

	[SerializeField]
	Text SpeedValue;

	[SerializeField]
	Text AttackLevel;

	[SerializeField]
	Text AttackValue;

	[SerializeField]
	Text HPCost;

	[SerializeField]
	Text SpeedCost;

	[SerializeField]
	Text AttackCost;

	[SerializeField]
	Text Kakera;

	[SerializeField]
	Button HPUpGradeButton;

	[SerializeField]
	Button SpeedUpGradeButton;

	[SerializeField]
	Button AttackUpGradeButton;

	[SerializeField]
	GameObject HPShortage;

	[SerializeField]
	GameObject SpeedShortage;

	[SerializeField]
	GameObject AttackShortage;

	[SerializeField]
	Transform EffectTrans;

	/// <summary>
	/// Instantiates the level-up effect prefab under parent and returns null without creating
	/// anything when the prefab fails to load; the caller does not keep the returned object.
	/// </summary>
	GameObject CreateEffect(Transform parent)
	{
		GameObject effectPrefab = ResourceLoader.Load<GameObject>("Prefabs/Effects/Effect_level_up");

		if (!effectPrefab)
		{
			return null;
		}

		GameObject sceneObject = GameObject.Instantiate(effectPrefab);

		GameUtility.InitTransform(parent, sceneObject);

		return sceneObject;
	}

	void Initialize(Args args)
	{
		param = args;

		SetStatus(param.selected);
	}

	/// <summary>
	/// Fills the dialog from the given unit; this parameter shadows the param field of the same
	/// name.
	/// </summary>
	void SetStatus(UnitContainer param)
	{
		UserItemData userItemData = PlayerData.Instance.GetUserItemData();

        // All three stat levels are read from the base record cast to HeroUnitRecord.
        HeroUnitRecord unit = param.UnitBaseRecord as HeroUnitRecord;

		MasterVehicleLevelMagnificationTable vehicleLevelTable = PlayerData.Instance.GetMasterDataManager().GetMasterVehicleLevelMagnificationTable();

		// Each stat looks up the magnification record for this vehicle ID at that stat's current
		// level, and the cost shown is that record's cost.
		MasterVehicleLevelMagnificationRecord hpRecord = vehicleLevelTable.Find(param.ID, unit._HpLevel);
		MasterVehicleLevelMagnificationRecord speedRecord = vehicleLevelTable.Find(param.ID, unit._MoveSpeedLevel);
		MasterVehicleLevelMagnificationRecord attackRecord = vehicleLevelTable.Find(param.ID, unit._AttackLevel);

		// A cost stays 0 when no record exists for that level, so the shortage checks below never
		// fire for that stat.
		int HPCostPoint = 0;
		int SpeedCostPoint = 0;
		int AttackCostPoint = 0;

		if (hpRecord != null)
		{
			HPCostPoint = hpRecord.cost;
		}

		if (speedRecord != null)
		{
			SpeedCostPoint = speedRecord.cost;
		}

		if (attackRecord != null)
		{
			AttackCostPoint = attackRecord.cost;
		}

        Chara.sprite = ResourceLoader.Load<Sprite>("Graphics/Texture/UI/UnitIllust/" + param.UnitBaseRecord._UnitPrefabName);
        Name.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(param.UnitBaseRecord._UnitPrefabName).text_id);
        HPLevel.text = string.Format("{0}/{1}",unit._HpLevel.ToString(),MAX_LEVEL);
        SpeedLevel.text = string.Format("{0}/{1}", unit._MoveSpeedLevel.ToString(), MAX_LEVEL);
        AttackLevel.text = string.Format("{0}/{1}", unit._AttackLevel.ToString(), MAX_LEVEL);

        HPValue.text = param.UnitStatus.HP.ToString();
        SpeedValue.text = param.UnitStatus.MoveSpeedSecond.ToString();
        AttackValue.text = param.UnitStatus.AP.ToString();

		HPCost.text = HPCostPoint.ToString();
		SpeedCost.text = SpeedCostPoint.ToString();
		AttackCost.text = AttackCostPoint.ToString();

		// The vehicle ID minus 1100 selects which material counter is shown; an ID matching none
		// of the listed types leaves Kakera's text as it was, and the checks below parse whatever
		// it holds.
		ItemVehiclesMaterialType type = (ItemVehiclesMaterialType)(param.ID - 1100);
		switch (type)
		{
		case ItemVehiclesMaterialType.Piggi:
			Kakera.text = userItemData.GetPiggiMaterialCount().ToString();
			break;

		case ItemVehiclesMaterialType.Unicorn:
			Kakera.text = userItemData.GetUnicornMaterialCount().ToString();
			break;

		case ItemVehiclesMaterialType.Dragon:
			Kakera.text = userItemData.GetDragonMaterialCount().ToString();
			break;

		default:
			break;
		}

        // Disabling the component stops clicks, and the image is painted with the button's own
        // disabled color so it also looks inactive.
        if (unit._HpLevel >= MAX_LEVEL)
		{
			HPUpGradeButton.enabled = false;
            HPUpGradeButton.image.color = HPUpGradeButton.colors.disabledColor;
		}

        if (unit._MoveSpeedLevel >= MAX_LEVEL)
		{
			SpeedUpGradeButton.enabled = false;
            SpeedUpGradeButton.image.color = SpeedUpGradeButton.colors.disabledColor;
		}

        if (unit._AttackLevel >= MAX_LEVEL)
		{
			AttackUpGradeButton.enabled = false;
            AttackUpGradeButton.image.color = AttackUpGradeButton.colors.disabledColor;
		}

		// Affordability is judged by parsing the texts just written: 40 material against an HP
		// cost of 50 disables HP, while equal amounts leave the button usable.
		if (int.Parse(Kakera.text) < int.Parse(HPCost.text))
		{
			HPUpGradeButton.enabled = false;
            HPUpGradeButton.image.color = HPUpGradeButton.colors.disabledColor;
		}

		if (int.Parse(Kakera.text) < int.Parse(SpeedCost.text))
		{
			SpeedUpGradeButton.enabled = false;
            SpeedUpGradeButton.image.color = SpeedUpGradeButton.colors.disabledColor;
		}

		if (int.Parse(Kakera.text) < int.Parse(AttackCost.text))
		{
			AttackUpGradeButton.enabled = false;
            AttackUpGradeButton.image.color = AttackUpGradeButton.colors.disabledColor;
		}

		// Shortage markers use the same comparison, so a stat already at the cap still shows one
		// when its cost exceeds the material count.
		HPShortage.SetActive(int.Parse(Kakera.text) < int.Parse(HPCost.text));
		SpeedShortage.SetActive(int.Parse(Kakera.text) < int.Parse(SpeedCost.text));
		AttackShortage.SetActive(int.Parse(Kakera.text) < int.Parse(AttackCost.text));
	}

	/// <summary>
	/// paramType picks the stat, 1 for HP, 2 for attack and 3 for speed, matching the click
	/// handlers below.
	/// </summary>
	void Post(int paramType)
	{
		int unit_id = param.selected.ID;

		ApiConnector.GetInstance().AddConnection(new VehiclePowerUpConnection(transform, unit_id, paramType, OnUpgradeCallback));
	}

	public void OnClickUpgradeHP()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		Post(1);
	}

	public void OnClickUpgradeAttack()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		Post(2);
	}

	public void OnClickUpgradeSpeed()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");

		Post(3);
	}

	/// <summary>
	/// Runs when the connection finishes; the result argument is not read.
	/// </summary>
	public void OnUpgradeCallback(ResponseRoot.Result result)
	{
        // api処理終了後、パラメータ更新
		param.selected = PlayerData.Instance.GetUserUnitManager().FindVehicleByMasterID(param.selected.ID);

        // 表示を更新
		Initialize(param);

        // エフェクト表示
        this.CreateEffect(this.EffectTrans);
	}

	protected override void Start()
	{
		base.Start();
	}

	public void OnClickClose()
	{
		Hide(null);
	}

	/// <summary>
	/// If the base class returns no dialog, Initialize is skipped and nothing is shown with data.
	/// </summary>
	public static void ShowDialog(Transform _parent, DialogBase.OnDialogHide _onHide, Args args)
	{
		VehiclePowerUpDialog dialog = DialogBase.ShowDialog<VehiclePowerUpDialog>("Prefabs/UI/VehiclePowerUpDialog", _parent, _onHide);

		if (null == dialog)
		{
			return;
		}

		dialog.Initialize(args);
	}
}

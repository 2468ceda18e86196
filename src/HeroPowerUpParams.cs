/*
 * Shows one upgradable hero stat row. Initialize stores the hero, the click callback and the stat
 * this row represents, then calls UpdateView. UpdateView fills in the level, the stat value and
 * the upgrade cost from master data. It enables the upgrade button only when the stat is below the
 * level cap and the player has enough gold. Pressing the button only reports the row's ParamType
 * to the callback; the row changes only when UpdateView is called again.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeroPowerUpParams : MonoBehaviour {

	[System.Serializable] public enum ParamType { HP = 1, Attack, Defense, Critical, Recovery };

	[SerializeField] Button upgradeButton;
	[SerializeField] Text levelText;
	[SerializeField] Text paramText;
	[SerializeField] Text upgradeCostText;
	[SerializeField] GameObject gold;
	[SerializeField] GameObject levelMax;
	[SerializeField] GameObject shortage;

	public delegate void OnClickDelegate(ParamType type);
	OnClickDelegate OnClick    = null;
	/// <summary>
	/// Defaults to 0, which is no named member because HP starts at 1. Until Initialize sets it,
	/// UpdateView matches no case and shows level 0.
	/// </summary>
	ParamType type = new ParamType();

	const int MAX_LEVEL = 60;

	UnitContainer heroData;

	public void Initialize(UnitContainer hero,HeroPowerUpParams.OnClickDelegate onClick, ParamType type)
	{
		heroData = hero;
		upgradeButton.onClick.AddListener(OnClickUpGradeButton);
		this.OnClick = onClick;
		this.type = type;

		UpdateView(hero);
	}

	public void UpdateView(UnitContainer hero)
	{
		// Passing a different hero replaces the stored one, so one row can be reused across
		// heroes.
		if(heroData != hero)
		{
			heroData = hero;
		}

		HeroUnitRecord heroUnit   = heroData.UnitBaseRecord as HeroUnitRecord;
		UnitStatus     heroStatus = heroData.UnitStatus;

		Button button                      = upgradeButton;
		bool   enable                      = true;
		Color  upgradeButtonDisabledcolor  = button.colors.normalColor;

		int level    = 0;
		int cost     = 0;

		switch(type)
		{
		case ParamType.HP:
			level               = heroUnit._HpLevel;
			paramText.text      = heroStatus.HP.ToString();
			break;
		case ParamType.Attack:
			level               = heroUnit._AttackLevel;
			paramText.text      = heroStatus.AP.ToString();
			break;
		case ParamType.Defense:
			level               = heroUnit._DefenseLevel;
			// Defense is shown as text, looked up through the defense table's display-name id, not
			// as a number.
			int displayId       = PlayerData.Instance.GetMasterDataManager().GetMasterDefenseTable().Find(heroStatus.DP).display_name;
			paramText.text      = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(displayId);
			break;
		case ParamType.Critical:
			level               = heroUnit._CriticalLevel;
			paramText.text      = heroStatus.CP.ToString()+"％";
			break;
		case ParamType.Recovery:
			level               = heroUnit._HpRecoveryLevel;
			paramText.text      = heroStatus.HPRecoveryPerSec.ToString();
			break;
		}

		levelText.text = level.ToString() + "/" + MAX_LEVEL;

		MasterHeroLevelMagnificationTable table  = PlayerData.Instance.GetMasterDataManager().GetMasterHeroLevelMagnificationTable();
		// The cost row is keyed by hero ID and current level. It is looked up even at the cap,
		// where the cost text is hidden.
		MasterHeroLevelMagnificationRecord record = table.Find(heroData.ID, level);
		cost = record.cost;

		upgradeCostText.text = cost.ToString();

		int  haveGold = PlayerData.Instance.GetPlayer().GetHaveGold();
		if (level >= MAX_LEVEL)
		{
			enable = false;
			upgradeButtonDisabledcolor = button.colors.disabledColor;
		}
		// The enable check keeps the cap decision from being repeated. Example: level 10, cost 500
		// and gold 300 give a disabled button plus the shortage marker. Level 60 gives the max
		// marker and no shortage marker, whatever the gold.
		if (haveGold < cost && enable)
		{
			enable                     = false;
			upgradeButtonDisabledcolor = button.colors.disabledColor;
		}
		//コストの表示
		upgradeCostText.gameObject.SetActive(level < MAX_LEVEL);

		gold.SetActive(level < MAX_LEVEL);
		levelMax.SetActive(level >= MAX_LEVEL);
		shortage.SetActive((haveGold < cost && level < MAX_LEVEL));

		// The button image is tinted with the normal or disabled color from the button's own color
		// block, alongside switching the Button component on or off.
		button.image.color  = upgradeButtonDisabledcolor;
		button.enabled      = enable;
	}

	public void OnClickUpGradeButton()
	{
		if(OnClick != null)
		{
			OnClick(type);
		}
	}

}

/*
 * Fills a unit detail panel from a UnitContainer: name, level, HP, attack and move speed. Defense,
 * weapon and race labels are looked up first in their own master tables and then in the text
 * table. Rarity sprites are picked from a decoration atlas by name. Active and passive skills fall
 * back to "none" texts when their records are missing. ShowDialog opens the prefab and calls
 * Initialize with the icon's data, and both close paths go through the type's own Hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



/// <summary>
/// 仲魔詳細用ダイアログ.
/// </summary>
public class SummonDetailsDialog : DialogBase
{
	/// <summary>
	/// レアリティ星の最大個数.
	/// </summary>
	private const int RARITY_MAX = 6;

	/// <summary>
	/// OKボタンの座標x値.
	/// </summary>
	private const float OK_BUTTON_POS_X = -240.0f;


	/// <summary>
	/// 名前テキスト.
	/// </summary>
	[SerializeField]
	private Text m_NameText;

	/// <summary>
	/// アイコンレベルテキスト.
	/// </summary>
	[SerializeField]
	private Text m_IconLevelText;

	/// <summary>
	/// キャラクターレベルテキスト.
	/// </summary>
	[SerializeField]
	private Text levelText;

	/// <summary>
	/// HPテキスト.
	/// </summary>
	[SerializeField]
	private Text hpText;

	/// <summary>
	/// 属性種別テキスト.
	/// </summary>
	[SerializeField]
	private Text typeText;

	/// <summary>
	///  攻撃力テキスト.
	/// </summary>
	[SerializeField]
	private Text attackText;

	/// <summary>
	/// 種族テキスト.
	/// </summary>
	[SerializeField]
	private Text raceText;

	/// <summary>
	/// 防御力テキスト.
	/// </summary>
	[SerializeField]
	private Text defenseText;

	/// <summary>
	/// 移動速度テキスト.
	/// </summary>
	[SerializeField]
	private Text moveSpeedText;

	/// <summary>
	/// アイコン画像.
	/// </summary>
	[SerializeField]
	private Image iconImage;

	/// <summary>
	/// 召喚魔画像.
	/// </summary>
	[SerializeField]
	private Image summonImage;

	/// <summary>
	/// レアリティ星画像.
	/// </summary>
	[SerializeField]
	private Image rarityImage;

	/// <summary>
	/// アクティブ仲魔スキル名テキスト.
	/// </summary>
	[SerializeField]
	private Text activeNameText;

	/// <summary>
	/// アクティブ仲魔スキル説明テキスト.
	/// </summary>
	[SerializeField]
	private Text activeDescriptText;

	/// <summary>
	/// パッシブ仲魔スキル名テキスト.
	/// </summary>
	[SerializeField]
	private Text passiveNameText;

	/// <summary>
	/// パッシブ仲魔スキル説明テキスト.
	/// </summary>
	[SerializeField]
	private Text passiveDescriptText;


	/// <summary>
    /// ダイアログタイトルの表示・非表示を切り替える番号
	/// </summary>
	private readonly int TitleIdx = 0;

	/// <summary>
	/// 召喚魔データ.
	/// </summary>
	private UnitContainer m_BaseData;

	/// <summary>
    /// ダイアログタイトルの表示・非表示を切り替える番号
	/// </summary>
	private readonly int DataIdx = 1;

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="_baseData">Base data.</param>
	public void Initialize(UnitContainer _baseData)
	{
		// Null data only logs, leaving every field as the prefab had it.
		if (_baseData == null)
		{
			Debug.Log("アイコンデータがnullです");
			return;
		}
		MasterDataManager dataMaster = PlayerData.Instance.GetMasterDataManager();
		MasterTextTable textMaster = dataMaster.GetMasterTextTable();
		
		m_BaseData = _baseData;
        m_NameText.text = textMaster.GetText(m_BaseData.MasterUnitRecord.text_id);
        m_IconLevelText.text = "Lv" + m_BaseData.UnitBaseRecord._Level.ToString();
		levelText.text = m_BaseData.UnitBaseRecord._Level.ToString();
		hpText.text = m_BaseData.UnitStatus.MaxHP.ToString();
		attackText.text = m_BaseData.UnitStatus.AP.ToString();

		// The DP value is used as the defense table key. That record's display_name is an int text
		// ID, resolved on the next line.
		int resistTextID = dataMaster.GetMasterDefenseTable().Find(m_BaseData.UnitStatus.DP).display_name;
		defenseText.text = textMaster.GetText(resistTextID);
		
		// Weapon and race enums are cast to int to key their tables, following the same ID-to-text
		// route.
		int typeTextID = dataMaster.GetMasterWeaponTable().Find((int)m_BaseData.UnitStatus.WeaponType).display_name;
		typeText.text = textMaster.GetText(typeTextID);

		int raceTextID = dataMaster.GetMasterRaceTable().Find((int)m_BaseData.UnitStatus.RaceType).display_name;
		raceText.text = textMaster.GetText(raceTextID);

		moveSpeedText.text = m_BaseData.UnitStatus.MoveSpeedSecond.ToString();

		// The unit sprite is loaded by prefab name from the UnitIcon texture folder.
		summonImage.sprite = ReplacementResources.XLoad<Sprite>("Graphics/Texture/UI/UnitIcon/" + m_BaseData.UnitBaseRecord._UnitPrefabName, false);
		Sprite[] decorationSprite = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/unit_icon_decoration_atlas", false);
		// Sprite names are built from the rarity: rarity 3 picks "star_3_tn" for the icon and
		// "star_3_icon" for the rarity image. Array.Find yields null when no sprite has that name.
		iconImage.sprite = Array.Find(decorationSprite, sprite => sprite.name.Equals("star_" + m_BaseData.UnitBaseRecord._Rarity + "_tn"));
		rarityImage.sprite = Array.Find(decorationSprite, sprite => sprite.name.Equals("star_" + m_BaseData.UnitBaseRecord._Rarity + "_icon"));

		MasterActiveSkillTable skillActiveTable = dataMaster.GetMasterActiveSkillTable();
		MasterPassiveSkillTable skillPassiveTable = dataMaster.GetMasterPassiveSkillTable();

		// 仲魔アクティブスキル
		MasterActiveSkillRecord MageActiveRecord = skillActiveTable.Find(m_BaseData.UnitStatus.ActiveSkillID1);
		// Only ActiveSkillID1 is shown. A missing record gets the SKILLNAME_NONE and
		// SKILLDESCRIPTION_NONE texts.
		if (MageActiveRecord != null)
		{
			activeNameText.text = textMaster.GetText(MageActiveRecord.display_name);
			activeDescriptText.text = textMaster.GetText(MageActiveRecord.description);
		}
		else
		{
			//アクティブスキルが設定されてなければ"なし"と設定し描写しない
			activeNameText.text = textMaster.GetText("SKILLNAME_NONE");
			activeDescriptText.text = textMaster.GetText("SKILLDESCRIPTION_NONE");
		}


		// 仲魔パッシブスキル
		MasterPassiveSkillRecord MagePassiveRecord = skillPassiveTable.Find(m_BaseData.UnitStatus.PassiveSkillID);
		// Same fallback as the active skill, keyed by PassiveSkillID.
		if (MagePassiveRecord != null)
		{
			//パッシブスキルが設定されてれば名前と説明を設定
			passiveNameText.text = textMaster.GetText(MagePassiveRecord.display_name);
			passiveDescriptText.text = textMaster.GetText(MagePassiveRecord.description);
		}
		else
		{
			//パッシブスキルが設定されてなければ"なし"と設定し描写しない
			passiveNameText.text = textMaster.GetText("SKILLNAME_NONE");
			passiveDescriptText.text = textMaster.GetText("SKILLDESCRIPTION_NONE");
		}

		return;
	}
	/// <summary>
	/// ダイアログを閉じる.
	/// </summary>
	public void OnClickDone()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		Hide();
	}

	/// <summary>
	/// ダイアログを開く.
	/// </summary>
	public static new void ShowDialog(Transform _parent, OnDialogHide _onHide, UnitIconData _baseData)
	{
		// Opens with no animation. Initialize runs right away with the UnitContainer held by the
		// icon data.
		SummonDetailsDialog dialog = ShowDialog<SummonDetailsDialog>("Prefabs/UI/SummonDetailsDialog", _parent, _onHide, DialogAnimeType.None, null);
		if (null == dialog)
		{
			return;
		}

		dialog.Initialize(_baseData.Data);
	}

	/// <summary>
	/// ダイアログを閉じる.
	/// </summary>
	public new void Hide()
	{
		// This Hide hides the base member and always passes null to base.Hide, so OnClickDone and
		// callers through this type close with a null argument.
		base.Hide(null);
	}
}

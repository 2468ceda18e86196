/*
 * Fills a detail panel for one hero unit: its name, HP, attack and move speed with their levels,
 * its illustration, two active skills and one passive ability. Set reads the name through the unit
 * and text master tables, and it loads the sprite from a path built from the prefab name. With
 * null data the name, stats and sprite are cleared, but the level labels are still written and the
 * skill lookups are still called with null.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehiclePowerUpSelectedView : MonoBehaviour
{

	// 名前
	[SerializeField] private UnityEngine.UI.Text Name;
		
	// Life
	[SerializeField] private UnityEngine.UI.Text Life;
	[SerializeField] private UnityEngine.UI.Text Life_Level;
	
	// Attack
	[SerializeField] private UnityEngine.UI.Text Attack;
	[SerializeField] private UnityEngine.UI.Text Attack_Level;
	
	// Speed
	[SerializeField] private UnityEngine.UI.Text Speed;
	[SerializeField] private UnityEngine.UI.Text Speed_Level;
	
	// スキル名称
	[SerializeField] private UnityEngine.UI.Text SkillName_1;
	[SerializeField] private UnityEngine.UI.Text SkillName_2;
	
	// スキル説明
	[SerializeField] private UnityEngine.UI.Text SkillDesc_1;
	[SerializeField] private UnityEngine.UI.Text SkillDesc_2;
	
	// アビリティ
	[SerializeField] private UnityEngine.UI.Text AbilityName;
	[SerializeField] private UnityEngine.UI.Text AbilityDesc;

	// キャラクタ
	[SerializeField] private UnityEngine.UI.Image Chara;

	public void Set( UnitContainer data )
	{
		// Every shown value starts empty, so a null unit clears the panel instead of keeping the
		// previous unit's values.
		string ChaName = string.Empty;
		string chaLife = string.Empty;
		string life_LV_str = string.Empty;
		string chaAttack = string.Empty;
		string attack_LV_str = string.Empty;
		string chaSpeed = string.Empty;
		string speed_LV_str = string.Empty;
		Sprite sprite = null;

		MasterDataManager master_data = PlayerData.Instance.GetMasterDataManager();

		if( data != null ) {
			// The name takes two lookups: the unit table is searched by prefab name for a text id,
			// and the text table turns that id into a string.
			int chaara_text_id = master_data.GetMasterUnitTable().FindByName( data.UnitBaseRecord._UnitPrefabName ).text_id;
			ChaName = master_data.GetMasterTextTable().GetText(chaara_text_id);

			chaLife = data.UnitStatus.HP.ToString(); 
			chaAttack = data.UnitStatus.AP.ToString(); 
			chaSpeed = data.UnitStatus.MoveSpeedSecond.ToString();

			// The illustration path is a fixed folder followed by the prefab name, which is the
			// same key the name lookup uses.
			sprite = ResourceLoader.Load<Sprite>( "Graphics/Texture/UI/UnitIllust/" + data.UnitBaseRecord._UnitPrefabName );

			// The cast gives null for any other record type, and its level fields are read without
			// a check, so Set expects units whose base record is a HeroUnitRecord.
			HeroUnitRecord record = data.UnitBaseRecord as HeroUnitRecord;
			life_LV_str = record._HpLevel.ToString();
			attack_LV_str = record._AttackLevel.ToString();
			speed_LV_str = record._MoveSpeedLevel.ToString();
		}
		
		if (null != Name) { Name.text = ChaName; }

		if( null != Life ) { Life.text = chaLife; }
		if ( null != Attack ) { Attack.text = chaAttack; }
		if ( null != Speed ) { Speed.text = chaSpeed; }

		if ( null != Chara  ) { Chara.sprite = sprite; }

		// The cap shown is VehiclePowerUpDialog.MAX_LEVEL (60), for display only; a level over it is
		// still shown as is, for example "61/60".
		Life_Level.text    = string.Format ("{0}/{1}", life_LV_str, VehiclePowerUpDialog.MAX_LEVEL );
		// With null data the level string is empty, so each of these labels reads "/60".
		Attack_Level.text  = string.Format ("{0}/{1}", attack_LV_str, VehiclePowerUpDialog.MAX_LEVEL );
		Speed_Level.text   = string.Format ("{0}/{1}", speed_LV_str, VehiclePowerUpDialog.MAX_LEVEL );


		// Unlike Name, Life, Attack, Speed and Chara, these six Text fields and the three level
		// fields are written without a null check, so each must be assigned.
		SkillName_1.text = string.Empty;
		SkillDesc_1.text = string.Empty;
		SkillName_2.text = string.Empty;
		SkillDesc_2.text = string.Empty;
		
		AbilityName.text = string.Empty;
		AbilityDesc.text = string.Empty;

		// スキルとアビリティ
		Dictionary<string, string>  skill1  = UnitContainer.GetActiveSkill( data, 0 );
		// Indexes 0 and 1 select the two active skills. Each dictionary below is read by the keys
		// "name" and "description", so both keys must be present or the indexer throws
		// KeyNotFoundException.
		Dictionary<string, string>  skill2  = UnitContainer.GetActiveSkill( data, 1 );
		Dictionary<string, string>  ability = UnitContainer.GetPassiveSkill( data );

		MasterTextTable textTable = master_data.GetMasterTextTable();

		// The raw values go in first, and the checks below replace any null or empty one with the
		// text table's placeholder.
		SkillName_1.text = skill1["name"];
		SkillDesc_1.text = skill1["description"];
		SkillName_2.text = skill2["name"];
		SkillDesc_2.text = skill2["description"];
		AbilityName.text = ability["name"];
		AbilityDesc.text = ability["description"];
		
		// スキル名称なし
		if( string.IsNullOrEmpty( skill1["name"] ) ) {
			SkillName_1.text = textTable.GetText( "SKILLNAME_NONE" );
		}
		// スキル説明なし
		if( string.IsNullOrEmpty( skill1["description"] ) ) {
			SkillDesc_1.text = textTable.GetText( "SKILLDESCRIPTION_NONE" );
		}
		// スキル名称なし
		if( string.IsNullOrEmpty( skill2["name"] ) ){
			SkillName_2.text = textTable.GetText( "SKILLNAME_NONE" );
		}
		// スキル説明なし
		if( string.IsNullOrEmpty( skill2["description"] ) ){
			SkillDesc_2.text = textTable.GetText( "SKILLDESCRIPTION_NONE" );
		}
		// アビリティ名称なし
		if( string.IsNullOrEmpty( ability["name"] ) ) {
			// The ability uses the same placeholder keys as the skills, SKILLNAME_NONE and
			// SKILLDESCRIPTION_NONE.
			AbilityName.text = textTable.GetText( "SKILLNAME_NONE" );
		}
		// アビリティ説明なし
		if( string.IsNullOrEmpty( ability["description"] ) ) {
			AbilityDesc.text = textTable.GetText( "SKILLDESCRIPTION_NONE" );
		}
	}
}

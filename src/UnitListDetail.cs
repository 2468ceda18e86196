/*
 * Fills a detail panel for one unit. Set resolves the name, star sprite, job, race, defense label
 * and the active and passive skill texts through the master tables and the text table, fills in
 * level, HP and attack, and stores the unit. Update then loads the unit's illustration every frame
 * and hides the image when none is found.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UnitListDetail : MonoBehaviour
{
    //ユニットの名前
    [SerializeField] private Text unitName;

    //ユニットグラフィック
    [SerializeField] private Image charaImage  = null;

    //レアリティ
    [SerializeField] private Image rarityImage = null;

    //レベル
    [SerializeField] private Text level = null;

    //ヒットポイント
    [SerializeField] private Text hp = null;

    //ユニットアタック
    [SerializeField] private Text attack = null;

    //装甲DP
    [SerializeField] private Text defense = null;

    //職業
    [SerializeField] private Text job = null;

    //スキルのタイトル
    [SerializeField] private Text skillTitle = null;

    //スキル記述
    [SerializeField] private Text skillText = null;

    //種族
    [SerializeField] private Text race = null;

    //能力タイトル
    [SerializeField] private Text abilityTitle = null;

    //能力記述
    [SerializeField] private Text abilityText   = null;

    //データ
    private UnitContainer Data = null;

    //データ設定
    public void Set( UnitContainer data )
    {
        // Rarity must be 1 to 6; any other value makes the indexer below throw
        // KeyNotFoundException.
        Dictionary<int, string> RarityPath = new Dictionary<int, string>()
        {
            { 1, "star_1_icon" },
            { 2, "star_2_icon" },
            { 3, "star_3_icon" },
            { 4, "star_4_icon" },
            { 5, "star_5_icon" },
            { 6, "star_6_icon" }
        };

        //データ指定
        Data                    = data;

        //マスターデータ管理マネージャの取得
        MasterDataManager mm    = PlayerData.Instance.GetMasterDataManager();
        //テキストマスターデータ取得
        MasterTextTable text    = mm.GetMasterTextTable();
        //ユニット名テキスト設定
        unitName.text           = text.GetText( data.MasterUnitRecord.text_id );

        Sprite[] rarity = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/unit_icon_decoration_atlas");
        // Loads every sprite of the decoration atlas and picks the star by name.
        rarityImage.sprite = System.Array.Find<Sprite>(rarity, (sprite) => sprite.name.Equals(RarityPath[data.UnitStatus.Rarity]));

        // Weapon type, race and defense each go through a master table whose display_name is a
        // text id, so the labels shown are texts. The defense row is found by the DP value.
        int show_dispname = mm.GetMasterWeaponTable().Find((int)data.UnitStatus.WeaponType).display_name;
        job.text = text.GetText( show_dispname );

        //種族テキスト設定
        int r_dispname = mm.GetMasterRaceTable().Find( ( int )data.UnitStatus.RaceType ).display_name;
        race.text = text.GetText( r_dispname );

        //ステータス設定
        UnitStatus status   = data.UnitStatus;

	level.text = data.UnitStatus.Level.ToString();
	hp.text = status.HP.ToString();
	attack.text = status.AP.ToString();
	//防御力設定
	int defid = mm.GetMasterDefenseTable().Find( status.DP ).display_name;

	//防御テキスト作成
	defense.text = text.GetText( defid );

        //スキル
        Dictionary<string, string> activeSkill = UnitContainer.GetActiveSkill( Data, 0 );
        Dictionary<string, string> passiveSkill = UnitContainer.GetPassiveSkill( Data );

        //スキルタイトルテキスト設定
        skillTitle.text = activeSkill["name"];
        // Empty skill and ability fields, descriptions included, all fall back to the same none
        // text.
        if( string.IsNullOrEmpty( skillTitle.text ) )
        {
            skillTitle.text = text.GetText( "SKILLNAME_NONE" );
        }

        //スキル説明テキスト設定
        skillText.text = activeSkill["description"];
        if( string.IsNullOrEmpty( skillText.text ) )
        {
            skillText.text = text.GetText( "SKILLNAME_NONE" );
        }

        //能力タイトルテキスト設定
        abilityTitle.text = passiveSkill["name"];
        if( string.IsNullOrEmpty( abilityTitle.text ) )
        {
            abilityTitle.text = text.GetText( "SKILLNAME_NONE" );
        }

        //能力説明テキスト設定
        abilityText.text = passiveSkill["description"];
        if( string.IsNullOrEmpty( abilityText.text ) )
        {
            abilityText.text = text.GetText( "SKILLNAME_NONE" );
        }
    }

    private void Update()
    {
        // Nothing happens until Set has stored a unit.
        if( Data == null ) return;

        // Loaded every frame from the stored unit's prefab name; a missing illustration
        // deactivates the image object.
        Sprite sprite  = ReplacementResources.XLoad<Sprite>( "Graphics/Texture/UI/UnitIllust/" + Data.UnitBaseRecord._UnitPrefabName );

        bool flag = true;
        if( sprite == null ) flag = false;

        charaImage.sprite = sprite;
        charaImage.gameObject.SetActive( flag );
    }
}

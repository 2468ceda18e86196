/*
 * Shows the base unit of a level-up fusion with its current stats and a prediction of its stats
 * after fusion. Set stores the base and material containers, and SetInfo fills the name, the star
 * and both stat columns. The panels are then toggled by whether a base and a first material exist.
 * The predicted level is the base level plus a rarity-dependent gain per material from NextLevel,
 * capped at 100. The unit parameters record for that level supplies the predicted HP and attack,
 * and GetNextLevel reads the level back from the text.
 */
using UnityEngine;
using UnityEngine.UI;

//合成対象ユニットの情報表示
public class UnitInfoView : MonoBehaviour
{
    //未選択時の表示
    [SerializeField] private GameObject Select;

    //ベースユニット情報
    [SerializeField] private GameObject BaseInfo;

    //ステータス情報
    [SerializeField] private GameObject Info;

    //合成後の情報
    [SerializeField] private GameObject Next;

    //現在の値（レベル、HP、攻撃力）
    [SerializeField] private Text[] CurrentValues;

    //合成後の値（レベル、HP、攻撃力）
    [SerializeField] private Text[] NextValues;

    //ベースユニット
    private UnitContainer baseData;

    //素材ユニット
    private UnitContainer[] materialData;

    //合成後のレベルを取得
    public int GetNextLevel()
    {
        // Reads back the level that SetInfo wrote; int.Parse throws if the text is not an integer.
        return int.Parse( NextValues[0].text );
    }

    //合成後のレベル算出
    private int NextLevel( int rarity, int currentLevel, UnitContainer[] materialData )
    {
        int addLevel = 0;

        // Only materials at or up to three rarities below the base count, so rarityDiff runs from
        // 0 to -3. For example, base rarity 5 counts materials of rarity 5, 4, 3 and 2 and skips 1
        // and 6. Each counted material adds the record's levelup_level, or 10 when no record
        // exists for that difference.
        for( int i = 0; i < materialData.Length; i++ )
        {
            if( materialData[i] == null ) continue;

            //ベースよりレアリティが高い素材は対象外
            if( materialData[i].UnitStatus.Rarity > rarity ) continue;

            //ベースよりレアリティが4以上低い素材は対象外
            if( materialData[i].UnitStatus.Rarity < rarity - 3 ) continue;

            int levelUp = 10;

            MasterDataManager mm = PlayerData.Instance.GetMasterDataManager();
            MasterCompositionTable compositionTable = mm.GetMasterCompositionTable();

            //レアリティ差で上昇レベルを検索
            int materialRarity = materialData[i].UnitStatus.Rarity;
            int rarityDiff = materialRarity - rarity;
            MasterCompositionRecord compositionRecord = compositionTable.Find( rarityDiff );

            if( compositionRecord != null )
            {
                levelUp = compositionRecord.levelup_level;
            }

            addLevel += levelUp;
        }

        return currentLevel + addLevel;
    }

    //ステータス表示設定
    private void SetStatusView( UnitStatus status, UnitParametersRecord record )
    {
        //現在の値
        Text levelText  = CurrentValues[0];
        Text hpText     = CurrentValues[1];
        Text attackText = CurrentValues[2];

        levelText.text  = status.Level.ToString();
        hpText.text     = status.HP.ToString();
        attackText.text = status.AP.ToString();

        //合成後の値
        levelText  = NextValues[0];
        hpText     = NextValues[1];
        attackText = NextValues[2];

        levelText.text  = record._Level.ToString();
        hpText.text     = record._MaxHP.ToString();
        attackText.text = record._Attack.ToString();
    }

    //情報設定
    private void SetInfo()
    {
        Text nameText    = BaseInfo.transform.Find( "Name/Text" ).GetComponent<Text>();
        Image rarityImage = BaseInfo.transform.Find( "Name/Image" ).GetComponent<Image>();

        // The lookups above run before this check. With no base, the fields are left as they were,
        // and Set hides them.
        if( baseData == null ) return;

        //ユニット名
        int textId = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName( baseData.UnitBaseRecord._UnitPrefabName ).text_id;
        nameText.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText( textId );

        //レアリティ
        Sprite[] rarity = ReplacementResources.XLoadAll<Sprite>( "Graphics/Texture/UI/unit_icon_decoration_atlas" );
        // Rarity 4 selects the sprite named "star_4_icon"; if no sprite matches, the sprite is
        // left null.
        rarityImage.sprite = System.Array.Find<Sprite>( rarity, ( sprite ) => sprite.name.Equals( "star_" + baseData.UnitStatus.Rarity + "_icon" ) );

        //合成後のレベル（上限100）
        int nextLevel = baseData.UnitStatus.Level;
        // Materials count only when slot 0 is filled. Without them, the next values come from the
        // record at the current level.
        if( materialData[0] != null )
        {
            nextLevel = NextLevel( baseData.UnitStatus.Rarity, nextLevel, materialData );
            if( nextLevel > 100 )
            {
                nextLevel = 100;
            }
        }

        UnitParametersRecord record = SingletonMonoBehaviour<UnitParametersManager>.Instance.GetUnitParametersFromName( baseData.UnitBaseRecord._UnitPrefabName ).getParametersRecord( baseData.UnitStatus.Rarity, nextLevel );

        SetStatusView( baseData.UnitStatus, record );

        //素材があれば合成後の表示分だけ左に寄せる
        Vector3 infoPos = Info.transform.localPosition;
        if( materialData[0] != null )
        {
            // Example: Next at local x 150 puts Info at x -150.
            Info.transform.localPosition = new Vector3( -Next.transform.localPosition.x, infoPos.y, infoPos.z );
        }
        else
        {
            Info.transform.localPosition = new Vector3( 0.0f, infoPos.y, infoPos.z );
        }
    }

    //表示切り替え
    private void SetActive( bool active )
    {
        Select.SetActive( !active );
        BaseInfo.SetActive( active );
        Info.SetActive( active );
    }

    //合成後の表示切り替え
    private void SetNextInfoActive( bool active )
    {
        Next.SetActive( active );
    }

    //データ設定
    public void Set( UnitContainer baseData, UnitContainer[] materialData )
    {
        this.baseData     = baseData;
        this.materialData = materialData;

        SetInfo();
        SetActive( baseData != null );
        // materialData must be a non-null, non-empty array, even when baseData is null.
        SetNextInfoActive( this.materialData[0] != null );
    }
}

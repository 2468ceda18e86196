/*
 * A list item that shows one unit as an icon. Create instantiates the outer prefab, which carries
 * UnitIcon. Initialize then adds the inner icon prefab, caches its child parts by name, hooks the
 * button's click and long press to the OnClick and OnLongPress callbacks, and calls SetupView.
 * SetupView, which list code also reaches through Set, stores the UnitIconData, fills the sprites
 * and level text, and activates parts only for non-empty data. While Visible, Update tints
 * DoNotHave book entries gray every frame and shows the selection marker from the data's IsSelect
 * flag. Initialize must run before Set, Visible or SetPressEffectEnable, since these use the
 * cached parts.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

//ユニットのアイコン
public class UnitIcon : ListViewItem
{
    #region ---- define ----

    /// <summary>
    /// The inner icon prefab that Initialize instantiates under each UnitIcon; Create loads a
    /// different, outer prefab.
    /// </summary>
    private const string UNIT_ICON_PREFAB_PATH = "Prefabs/UI/LevelUpMixIcon";
    
    #endregion

    #region ---- member ----

    //ゲームオブジェクト
    private GameObject iconObj;
    //ボタン
    private Button button;
    //ロングプレス判定用ボタン。
    private LongPressButton longpressButton;
    //パネル
    private Image panelImage;
    //ユニット画像
    private Image unitImage; 
    //レアリティ
    private Image rarity;
    //武器画像
    private Image type;
    //レベル算出
    private Text level;
    //選択表示
    private GameObject selectObj;

    //データ
    private UnitIconData data;
    //表示フラグ
    private bool visible;
    //レベルテキスト。GCAlloc回避用。
    private StringBuilder levelText;
    //図鑑情報
    private UnitBookRecord book;

     #endregion

    #region ---- property ----

     //ユニット色
     private Color color 
     {
         get
         {
             // Only units whose book state is DoNotHave are tinted gray. Have, HaveOnce, any other
             // state and non-book units stay white.
             Color color = Color.white;
             
             if (book != null)
             {
                 switch (book.bookstate)
                 {
                     case BookState.DoNotHave:
                         color = Color.gray;
                         break;

                     case BookState.Have:
                         break;

                     case BookState.HaveOnce:
                         break;
                 }
             }

             return color; 
         }
     }

    public override bool IsEmpty()
    {
        if (data == null) return true;
        // Both the wrapper and its container must be present; an icon made with null data shows as
        // an empty slot.
        if (data.Data == null) return true;

        return false;
    }

    public override void Set( ListViewItemData newData )
    {
        // An argument that is not a UnitIconData casts to null, which SetupView treats as empty,
        // drawing only the blank panel.
        UnitIconData iconData = newData as UnitIconData;
        SetupView( iconData );
    }

    //表示フラグ
    public override bool Visible
    {
        get
        {
            return visible;
        }
        set
        {
            visible = value;
            // This only toggles the components. SetupView separately sets which child objects are
            // active, and both must be on for a part to show.
            panelImage.enabled = visible;
            unitImage.enabled = visible;
            rarity.enabled = visible;
            level.enabled = visible;
            type.enabled = visible;
            if (!visible) selectObj.SetActive(false);
            if (book != null)
            {
                // Book entries never show the level, which overrides the value just set above.
                level.enabled = false;
            }
        }
    }

    public override ListViewItemData Data
    {
        get { return data; }
    }

    //クリックイベント
    public Action<UnitIconData> OnClick
    {
        get;
        set;
    }

    public Action<UnitIconData> OnLongPress
    {
        get;
        set;
    }
    public void SetPressEffectEnable(bool enable)
    {
        // ColorBlock is a struct, so the modified copy must be written back for the change to take
        // effect.
        var colors = button.colors;
        colors.pressedColor = enable ? Color.gray : Color.white;
        button.colors = colors;
    }

    //サイズ設定
    public void SetSize( IconSizeType size )
    {
        RectTransform rectTransform = GetComponent<RectTransform>();

        float scale = 1.0f;
        Vector3 scaleFactor = Vector3.one;

        // Scaling is uniform: Small gives (0.8, 0.8, 0.8), and a size not listed here keeps 1.0.
        switch ( size )
        {
            case IconSizeType.Normal:
                scale = 1.0f;
                break;
            case IconSizeType.Midium:
                scale = 1.05f;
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

        scaleFactor *= scale;

        rectTransform.localScale = scaleFactor;
    }

    //選んだユニットフラグ
    private bool IsSelect 
    {
        // Dereferences data without a check; Update reaches this only after IsEmpty has returned
        // false.
        get { return data.IsSelect; }
        set { data.IsSelect = value; }
    }

    #endregion

    //ユニットの一致を調べる
    public bool Contains(UnitContainer data)
    {
        if ( data == null ) return false;
        if ( IsEmpty() ) return false;

        // All three must match: the base record, the ID and the serial ID.
        return
            this.data.Data.UnitBaseRecord == data.UnitBaseRecord &&
            this.data.Data.ID == data.ID &&
            this.data.Data.SerialID == data.SerialID;
    }

    private void Initialize(UnitIconData data)
    {
        GameObject obj                  = ResourceLoader.Load( UNIT_ICON_PREFAB_PATH ) as GameObject;
        iconObj                         = Instantiate( obj );
        // Copying the prefab name keeps the "(Clone)" suffix off the instance.
        iconObj.name                    = obj.name;
        iconObj.transform.SetParent( transform );
        iconObj.transform.localScale    = Vector3.one;
        iconObj.transform.localPosition = Vector3.zero;
        // Button and LongPressButton sit on the same "Button" child, and the other parts are
        // looked up by name under it, so the prefab must keep these names.
        button                          = iconObj.transform.FindChild( "Button" ).GetComponent<Button>();
        longpressButton                 = iconObj.transform.FindChild( "Button" ).GetComponent<LongPressButton>();
        panelImage                      = button.transform.FindChild( "Panel" ).GetComponent<Image>();
        unitImage                       = button.transform.FindChild( "UnitTexture" ).GetComponent<Image>();
        rarity                          = button.transform.FindChild( "Rarity" ).GetComponent<Image>();
        type                            = button.transform.FindChild( "Type" ).GetComponent<Image>();
        level                           = button.transform.FindChild( "LevelText" ).GetComponent<Text>();
        selectObj                       = button.transform.FindChild( "Select" ).gameObject;

        button.onClick.AddListener( OnClickEvent );
        longpressButton.onLongPress.AddListener(OnLongPressEvent);

        levelText = new StringBuilder();

        SetupView( data );
    }

    //クリックイベント
    private void OnClickEvent()
    {
        //外部からセットされたクリックイベントを呼ぶ
        if ( OnClick != null ) OnClick( data );
    }

    //ロングプレスイベント用メソッド。
    public void OnLongPressEvent()
    {
        // Passes the current data, which may be an empty wrapper.
        if(OnLongPress != null)OnLongPress(data);
    }

    //表示更新
    private void SetupView( UnitIconData newData )
    {
        //データを再設定
        data = newData;

        // This local shadows the field and is written to it only at the end. It stays null for
        // empty data or for a base record that is not a UnitBookRecord.
        UnitBookRecord book = null;

        //データが有効か？
        bool isData = !IsEmpty();

        ResourceLoader resourceLoader = SingletonMonoBehaviour<ResourceLoader>.Instance;
        AtlasManager atlasManager = resourceLoader.GetAtlasManager();

        //データがあれば有効な画面を表示
        if ( isData )
        {
            //ユニットグラフィック
            unitImage.sprite = ReplacementResources.XLoad<Sprite>( "Graphics/Texture/UI/UnitIcon/" + data.Data.UnitBaseRecord._UnitPrefabName );

            //パネル
            panelImage.sprite = atlasManager.GetUnitIconDecorationAtlas().GetPanelImg( data.Data.UnitStatus.Rarity);

            //レアリティ
            rarity.sprite = atlasManager.GetUnitIconDecorationAtlas().GetStarImg( data.Data.UnitStatus.Rarity );

            //武器
            type.sprite = atlasManager.GetUnitIconDecorationAtlas().GetWeaponTypeImg( data.Data.UnitStatus.WeaponType );

            //レベル算出
            levelText.Length = 0;
            // Setting Length to 0 above empties the reused builder; level 35 then yields "Lv35".
            levelText.Append("Lv");
            levelText.Append(data.Data.UnitStatus.Level);
            level.text = levelText.ToString();

            book = data.Data.UnitBaseRecord as UnitBookRecord;
        }
        else
        {
            //パネル
            panelImage.sprite = atlasManager.GetUnitIconDecorationAtlas().GetPanelImg( 0 );
        }

        bool flag = isData;
        // The unit picture is hidden when no sprite was loaded, even if the data is valid.
        if (unitImage.sprite == null) flag = false;

        this.book = book;
        unitImage.gameObject.SetActive( flag );
        // The panel is always active, so an empty slot still shows the rarity-0 frame.
        panelImage.gameObject.SetActive( true );
        rarity.gameObject.SetActive( isData );
        level.gameObject.SetActive( isData );
        type.gameObject.SetActive( isData );
    }

    private void Update()
    {
        // Runs every frame, but does nothing while Visible is false (its initial value) or while
        // the slot is empty.
        if ( !Visible ) return;
        if ( IsEmpty() ) return;

        Color color = this.color;

        unitImage.color = color; 
        panelImage.color = color;
        // Mirrors data.IsSelect, so a change made by UnitListView.NotifySelect appears on the next
        // frame.
        selectObj.SetActive( IsSelect );
    }

    #region 作成

    static public UnitIcon Create(Transform parent)
    {
        // Without a name, the instance takes the prefab's name.
        return Create(null, parent, null);
    }

    static public UnitIcon Create(Transform parent, UnitIconData data)
    {
        // Both short overloads pass a null name. The full overload needs the loaded prefab to
        // carry a UnitIcon component, because it calls Initialize on it before applying Normal
        // size.
        return Create(null, parent, data);
    }

    //作成
    static public UnitIcon Create(string objectName, Transform parent, UnitIconData data)
    {
        //プレハブをロード
        GameObject obj     = ReplacementResources.XLoad( "Prefabs/Common/UnitIcon" ) as GameObject;
        //プレハブ生成
        GameObject newObj  = Instantiate( obj );
        //リクエストが有るならリクエストしたゲームオブジェクトの名前にする
        if ( !string.IsNullOrEmpty( objectName ) ) newObj.name = objectName;
        //プレハブの名前を入れる
        else newObj.name = obj.name;
        //親のRectTransform取得
        RectTransform rootTransform = newObj.GetComponent<RectTransform>();
        
        //新規生成したゲームオブジェクトからUnitIconコンポーネントを取る
        UnitIcon icon = newObj.GetComponent<UnitIcon>();
        
        //親にアタッチ
        rootTransform.SetParent( parent );
        //ゼロ化
        rootTransform.anchoredPosition3D = Vector3.zero;
        //角度
        rootTransform.localRotation = Quaternion.identity;
        //アクティブ
        newObj.SetActive( true );

        //セットアップ
        icon.Initialize( data );
        //ボタンのサイズを指定
        icon.SetSize( IconSizeType.Normal );

        // Callers may resize afterwards; UnitListView sets Small.
        return icon;
    }

#endregion
}

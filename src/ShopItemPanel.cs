/*
 * Shows one shop entry. Create instantiates the ShopItemPanel prefab under a parent, resets its
 * transform and calls Initialize, which stores the data and runs UpdateView once. UpdateView
 * resolves the display name through the master table for the item type and fills the counts and
 * price. It chooses an item sprite or a unit icon based on the shop record's rarity, sets the
 * currency icon for non-premium shops and shows the ticket balance for gacha shops. A press passes
 * the stored data to the OnClick callback.
 */
using UnityEngine;
using UnityEngine.UI;
using api_json;


public class ShopItemPanel : MonoBehaviour
{
    [SerializeField]
    private Button button = null;
    [SerializeField]
    private  Image image = null;
    [SerializeField]
    private Text name = null;
    [SerializeField]
    private Text amount = null;
    [SerializeField]
    private Image itemImage = null;
    [SerializeField]
    private Text limit = null;
    [SerializeField]
    private Text remaining = null;
    [SerializeField]
    private Image currencyImage = null;
    [SerializeField]
    private Text price = null;

    [SerializeField]
    private GameObject unit = null;
    [SerializeField]
    private Image panelImage = null;
    [SerializeField]
    private Image unitImage = null;
    [SerializeField]
    private Image typeImage = null;
    [SerializeField]
    private Image rarityImage = null;
    [SerializeField]
    private Text level = null;

    [SerializeField]
    private GameObject ticket = null;
    [SerializeField]
    private Image ticketImage = null;
    [SerializeField]
    private Text ticketText = null;
    

    /// <summary>
    /// Only Initialize assigns this. UpdateView, SetUnitIcon and OnClickEvent all read it, so
    /// Initialize must run first.
    /// </summary>
    ShopItemPanelData data;
    UnitIconData unitData;

    public System.Action<ShopItemPanelData> OnClick
    {
        get;
        set;
    }

    public void Initialize(ShopItemPanelData data)
    {
        this.data = data;

        UpdateView();
    }

    private void UpdateView()
    {
        int textId = 0;
        // The title is looked up by name in the item, unit or gacha table to get its text id. Any
        // other type leaves textId at 0.
        switch (data.shopitemType)
        {
            case ShopItemType.Item:
                textId =  PlayerData.Instance.GetMasterDataManager().GetMasterItemTable().FindByName(data.title).text_id;
                break;

            case ShopItemType.Unit:
                textId = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(data.title).text_id;
                break;
            case ShopItemType.Gacha:
                textId = PlayerData.Instance.GetMasterDataManager().GetMasterGachaTable().FindByName(data.title).text_id;
                break;

        }
            

        this.name.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(textId);
        // For example, remaining 3 of remainingMax 5 shows "3/5". Premium entries hide both the
        // remaining and limit texts.
        remaining.text = string.Format("{0}/{1}", data.remaining, data.remainingMax);
        remaining.gameObject.SetActive(data.shopType != ShopType.Premium);
        limit.gameObject.SetActive(data.shopType != ShopType.Premium);
        amount.text = "×" + data.amount;
        // The "#,0" format adds group separators, so 12000 becomes "12,000" in a comma-grouping
        // culture. Premium entries replace this with the purchase singleton's product price
        // string.
        price.text = data.cost.ToString("#,0");

        if( data.shopType == ShopType.Premium)
        {
            price.text = SolranoPurchase.Instance.GetProductDetail(data.product_id).Price;
        }

        Sprite itemSprite = null;
        // Shared by the premium, currency and ticket lookups below. Each one loads the atlas only
        // if an earlier step has not already done so.
        Sprite[] itemAtlas = null;
        if ( data.shopType == ShopType.Random)
        {
            
            MasterShopRandomRecord record = PlayerData.Instance.GetMasterDataManager().GetMasterShopRandomTable().Find(data.item_id);
            // A positive rarity draws the entry as a unit icon. Otherwise an item sprite named
            // after the title is used, with "Ticket" appended for gacha items.
            if (record.rarity > 0)
            {
                SetUnitIcon(record.rarity, record.level);
            }
            else
            {
                string name = data.title;
                if (data.shopitemType == ShopItemType.Gacha)
                {
                    name += "Ticket";
                }
                itemSprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(name);
            }
        }
        else
            if ( data.shopType == ShopType.Premium)
            {
                if (itemAtlas == null)
                {
                    itemAtlas = ResourceLoader.LoadAll<Sprite>("Graphics/Texture/UI/item_atlas");
                }

                string name = data.title;
                // Premium entries search the item atlas for an exact name match and log an error
                // when none is found.
                itemSprite = System.Array.Find(itemAtlas, (Sprite sprite) => { return sprite.name.Equals(name); });

                if (itemSprite == null)
                {
                    Debug.LogError("itemSprite is Null name:" + name);
                }
            }
        else
        {
            MasterShopItemRecord record = PlayerData.Instance.GetMasterDataManager().GetMasterShopItemTable().Find(data.item_id);

            if (record.rarity > 0)
            {
                SetUnitIcon(record.rarity, record.level);
            }
            else
            {
                string name = data.title;
                if (data.shopitemType == ShopItemType.Gacha)
                {
                    name += "Ticket";
                }
                itemSprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(name);
            }
        }
        
        // When SetUnitIcon was used, itemSprite is still null here, and itemImage has already been
        // disabled.
        itemImage.sprite = itemSprite;
        itemSprite = null;

        //通貨
        int currency = 1;
        if (data.shopType != ShopType.Premium)
        {

            if (data.shopType == ShopType.Random)
            {
                currency = PlayerData.Instance.GetMasterDataManager().GetMasterShopRandomTable().Find(data.item_id).currency;
            }
            else
            {
                currency = PlayerData.Instance.GetMasterDataManager().GetMasterShopItemTable().Find(data.item_id).currency;
            }
            string name = PlayerData.Instance.GetMasterDataManager().GetMasterItemTable().Find(currency).name;

            if (itemAtlas == null)
            {
                itemAtlas = ResourceLoader.LoadAll<Sprite>("Graphics/Texture/UI/item_atlas");
            }
            itemSprite = System.Array.Find(itemAtlas, (Sprite sprite) => { return sprite.name.Equals(name); });

            if (itemSprite == null)
            {
                Sprite[] iconAtlas = ResourceLoader.LoadAll<Sprite>("Graphics/Texture/UI/icon_atlas");
                itemSprite = System.Array.Find(iconAtlas, (Sprite sprite) => { return sprite.name.Equals(name); });
            }

            currencyImage.sprite = itemSprite;
            itemSprite = null;
        }
        else
        {
            // プレミアムの場合座標調整
            float diff = price.gameObject.transform.localPosition.x - price.gameObject.transform.localPosition.x;
            price.gameObject.transform.localPosition = new Vector3(
                diff,
                price.gameObject.transform.localPosition.y,
                price.gameObject.transform.localPosition.z);
        }
        // Premium prices are shown without a currency icon.
        currencyImage.gameObject.SetActive(data.shopType != ShopType.Premium);

        // The ticket box appears only for gacha shops. It shows the title's ticket sprite and
        // GetHaveMoney() with group separators.
        ticket.SetActive(data.shopType == ShopType.Gacha);
        if (data.shopType == ShopType.Gacha)
        {
            
            if (itemAtlas == null)
            {
                itemAtlas = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/item_atlas", false);
            }
            ticketImage.sprite = System.Array.Find(itemAtlas, (Sprite sprite) => { return sprite.name.Equals( data.title + "Ticket"); });

            ticketText.text = data.GetHaveMoney().ToString("#,0");
        }
    }

    private void SetUnitIcon( int rarity ,int level )
    {
        // Switches the panel to unit mode by showing the unit group and disabling the plain item
        // image.
        unit.SetActive(true);
        itemImage.enabled = false;
        AtlasManager atlas = ResourceLoader.Instance.GetAtlasManager();

   
        // The unit record is found by title, while rarity and level come from the shop record. The
        // title must therefore name a unit for the weapon-type lookup to work.
        MasterUnitRecord record = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(data.title);

        panelImage.sprite = atlas.GetUnitIconDecorationAtlas().GetPanelImg(rarity);

        // The portrait path is built from the title, so a title "X" loads
        // Graphics/Texture/UI/UnitIcon/X.
        unitImage.sprite = ReplacementResources.XLoad<Sprite>("Graphics/Texture/UI/UnitIcon/" + data.title, false);

        rarityImage.sprite = atlas.GetUnitIconDecorationAtlas().GetStarImg(rarity);

        typeImage.sprite = atlas.GetUnitIconDecorationAtlas().GetWeaponTypeImg((WeaponType)record.weapon_type);


        // Level 10, for example, shows "Lv10".
        this.level.text = "Lv" + level.ToString();

    }

    /// <summary>
    /// Destroys the whole panel GameObject, not only this component.
    /// </summary>
    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    public void OnClickEvent()
    {
        if (this.OnClick != null)
        {
            OnClick(data);
        }
    }
    private void Update()
    {

    }

    public static ShopItemPanel Create(Transform parent, ShopItemPanelData data)
    {
        var prefab = ReplacementResources.XLoad("Prefabs/Common/ShopItemPanel", false ) as GameObject;
        var obj = Instantiate(prefab);
        // Removes the "(Clone)" suffix that Instantiate adds to the name.
        obj.name = prefab.name;

        RectTransform rt = obj.GetComponent<RectTransform>();
        ShopItemPanel node = obj.GetComponent<ShopItemPanel>();

        rt.SetParent(parent);
        rt.anchoredPosition3D = Vector3.zero;
        rt.localRotation = Quaternion.identity;
        rt.localScale = Vector3.one;

        obj.SetActive(true);

        node.Initialize(data);

        return node;
    }
}

/*
 * Asks the player to confirm a shop purchase and then carries it out. ShowDialog creates the
 * dialog and calls Initialize, which keeps the shop entry and draws its name, amount and either an
 * item sprite or a unit icon. On buy, GetNotBuyText checks the limits and currency. If the check
 * fails, this dialog hides and a warning opens. Otherwise ordinary entries are bought through a
 * ShopBuy request and premium entries through SolranoPurchase. On success, onHide is swapped so
 * that the completion dialog or the gacha effect dialog opens with the caller's original handler.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PurchaseConfirmDialog : DialogBase {

	[SerializeField]
    Image itemIcon;
	[SerializeField]
    Text  itemName;
	[SerializeField]
    Text amount;
	[SerializeField]
    GameObject unit;
	[SerializeField]
    Image panelImage;
	[SerializeField]
    Image unitImage;
	[SerializeField]
    Image typeImage;
	[SerializeField]
    Image rarityImage;
	[SerializeField]
    Text level;
	[SerializeField]
    Text confirmText;
	[SerializeField]
    Text buyText;
	[SerializeField]
    Text cancelText;

    private ShopItemPanelData shopData;

    private void Initialize(Args args)
    {
        // The stored entry is read later by SetUnitIcon, GetNotBuyText and OnClickBuy, so
        // Initialize has to run before any of them.
        shopData = args.shopItemData;

        int _amount = shopData.amount;
        // For shop item types outside the three cases, textID stays 0 and the name is looked up
        // with 0.
        int textID = 0;

        var masterDataManager = PlayerData.Instance.GetMasterDataManager();

        switch (shopData.shopitemType)
        {
            case ShopItemType.Item:
                // The entry's title is used as the lookup name in the master tables.
                textID = masterDataManager.GetMasterItemTable().FindByName(shopData.title).text_id;
                break;
            case ShopItemType.Unit:
                textID = masterDataManager.GetMasterUnitTable().FindByName(shopData.title).text_id;
                break;
            case ShopItemType.Gacha:
                textID = masterDataManager.GetMasterGachaTable().FindByName(shopData.title).text_id;
                break;
            default:
                break;
        }
        itemName.text = masterDataManager.GetMasterTextTable().GetText(textID);
        // The "#,0" format adds thousands separators, so an amount of 1500 shows as " × 1,500".
        amount.text = " × " + _amount.ToString("#,0");

        Sprite itemSprite = null;
        // The icon source depends on the shop type. Random and ordinary entries read rarity and
        // level from their own master shop table, while Premium entries find a sprite by name.
        if(shopData.shopType == ShopType.Random)
        {
            var randomTable = masterDataManager.GetMasterShopRandomTable();
            var record = randomTable.Find(shopData.item_id);

            // A positive rarity draws a unit icon and leaves itemSprite null. Zero or a negative
            // rarity uses a plain item sprite instead.
            if(record.rarity > 0)
            {
                SetUnitIcon(record.rarity, record.level);
            }
            else
            {
                string spriteName = shopData.title;
                if(shopData.shopitemType == ShopItemType.Gacha)
                {
                    // Gacha entries use the title with "Ticket" appended as their sprite name, so
                    // title X looks up "XTicket".
                    spriteName += "Ticket";
                }
                itemSprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(spriteName);
            }
        }
        else if (shopData.shopType == ShopType.Premium)
        {
            // Loads every sprite under the item atlas path and takes the first whose name matches
            // the title exactly. Array.Find returns null when there is no match, which is logged.
            var items_Atlas = ResourceLoader.LoadAll<Sprite>("Graphics/Texture/UI/item_atlas");
            string spriteName = shopData.title;
            itemSprite = System.Array.Find(items_Atlas, sprite => sprite.name.Equals(spriteName));
            if (itemSprite == null)
                Debug.LogError("itemSprite is Null name:" + spriteName);
        }
        else
        {
            var shopTable = masterDataManager.GetMasterShopItemTable();
            var record = shopTable.Find(shopData.item_id);
            
            if(record.rarity > 0)
            {
                SetUnitIcon(record.rarity, record.level);
            }
            else
            {
                string spriteName = shopData.title;
                if(shopData.shopitemType == ShopItemType.Gacha)
                {
                    spriteName += "Ticket";
                }
                itemSprite = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager().GetItemAtlas().GetImgbyString(spriteName);
            }
        }

        // In the unit icon case this assigns null, but SetUnitIcon has already disabled this
        // Image.
        itemIcon.sprite = itemSprite;

        //ガチャチケットの際はテキストを変更
        if (shopData.shopitemType == ShopItemType.Gacha)
        {
            confirmText.text = masterDataManager.GetMasterTextTable().GetText("DESCRIPTION_USE");
            buyText.text = masterDataManager.GetMasterTextTable().GetText("BUTTON_GACHAYES");
            cancelText.text = masterDataManager.GetMasterTextTable().GetText("BUTTON_GACHANO");
        }
    }

    private void SetUnitIcon(int rarity, int level)
    {
        // Turns on the unit icon group and hides the plain item icon so that only one of them
        // shows.
        unit.SetActive(true);
        itemIcon.enabled = false;

        var atlasManager = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager();
        // The weapon type comes from the unit record found by title, while rarity and level come
        // from the shop record passed in.
        var record = PlayerData.Instance.GetMasterDataManager().GetMasterUnitTable().FindByName(shopData.title);

        panelImage.sprite = atlasManager.GetUnitIconDecorationAtlas().GetPanelImg(rarity);
        unitImage.sprite = ReplacementResources.XLoad<Sprite>("Graphics/Texture/UI/UnitIcon/" + shopData.title, false);
        rarityImage.sprite = atlasManager.GetUnitIconDecorationAtlas().GetStarImg(rarity);
        typeImage.sprite = atlasManager.GetUnitIconDecorationAtlas().GetWeaponTypeImg((WeaponType)record.weapon_type);
        // this.level is the label field, and level is the parameter, so level 10 shows as "Lv10".
        this.level.text = "Lv" + level.ToString();
    }

    //購入できない場合のテキスト
    private string GetNotBuyText()
    {
        // An empty result means the purchase may go ahead. Each failed check overwrites the text,
        // so only the last failing reason in check order is shown.
        string notBuyText = string.Empty;

        // haveMoneyMasterId stays 0 for Premium entries, but the currency check that uses it skips
        // Premium.
        int haveMoneyMasterId = 0;
        int itemId = 0;
        int textID = 0;

        var playerData = PlayerData.Instance;
        var randomTable = playerData.GetMasterDataManager().GetMasterShopRandomTable();
        var shopTable = playerData.GetMasterDataManager().GetMasterShopItemTable();

        if (shopData.shopType == ShopType.Random)
        {
            haveMoneyMasterId = randomTable.Find(shopData.item_id).currency;
            itemId = randomTable.Find(shopData.item_id).shopitem_type_id;
        }
        else if (shopData.shopType == ShopType.Premium)
        {
            // For Premium entries the item ID comes from the payment table, found by store product
            // ID.
            itemId = playerData.GetMasterDataManager().GetMasterPaymentTable().FindByProductId(shopData.product_id).item_id;
        }
        else
        {
            haveMoneyMasterId = shopTable.Find(shopData.item_id).currency;
            itemId = shopTable.Find(shopData.item_id).shopitem_type_id;
        }

        switch (shopData.shopitemType)
        {
            case ShopItemType.Item:
                MasterItemRecord item = playerData.GetMasterDataManager().GetMasterItemTable().Find(itemId);
                int haveCount = playerData.GetUserItemData().GetItemCount(itemId);
                // The purchase is blocked if the owned count plus the amount would exceed
                // hard_limit. For example, with a limit of 99, 95 owned and 5 in the pack, the
                // total of 100 is over the limit.
                if (haveCount >= item.hard_limit || haveCount + shopData.amount > item.hard_limit)
                {
                    notBuyText = playerData.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_TOOMUCHITEM");
                    textID = item.text_id;
                    notBuyText = notBuyText.Replace("{X}", playerData.GetMasterDataManager().GetMasterTextTable().GetText(textID));
                }
                break;
            case ShopItemType.Unit:
            case ShopItemType.Gacha:
                // Units and gacha both add to the summon list, so either is blocked once the list
                // count reaches the player's summon limit.
                if (playerData.GetUserUnitManager().GetSummonList().Count >= playerData.GetPlayer().GetSummonLimit())
                {
                    notBuyText = playerData.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_FULLBOXNOMORE");
                }
                break;
            default:
                break;
        }
        // Once remaining reaches remainingMax, the purchase limit message replaces any item or box
        // message.
        if(shopData.remaining >= shopData.remainingMax)
        {
            notBuyText = playerData.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_LIMITEXCEED");
        }

        // Checked last, so a currency shortfall wins over every other reason. The currency's name
        // is filled into {X} from the item table entry for the currency ID.
        if (shopData.shopType != ShopType.Premium && shopData.cost > shopData.GetHaveMoney())
        {
            Debug.Log(shopData.cost);
            Debug.Log(shopData.GetHaveMoney());
            notBuyText = playerData.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_NOTENOUGHCURRENCY");
            textID = playerData.GetMasterDataManager().GetMasterItemTable().Find(haveMoneyMasterId).text_id;
            notBuyText = notBuyText.Replace("{X}", playerData.GetMasterDataManager().GetMasterTextTable().GetText(textID));
        }
        return notBuyText;
    }

    public void OnClickBuy()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);

        string notBuyText = GetNotBuyText();
        Debug.Log(notBuyText);

        // This dialog hides first, and the warning opens under the parent. The warning's close
        // callback does nothing further.
        if (!string.IsNullOrEmpty(notBuyText))
        {
            Hide();

            var playerData = PlayerData.Instance;
            WarningDialog.Args warningArgs = new WarningDialog.Args(playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, notBuyText, false);
            WarningDialog.ShowDialog(transform.parent, (result) => { }, warningArgs, DialogAnimeType.None);
        }
        else
        {
            int shopType = (int)shopData.shopType;
            int itemId = shopData.item_id;

            if (shopData.shopType != ShopType.Premium)
            {
                NetworkHelper.ApiConnection.OnCompleteDelegate OnComplete = null;
                // Inside the non-premium branch, gacha shop entries get a callback that also
                // collects the units obtained.
                if (shopData.shopType != ShopType.Gacha)
                {
                    OnComplete = (NetworkHelper.ResponseRoot.Result result) =>
                    {
                        var res = result as NetworkHelper.ShopBuy.Result;

                        // Rブロック更新
                        var dlg = DialogBase.GetInstance<ShopDialog>();
                        // Refreshes the open shop dialog with the lists returned by the server.
                        dlg.SetShopItem(res.rnd, res.etc, res.mag, res.limit);

                        Hide();

                        // The caller's handler is captured before onHide is replaced, so the
                        // completion dialog receives the original handler rather than the
                        // replacement.
                        var _onHide = onHide;

                        //購入完了ダイアログ表示
                        onHide = (DialogResult dialogResult) =>
                        {
                            PurchaseCompletionDialog.ShowDialog(transform.parent, _onHide);
                        };
                    };
                }
                else
                {
                    OnComplete = (NetworkHelper.ResponseRoot.Result result) =>
                    {
                        var res = result as NetworkHelper.ShopBuy.Result;

                        // Rブロック更新
                        var dlg = DialogBase.GetInstance<ShopDialog>();
                        dlg.SetShopItem(res.rnd, res.etc, res.mag, res.limit);
                        UserUnitManager userUnitmanager = PlayerData.Instance.GetUserUnitManager();

                        //取得したユニットの情報を格納する
                        System.Collections.Generic.List<UnitContainer> unitContainer = new System.Collections.Generic.List<UnitContainer>();
                        // Each serial ID in res.s is resolved to a local unit. IDs that are not
                        // found are skipped, so the array can be shorter than res.s.
                        for (int i = 0; i < res.s.Length; i++)
                        {
                            UnitContainer container = userUnitmanager.FindUnitBySerialID(res.s[i]);

                            //処理が走るケースが存在しないが、念のためnull時の処理を記述
                            if (container == null)
                            {
                                continue;
                            }
                            unitContainer.Add(container);
                        }

                        Hide();

                        var _onHide = onHide;

                        onHide = (DialogResult dialogResult) =>
                        {
                            // The BGM volume is read when the effect dialog opens, not when the
                            // response arrives.
                            float bgmVolume = SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume;
                            GachaGetEffectDialog.Args args = new GachaGetEffectDialog.Args(shopData, unitContainer.ToArray(), 0, bgmVolume);
                            GachaGetEffectDialog.ShowDialog(transform.parent, _onHide, args);
                        };
                    };
                }

                // Both non-premium callbacks go through the same request, carrying the shop type
                // as an int, the item ID and the tutorial state popped at send time.
                ApiConnector.Instance.AddConnection(new NetworkHelper.ShopBuyConnection(transform, OnComplete, shopType, itemId, TutorialManager.PopTutorialState()));
            }
            else
            {
                string productId = shopData.product_id;

                Debug.Log("選択された商品 : " + productId);

                // On success, this follows the same hide-then-completion sequence as ordinary
                // purchases. On failure, this dialog stays open until the failure warning is
                // closed, and closing it hides this dialog.
                SolranoPurchase.PurchaseCallback callback = new SolranoPurchase.PurchaseCallback((success, productID) => {
                    if (success)
                    {
                        Debug.Log("購入完了");

                        Hide();

                        var _onHide = onHide;

                        onHide = (DialogResult dialogResult) =>
                        {
                            PurchaseCompletionDialog.ShowDialog(transform.parent, _onHide);
                        };
                    }
                    else
                    {
                        string messageText = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("DESCRIPTION_FAILTOBUY");
                        var playerData = PlayerData.Instance;
                        WarningDialog.Args warningArgs = new WarningDialog.Args(playerData.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, messageText, false);
                        WarningDialog.ShowDialog(transform.parent, (result) => { Hide(); }, warningArgs, DialogAnimeType.None);
                    }
                });

                // The purchase runs as a coroutine on this component, so it depends on this
                // GameObject staying active until it completes.
                StartCoroutine(Purchase(productId, transform, callback));
            }
        }
    }

    IEnumerator Purchase(string productId, Transform parent, SolranoPurchase.PurchaseCallback callback)
    {
        yield return SolranoPurchase.Instance.Purchase(productId, parent, callback);
    }

    public void OnClickCancel()
    {
        AudioPlayer.PlaySe2D("SFX_button_push", "Se2D", null);

        // Cancel hides the dialog with onHide unchanged, so the caller's handler runs as given.
        Hide();
    }

    public static void ShowDialog(Transform _parent, OnDialogHide _onHide, Args args)
	{
        var _dialog = ShowDialog<PurchaseConfirmDialog>("Prefabs/UI/PurchaseConfirmDialog", _parent, _onHide);
		if(null == _dialog) return;
        // Initialize runs only when the dialog was actually created.
        _dialog.Initialize(args);
	}
    
    public class Args
    {
        public ShopItemPanelData shopItemData;
        public Args(ShopItemPanelData shopItemData)
        {
            this.shopItemData = shopItemData;
        }
    }
}

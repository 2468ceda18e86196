/*
 * Shows the units drawn by a gacha purchase and offers to buy again. Initialize stores the Args,
 * spawns the result background and chooses the tutorial or normal buttons. It then fills the name,
 * weapon type, illustration and star widgets from the units, plus the icon of the shop item's
 * currency. OnOnceMoreClick counts the attempt and checks GetNotBuyText. If a reason comes back it
 * shows a warning; otherwise it sends a buy request whose completion hides this dialog and reopens
 * GachaGetEffectDialog with the new units. OnBackClick restores the BGM volume saved before the
 * reveal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaGetResultDialog : DialogBase
{
	/// <summary>
	/// Same values as GachaGetEffectDialog.EffectType; only Effect_result_bg is used here.
	/// </summary>
	public enum EffectType
	{
		None,
		Effect_gacha_bg,
		Effect_gacha,
		Effect_gacha_open,
		Effect_gacha_open_rarity,
		Effect_result_bg
	}

	public class Args
	{
		public ShopItemPanelData shopItemData;

		public UnitContainer[] unitContainer;

		public int count;

		public float bgm;

		public Args(ShopItemPanelData shopItemData, UnitContainer[] unitContainer, int count, float bgm)
		{
			this.shopItemData = shopItemData;
			this.unitContainer = unitContainer;
			this.count = count;
			this.bgm = bgm;
		}
	}

	[SerializeField]
	private GameObject result;

	[SerializeField]
	private Transform effectParent;

	/// <summary>
	/// This field hides the inherited name member, which is why Initialize writes this.name.text.
	/// </summary>
	[SerializeField]
	private Text name;

	[SerializeField]
	private Image type;

	[SerializeField]
	private Image chara;

	[SerializeField]
	private Image rarity;

	[SerializeField]
	private Image gachaTicket;

	[SerializeField]
	private GameObject normalOK;

	[SerializeField]
	private GameObject normalOneMore;

	[SerializeField]
	private GameObject tutorialOK;

	private ShopItemPanelData shopItemData;

	private UnitContainer[] unitContainer;

	/// <summary>
	/// Purchases made in this chain of reveals; it travels between the two dialogs and is added to
	/// remaining in GetNotBuyText.
	/// </summary>
	private int continueCount;

	/// <summary>
	/// BGM volume from before the gacha lowered it, restored by OnBackClick.
	/// </summary>
	private float bgmVolume;

	private void Initialize(Args args)
	{
		shopItemData = args.shopItemData;
		unitContainer = args.unitContainer;
		continueCount = args.count;
		bgmVolume = args.bgm;
		ActiveEffect(effectParent, EffectType.Effect_result_bg, active: true);
		// Tutorial mode shows only the tutorial OK button, which hides the buy-again option.
		if (null != SingletonMonoBehaviour<TutorialManager>.Instance && SingletonMonoBehaviour<TutorialManager>.Instance.IsPlayTutorial)
		{
			tutorialOK.SetActive(value: true);
			normalOK.SetActive(value: false);
			normalOneMore.SetActive(value: false);
		}
		else
		{
			tutorialOK.SetActive(value: false);
			normalOK.SetActive(value: true);
			normalOneMore.SetActive(value: true);
		}
		AtlasManager atlasManager = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAtlasManager();
		// Each pass overwrites the same four widgets, so with several units the last unit is what
		// remains shown; an empty array leaves them untouched.
		for (int i = 0; i < unitContainer.Length; i++)
		{
			UnitContainer unit = this.unitContainer[i];
			this.name.text = PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText(unit.MasterUnitRecord.text_id);
			type.sprite = atlasManager.GetUnitIconDecorationAtlas().GetWeaponTypeImg(unit.UnitStatus.WeaponType);
			chara.sprite = ReplacementResources.XLoad<Sprite>("Graphics/Texture/UI/UnitIllust/" + unit.UnitBaseRecord._UnitPrefabName);
			rarity.sprite = atlasManager.GetUnitIconDecorationAtlas().GetStarImg(unit.UnitStatus.Rarity);
		}
		Sprite[] sprites = null;
		// The ticket icon is the item_atlas sprite whose name equals the name of the item the shop
		// item charges in; if none matches, the sprite is null.
		sprites = ReplacementResources.XLoadAll<Sprite>("Graphics/Texture/UI/item_atlas");
		int currency = PlayerData.Instance.GetMasterDataManager().GetMasterShopItemTable().Find(shopItemData.item_id).currency;
		// This local shadows the Text field, and the lambda below captures this string.
		string name = PlayerData.Instance.GetMasterDataManager().GetMasterItemTable().Find(currency).name;
		gachaTicket.sprite = Array.Find(sprites, (Sprite sprite) => sprite.name.Equals(name));
	}

	/// <summary>
	/// Returns an empty string when another purchase is allowed, otherwise the message for the
	/// blocking reason. Later checks overwrite earlier ones, so precedence runs currency, then
	/// purchase limit, then full unit box. Example: remaining 9, continueCount 1 and remainingMax
	/// 10 gives 10 &gt;= 10, so the limit message is returned unless money is also short.
	/// </summary>
	private string GetNotBuyText()
	{
		PlayerData instance = PlayerData.Instance;
		MasterDataManager masterDataManager = instance.GetMasterDataManager();
		string empty = string.Empty;
		int num = 0;
		// The box counts as full once the summon list reaches the player's summon limit.
		if (instance.GetUserUnitManager().GetSummonList().Count >= instance.GetPlayer().GetSummonLimit())
		{
			int shopitem_type_id = masterDataManager.GetMasterShopItemTable().Find(this.shopItemData.item_id).shopitem_type_id;
			empty = masterDataManager.GetMasterTextTable().GetText("DESCRIPTION_FULLBOXNOMORE");
		}
		if (this.shopItemData.remaining + continueCount >= this.shopItemData.remainingMax)
		{
			empty = masterDataManager.GetMasterTextTable().GetText("DESCRIPTION_LIMITEXCEED");
		}
		if (this.shopItemData.cost > this.shopItemData.GetHaveMoney())
		{
			string text = masterDataManager.GetMasterTextTable().GetText("DESCRIPTION_NOTENOUGHCURRENCY");
			int currency = masterDataManager.GetMasterShopItemTable().Find(this.shopItemData.item_id).currency;
			num = masterDataManager.GetMasterItemTable().Find(currency).text_id;
			// The {X} placeholder is replaced with the display text of the currency item.
			empty = text.Replace("{X}", masterDataManager.GetMasterTextTable().GetText(num));
		}
		return empty;
	}

	public void OnOnceMoreClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// Incremented before the check, so the limit test already counts the purchase being
		// attempted.
		continueCount++;
		string notBuyText = GetNotBuyText();
		Debug.Log(notBuyText);
		if (!string.IsNullOrEmpty(notBuyText))
		{
			// The warning is placed under the result object's Canvas child, and its empty hide
			// callback leaves this dialog open.
			Transform parent = result.transform.FindChild("Canvas");
			WarningDialog.Args args = new WarningDialog.Args(PlayerData.Instance.GetMasterDataManager().GetMasterTextTable().GetText("BUTTON_OK"), string.Empty, notBuyText, false);
			WarningDialog.ShowDialog(parent, delegate
			{
			}, args, DialogAnimeType.None);
		}
		else
		{
			int shopType = (int)this.shopItemData.shopType;
			int item_id = this.shopItemData.item_id;
			// On success, refreshes the shop dialog's item state from the response. It then maps
			// the returned serial ids to owned units, skipping ids that are not found.
			NetworkHelper.ApiConnection.OnCompleteDelegate onComplete = delegate(NetworkHelper.ResponseRoot.Result result)
			{
				NetworkHelper.ShopBuy.Result result2 = result as NetworkHelper.ShopBuy.Result;
				DialogBase.GetInstance<ShopDialog>().SetShopItem(result2.rnd, result2.etc, result2.mag, result2.limit);
				UserUnitManager userUnitManager = PlayerData.Instance.GetUserUnitManager();
				List<UnitContainer> list = new List<UnitContainer>();
				for (int i = 0; i < result2.s.Length; i++)
				{
					UnitContainer unitContainer = userUnitManager.FindUnitBySerialID(result2.s[i]);
					if (unitContainer != null)
					{
						list.Add(unitContainer);
					}
				}
				Hide();
				// Same callback chaining as GachaGetEffectDialog.Result: the original hide
				// callback is passed on to the next effect dialog.
				OnDialogHide onhide = onHide;
				onHide = delegate
				{
					GachaGetEffectDialog.Args args2 = new GachaGetEffectDialog.Args(shopItemData, list.ToArray(), continueCount, bgmVolume);
					GachaGetEffectDialog.ShowDialog(base.transform.parent, onhide, args2);
				};
			};
			ApiConnector instance = ApiConnector.Instance;
			instance.AddConnection(new NetworkHelper.ShopBuyConnection(base.transform, onComplete, shopType, item_id, TutorialManager.PopTutorialState()));
		}
	}

	public void OnBackClick()
	{
		AudioPlayer.PlaySe2D("SFX_button_push", "Se2D");
		// Restores the volume before hiding; the buy-again path does not restore it, so the
		// lowered volume carries into the next reveal.
		SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume = bgmVolume;
		Hide();
	}

	private void LoadEffect(Transform parent, EffectType type)
	{
		AssetBundleLoader assetBundleLoader = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAssetBundleLoader();
		GameObject gameObject = ResourceLoader.Load("Prefabs/Effects/" + type) as GameObject;
		if ((bool)gameObject)
		{
			GameObject gameObject2 = GameObject.Instantiate(gameObject);
			gameObject2.name = gameObject.name;
			gameObject2.transform.SetParent(parent, worldPositionStays: true);
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localRotation = Quaternion.identity;
			gameObject2.transform.localScale = Vector3.one;
			gameObject2.SetActive(value: true);
		}
	}

	private void RemoveEffect(Transform parent, EffectType type)
	{
		Transform transform = parent.FindChild(type.ToString());
		if (!(transform == null))
		{
			GameObject gameObject = transform.gameObject;
			if ((bool)gameObject)
			{
				UnityEngine.Object.Destroy(gameObject);
				gameObject = null;
			}
		}
	}

	private void ActiveEffect(Transform parent, EffectType type, bool active)
	{
		// Zero is EffectType.None, which is ignored.
		if (type != 0)
		{
			if (active)
			{
				LoadEffect(parent, type);
			}
			else
			{
				RemoveEffect(parent, type);
			}
		}
	}

	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, Args args)
	{
		// Uses the overload without an animation type, unlike the effect dialog.
		GachaGetResultDialog gachaGetResultDialog = ShowDialog<GachaGetResultDialog>("Prefabs/UI/GachaGetResultDialog", _parent, _onHide);
		if (!(null == gachaGetResultDialog))
		{
			gachaGetResultDialog.Initialize(args);
		}
	}
}

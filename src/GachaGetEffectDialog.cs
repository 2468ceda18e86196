/*
 * Plays the gacha reveal animation and then hands off to the result dialog. ShowDialog creates the
 * dialog and calls Initialize, which stores the Args, spawns the background and idle effects,
 * shows the open button and caps the BGM volume. OnGachaOpenClick swaps the idle effect for an
 * opening effect and loads each drawn unit's animation into it. It picks the rarity variant when
 * any unit reaches the threshold. Update watches for the opening effect object to disappear, or
 * OnSkipClick cuts it short. Either way Result hides this dialog and wraps the hide callback so
 * GachaGetResultDialog opens with the same data.
 */
using UnityEngine;

public class GachaGetEffectDialog : DialogBase
{
	/// <summary>
	/// Rarity at or above which the opening uses Effect_gacha_open_rarity; for example, one
	/// rarity-4 unit among three rarity-3 units is enough.
	/// </summary>
	private const int GACHA_RARITY = 4;

	/// <summary>
	/// Ceiling for the BGM volume while the reveal runs; a volume already at or below it is left
	/// unchanged.
	/// </summary>
	private const float BGM_VOLUME = 0.2f;

	[SerializeField]
	private Transform effectParent;

	[SerializeField]
	private GameObject gachaOpen;

	[SerializeField]
	private GameObject skip;

	private ShopItemPanelData shopItemData;

	private UnitContainer[] unitContainer;

	/// <summary>
	/// Update and OnSkipClick act only while this holds one of the two opening effects.
	/// </summary>
	private EffectType currentEffect = EffectType.None;

	/// <summary>
	/// continueCount and bgmVolume are only stored here and passed unchanged to the result dialog.
	/// </summary>
	private int continueCount;

	private float bgmVolume;

	/// <summary>
	/// Each value's name is also the prefab file name under Prefabs/Effects. LoadEffect copies the
	/// prefab name to the instance, so FindEffect can search children by ToString.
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

	private void Initialize(Args args)
	{
		shopItemData = args.shopItemData;
		unitContainer = args.unitContainer;
		continueCount = args.count;
		bgmVolume = args.bgm;
		currentEffect = EffectType.Effect_gacha;
		// The background is spawned outside currentEffect, so later swaps of currentEffect do not
		// remove it.
		ActiveEffect(effectParent, EffectType.Effect_gacha_bg, active: true);
		ActiveEffect(effectParent, currentEffect, active: true);
		gachaOpen.SetActive(value: true);
		// The volume is only ever lowered here; the volume from before the gacha arrives in
		// args.bgm and is restored by the result dialog's back button.
		if (SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume > BGM_VOLUME)
		{
			SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume = BGM_VOLUME;
		}
	}

	private void Update()
	{
		// A null lookup means the opening effect object no longer exists under effectParent, which
		// is taken as the end of the animation.
		if ((currentEffect == EffectType.Effect_gacha_open || currentEffect == EffectType.Effect_gacha_open_rarity) && FindEffect(effectParent, currentEffect) == null)
		{
			Result();
		}
	}

	private void Result()
	{
		ActiveEffect(effectParent, currentEffect, active: false);
		// Resetting to None stops Update from calling Result again on the next frame.
		currentEffect = EffectType.None;
		skip.SetActive(value: false);
		Hide();
		// The current hide callback is captured before onHide is replaced, so it is handed to the
		// result dialog instead of running now.
		OnDialogHide onhide = onHide;
		onHide = delegate
		{
			GachaGetResultDialog.Args args = new GachaGetResultDialog.Args(shopItemData, unitContainer, continueCount, bgmVolume);
			GachaGetResultDialog.ShowDialog(base.transform.parent, onhide, args);
		};
	}

	public void OnGachaOpenClick()
	{
		AudioPlayer.PlaySe2D("SFX_skill_harp", "Se2D");
		gachaOpen.SetActive(value: false);
		// The idle effect must be removed while currentEffect still names it; after the
		// reassignment below, it could no longer be found.
		ActiveEffect(effectParent, currentEffect, active: false);
		currentEffect = EffectType.Effect_gacha_open;
		for (int i = 0; i < unitContainer.Length; i++)
		{
			if (unitContainer[i].UnitStatus.Rarity >= GACHA_RARITY)
			{
				currentEffect = EffectType.Effect_gacha_open_rarity;
				break;
			}
		}
		ActiveEffect(effectParent, currentEffect, active: true);
		skip.SetActive(value: true);
		// Unit animations are parented under the Gacha_Open/Unit child of the opening effect that
		// was just spawned.
		Transform transform = FindEffect(effectParent, currentEffect).Find("Gacha_Open/Unit");
		for (int j = 0; j < unitContainer.Length; j++)
		{
			LoadUnit(transform, unitContainer[j].UnitBaseRecord._UnitPrefabName);
		}
	}

	public void OnSkipClick()
	{
		// Clicks before opening or after Result are ignored, which also keeps Result from running
		// twice.
		if (currentEffect == EffectType.Effect_gacha_open || currentEffect == EffectType.Effect_gacha_open_rarity)
		{
			AudioPlayer.StopSe2D("Se2D");
			Result();
		}
	}

	/// <summary>
	/// Instantiates the unit's Spine prefab, resets its local transform and moves it to the Fade
	/// sorting layer, then sets its animation to "Move". A prefab that fails to load is skipped.
	/// </summary>
	private void LoadUnit(Transform parent, string name)
	{
		AssetBundleLoader assetBundleLoader = SingletonMonoBehaviour<ResourceLoader>.Instance.GetAssetBundleLoader();
		GameObject gameObject = ResourceLoader.Load("Prefabs/Spine/Unit/" + name) as GameObject;
		if ((bool)gameObject)
		{
			GameObject gameObject2 = GameObject.Instantiate(gameObject);
			gameObject2.name = gameObject.name;
			// The local position, rotation and scale are reset right after, so the instance sits
			// at the parent's origin regardless of worldPositionStays.
			gameObject2.transform.SetParent(parent, worldPositionStays: true);
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localRotation = Quaternion.identity;
			gameObject2.transform.localScale = Vector3.one;
			gameObject2.SetActive(value: true);
			GameUtility.SetSortingLayer(gameObject2, SortingLayerType.Fade);
			SkeletonAnimation component = gameObject2.GetComponent<SkeletonAnimation>();
			component.AnimationName = "Move";
		}
	}

	/// <summary>
	/// Returns the first direct child whose name matches the enum value, or null.
	/// </summary>
	private Transform FindEffect(Transform parent, EffectType type)
	{
		return parent.FindChild(type.ToString());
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

	/// <summary>
	/// Destroy is deferred to the end of the frame, so a FindEffect in the same frame can still see
	/// the object.
	/// </summary>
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

	/// <summary>
	/// Routes to LoadEffect or RemoveEffect; None is ignored in both directions.
	/// </summary>
	private void ActiveEffect(Transform parent, EffectType type, bool active)
	{
		if (type != EffectType.None)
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

	/// <summary>
	/// Opens with no animation and initializes only when the dialog was created.
	/// </summary>
	public static void ShowDialog(Transform _parent, OnDialogHide _onHide, Args args)
	{
		GachaGetEffectDialog gachaGetEffectDialog = ShowDialog<GachaGetEffectDialog>("Prefabs/UI/GachaGetEffectDialog", _parent, _onHide, DialogAnimeType.None);
		if (!(null == gachaGetEffectDialog))
		{
			gachaGetEffectDialog.Initialize(args);
		}
	}
}

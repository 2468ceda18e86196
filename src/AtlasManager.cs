using UnityEngine;
using System.Collections.Generic;
using System;
/// <summary>
/// アトラス管理.
/// </summary>
public class AtlasManager : SingletonMonoBehaviour<AtlasManager>
{

    //=============================================================
    //private:
    //=============================================================
    DialogAtlas dialogAtlas;
    ItemAtlas itemAtlas;
    IconAtlas iconAtlas;
    EventBannerAtlas eventBannerAtlas;
    UnitIconDecorationAtlas unitIconDecorationAtlas;
    SkillIconAtlas skillIconAtlas;

    /// <summary>
    /// base.Awake() runs before the atlases are built. Building them loads nothing, because each
    /// atlas loads its sprites on its first lookup.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        dialogAtlas = new DialogAtlas();
        itemAtlas = new ItemAtlas();
        iconAtlas = new IconAtlas();
		eventBannerAtlas = new EventBannerAtlas();
        unitIconDecorationAtlas = new UnitIconDecorationAtlas();
        skillIconAtlas = new SkillIconAtlas();
    }

    //-------------------------------------------------------------
    /// <summary>
    /// ダイアログ用アトラスを返す.
    /// </summary>
    public DialogAtlas GetDialogAtlas()
    {
        return dialogAtlas;
    }

	public ItemAtlas GetItemAtlas()
	{
		return itemAtlas;
	}

    public IconAtlas GetIconAtlas()
    {
        return iconAtlas;
    }
	public EventBannerAtlas GetEventBannerAtlas()
    {
        return eventBannerAtlas;
    }
    public UnitIconDecorationAtlas GetUnitIconDecorationAtlas()
    {
        return unitIconDecorationAtlas;
    }
    public SkillIconAtlas GetSkillIconAtlas()
    {
        return skillIconAtlas;
    }


    //-------------------------------------------------------------
    /// <summary>
    /// アトラスを解放.
    /// </summary>
    public void Unload()
    {
        int nUnloadAtlasCnt = 0;
        // Awake must have run first, since the atlas fields are only set there.
        nUnloadAtlasCnt += dialogAtlas.UnloadAtlas();
        nUnloadAtlasCnt += itemAtlas.UnloadAtlas();
        nUnloadAtlasCnt += iconAtlas.UnloadAtlas();
		nUnloadAtlasCnt += eventBannerAtlas.UnloadAtlas();
        nUnloadAtlasCnt += unitIconDecorationAtlas.UnloadAtlas();
        nUnloadAtlasCnt += skillIconAtlas.UnloadAtlas();

        // The asset unload and GC.Collect run only when at least one cache held sprites. Clearing
        // the caches first drops this manager's references, so those sprites can count as unused.
        if (nUnloadAtlasCnt > 0)
        {
            Debug.Log("Unload!!");
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

    }

    //-------------------------------------------------------------
    //-------------------------------------------------------------
    //-------------------------------------------------------------
    /// <summary>
    /// 基本になるアトラスクラス.
    /// </summary>
    [System.Serializable]
    public class BaseAtlas
    {
        // アトラスのパス
        string atlasPath = string.Empty;
        // キャッシュ用ディクショナリー
        Dictionary<string, Sprite> spriteCacheDic;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name='atlasPath'>
        /// アトラスが保存されているPath. PrefabがResources直下なら""にしてください.
        /// </param>
        public BaseAtlas(string atlasPath)
        {
            this.atlasPath = atlasPath;
            spriteCacheDic = new Dictionary<string, Sprite>();
        }

        /// <summary>
        /// Loads the atlas on first use, so the first lookup after Unload reads it in again.
        /// </summary>
        public Sprite GetSprite(string spriteName)
        {
            loadAtlas();

            // An unknown name gives null rather than throwing, while a null name throws from the
            // dictionary lookup.
            if (!spriteCacheDic.ContainsKey(spriteName))
            {
                return null;
            }

            return spriteCacheDic[spriteName];
        }

        //-------------------------------------------------------------
        /// <summary>
        /// アトラスを読み込み、スプライトをキャッシュに登録する.
        /// </summary>
        /// <returns>
        /// 新たに読み込んだならtrue.
        /// </returns>
        protected virtual bool loadAtlas()
        {
            // すでにアトラスが登録されていたらリターン
            if (spriteCacheDic.Count > 0) return false;

            // A non-empty cache is the only sign that the atlas is loaded, so a path that yields
            // no sprites is loaded again on every lookup.
            Sprite[] atlasList = ResourceLoader.LoadAll<Sprite>(atlasPath);
            int nLength = atlasList.Length;
            for (int i = 0; i < nLength; ++i)
            {
                // Sprite names must be unique in the atlas. Add throws on a repeated name and
                // leaves the sprites added so far in the cache.
                spriteCacheDic.Add(atlasList[i].name, atlasList[i]);
            }
            return true;
        }

        //-------------------------------------------------------------
        /// <summary>
        /// アトラス解放.
        /// </summary>
        /// <returns>
        /// 解放したスプライトのカウント.
        /// </returns>
        public virtual int UnloadAtlas()
        {
            // Returning 0 for an empty cache lets Unload skip the asset unload when nothing was
            // held.
            if (spriteCacheDic.Count == 0) return 0;
            int nDelCnt = spriteCacheDic.Count;
            spriteCacheDic.Clear();
            return nDelCnt;
        }

    }
    //-------------------------------------------------------------
    /// <summary>
    /// アトラス（BaseAtlas）を継承したクラス.
    /// </summary>
    [System.Serializable]
    public class DialogAtlas : BaseAtlas
    {
        public DialogAtlas()
            : base("Graphics/Texture/UI/dialog_atlas")
        {

        }
    }
    [System.Serializable]
    public class ItemAtlas : BaseAtlas
    {
        public ItemAtlas()
            : base("Graphics/Texture/UI/item_atlas")
        {

        }

		public Sprite GetImgbyString(string name){
			loadAtlas();
			Sprite loadImg = GetSprite(name);

			if(loadImg ==  null){
			    return null;
			}

			return loadImg;
		}

    }
	[System.Serializable]
    public class IconAtlas : BaseAtlas
    {
        public IconAtlas()
            : base("Graphics/Texture/UI/icon_atlas")
        {
        }

        public Sprite GetImgbyString(string name)
        {
            loadAtlas();
            Sprite loadImg = GetSprite(name);

            if (loadImg == null)
            {
                return null;
            }

            return loadImg;
        }

    }

    [System.Serializable]
    public class EventBannerAtlas : BaseAtlas
    {
		public EventBannerAtlas()
            : base("Graphics/Texture/UI/events_banner_atlas")
        {
        }

        public Sprite GetImgbyString(string name)
        {
            loadAtlas();
            Sprite loadImg = GetSprite(name);

            if (loadImg == null)
            {
                return null;
            }
            return loadImg;
        }
    }

    public class UnitIconDecorationAtlas :BaseAtlas
    {
        public UnitIconDecorationAtlas()
            :base("Graphics/Texture/UI/unit_icon_decoration_atlas")
        {}

        /// <summary>
        /// Only these three weapon types have icons. Any other value makes the lookup in
        /// GetWeaponTypeImg throw KeyNotFoundException.
        /// </summary>
        static readonly Dictionary<WeaponType,string> WTDic = new Dictionary<WeaponType, string>()
        {
            {WeaponType.Sword,"type_sword_icon"},
            {WeaponType.Bow,"type_archer_icon"},
            {WeaponType.Magic,"type_magic_icon"},
        };

        public Sprite GetWeaponTypeImg(WeaponType weaponType)
        {
            this.loadAtlas();
            return GetSprite(WTDic[weaponType]);
        }
        public Sprite GetPanelImg(int rarity)
        {
            this.loadAtlas();
            // Rarity 3 looks up "star_3_tn", and a rarity with no such sprite gives null.
            return GetSprite("star_" + rarity + "_tn");
        }
        public Sprite GetStarImg(int rarity)
        {
            this.loadAtlas();
            // Rarity 3 looks up "star_3_icon", and the result is null when the atlas has no sprite
            // for it.
            return GetSprite("star_" + rarity + "_icon");
        }
    }

    public class SkillIconAtlas : BaseAtlas
    {
        public SkillIconAtlas()
            : base("Graphics/Texture/UI/skill_icon_atlas")
        {}
    }
}

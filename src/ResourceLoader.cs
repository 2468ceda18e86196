/*
 * Singleton that loads assets through ReplacementResources and keeps a path-keyed cache. Unload
 * clears that cache, and SceneManager calls Unload on every scene change. Only
 * OneSceneInMemoryLoad adds entries; Load and LoadAll read an existing entry but never store what
 * they load. Every static entry point returns null or does nothing when no instance exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// リソースのロードとシーン内キャッシュを管理するクラス
/// </summary>
public class ResourceLoader : SingletonMonoBehaviour<ResourceLoader>
{
    // シーン内でのみ保持するロード済みアセット
    private Dictionary<string, Object> m_OneSceneInMemoryDictionary = new Dictionary<string, Object>();

    protected override void Awake()
    {
        base.Awake();
    }

    public AssetBundleLoader GetAssetBundleLoader()
    {
        return SingletonMonoBehaviour<AssetBundleLoader>.Instance;
    }

    public AtlasManager GetAtlasManager()
    {
        return SingletonMonoBehaviour<AtlasManager>.Instance;
    }

    /// <summary>
    /// 保持しているリソースを全て解放する
    /// </summary>
    public void Unload()
    {
        // Atlas resources are released before the cache is emptied.
        SingletonMonoBehaviour<AtlasManager>.Instance.Unload();
        OneSceneInMemoryDictionaryClear();
    }

    /// <summary>
    /// シーン内キャッシュを使ってロードする
    /// </summary>
    public static Object OneSceneInMemoryLoad(string path)
    {
        if (SingletonMonoBehaviour<ResourceLoader>.Instance == null)
        {
            return null;
        }
        // A hit skips loading entirely; the key is the exact path string, so the same asset
        // written as a different path is loaded again.
        if (SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary.ContainsKey(path))
        {
            return SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary[path];
        }
        Object asset = ReplacementResources.XLoad(path, false);
        // Failed loads are not cached, so the next call with the same path tries again.
        if (asset == null)
        {
            Debug.LogError("ResourceLoader : " + path + "の読み込みに失敗しました。");
            return null;
        }
        // Add cannot collide, because this call already found the key absent above.
        SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary.Add(path, asset);
        return asset;
    }

    /// <summary>
    /// シーン内キャッシュを破棄する
    /// </summary>
    public static void OneSceneInMemoryDictionaryClear()
    {
        if (SingletonMonoBehaviour<ResourceLoader>.Instance == null)
        {
            return;
        }
        SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary.Clear();
    }

    public static Object Load(string path)
    {
        return Load<Object>(path);
    }

    public static T[] LoadAll<T>(string path) where T : Object
    {
        if (SingletonMonoBehaviour<ResourceLoader>.Instance == null)
        {
            return null;
        }
        T[] assets = null;
        if (SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary.ContainsKey(path))
        {
            // A cached single Object is cast through object to T[]; as yields null when the entry
            // is not an array of T.
            return (object)SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary[path] as T[];
        }
        assets = ReplacementResources.XLoadAll<T>(path, false);
        // Resources can return an empty array, which passes this check without any log.
        if (assets == null)
        {
            Debug.LogError(SingletonMonoBehaviour<ResourceLoader>.Instance.name + " : " + path + "の読み込みに失敗しました。　nullを返します。");
        }
        return assets;
    }

    public static T Load<T>(string path) where T : Object
    {
        if (SingletonMonoBehaviour<ResourceLoader>.Instance == null)
        {
            return null;
        }
        T asset = null;
        if (SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary.ContainsKey(path))
        {
            // as T gives null when the cached asset is of another type, and no load is attempted
            // in that case.
            return SingletonMonoBehaviour<ResourceLoader>.Instance.m_OneSceneInMemoryDictionary[path] as T;
        }
        asset = ReplacementResources.XLoad<T>(path, false);
        if (asset == null)
        {
            Debug.LogError(SingletonMonoBehaviour<ResourceLoader>.Instance.name + " : " + path + "の読み込みに失敗しました。　nullを返します。");
        }
        return asset;
    }

    public static Sprite LoadSprite(string path)
    {
        // This goes through Load, so a Sprite cached by OneSceneInMemoryLoad under this path is
        // returned.
        return Load<Sprite>(path);
    }

    protected override void OnDestroy()
    {
        Unload();
        OneSceneInMemoryDictionaryClear();
    }
}

/*
 * Loads assets through the asset bundle system when the path's bundle is already loaded, and
 * otherwise from Resources. XLoad and XLoadAll first ask ABExists, which requires both bundle
 * singletons to exist, the manager to be initialized, the path to map to a bundle name and that
 * bundle to be loaded. A failed bundle load is logged and retried through Resources, so callers
 * get a Resources result whenever the bundle route fails. Setting forceRawLoad skips the bundle
 * check entirely.
 */
using UnityEngine;

/// <summary>
/// リプレースメント-ロード.
/// 自ゲーム内の使用で機能拡張したい場合は派生クラスで行ってください。
/// </summary>
public class ReplacementResources
{
    /// <summary>
    /// アセットロード.
    /// </summary>
    public static Object XLoad(string assetPath, bool forceRawLoad = false)
    {
        // The untyped overloads delegate with T as Object, so an asset of any type matches.
        return XLoad<Object>(assetPath, forceRawLoad);
    }

    /// <summary>
    /// アセットロード.
    /// </summary>
    public static Object[] XLoadAll(string assetPath, bool forceRawLoad = false)
    {
        return XLoadAll<Object>(assetPath, forceRawLoad);
    }

    /// <summary>
    /// 指定パスからアセットをロードします。
    /// </summary>
    public static T XLoad<T>(string assetPath, bool forceRawLoad = false) where T : Object
    {
        // The && short-circuits: with forceRawLoad set, ABExists is never called, so none of its
        // logs appear.
        if (!forceRawLoad && ABExists(assetPath))
        {
            var asset = SingletonMonoBehaviour<AssetBundleLoader>.Instance.LoadAsset<T>(assetPath);
            if (asset == null)
            {
                Debug.LogError(string.Format("*ABLoad* アセット:{0} をアセットバンドル経由でロードするのに失敗", assetPath));
                return Resources.Load<T>(assetPath);
            }
            else
            {
                return asset;
            }
        }
        else
        {
            return Resources.Load<T>(assetPath);
        }
    }
    /// <summary>
    /// 指定パスからアセットを全てロードします。
    /// </summary>
    public static T[] XLoadAll<T>(string assetPath, bool forceRawLoad = false) where T:Object
    {
        if (!forceRawLoad && ABExists(assetPath))
        {
            T[] assets = SingletonMonoBehaviour<AssetBundleLoader>.Instance.LoadAllAssets<T>(assetPath);
            // Here an empty array also counts as failure, while the single-asset path checks only
            // for null.
            if (assets == null || assets.Length == 0)
            {
                Debug.LogError(string.Format("*ABLoad* アセット:{0} をアセットバンドル経由でロードするのに失敗", assetPath));
                return Resources.LoadAll<T>(assetPath);
            }
            else
            {
                return assets;
            }
        }
        else
        {
            return Resources.LoadAll<T>(assetPath);
        }
    }

    public static bool ABExists(string assetPath)
    {
        // Each early false below makes the caller fall back to Resources.
        if (null == SingletonMonoBehaviour<AssetBundleManager>.Instance)
        {
            CheckLogError(string.Format("#ABLoad# AssetBundleManagerを生成する前に アセット:{0} をチェックしようとしました。", assetPath));
            return false;
        }
        else if (null == SingletonMonoBehaviour<AssetBundleLoader>.Instance)
        {
            CheckLogError(string.Format("#ABLoad# AssetBundleLoaderを生成する前に アセット:{0} をチェックしようとしました。", assetPath));
            return false;
        }
        else if (!SingletonMonoBehaviour<AssetBundleManager>.Instance.IsInitialized())
        {
            CheckLogWarning(string.Format("#ABLoad# AssetBundleManagerが初期化される前に アセット:{0} をチェックしようとしました。", assetPath));
            return false;
        }
        string abName = SingletonMonoBehaviour<AssetBundleLoader>.Instance.GetABNameFromAssetPath(assetPath);
        // A null or empty bundle name means the path belongs to no bundle, and this case is not
        // logged.
        if (string.IsNullOrEmpty(abName)) { return false; }
        var _assetBundle = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetAssetBundle(abName);
        // A mapped but unloaded bundle is logged with the current scene name, which is empty when
        // there is no current scene.
        if (null == _assetBundle)
        {
            //ここでエラーログが出ている場合、アセットバンドルの事前ロードをしていない
            string scenename = string.Empty;
            if (null != SceneBase.GetNowScene()) { scenename = SceneBase.GetNowScene().name; }
            Debug.LogError(string.Format("#ABLoad# Scene:{0} アセット:{1} を読み込む為には アセットバンドル:{2} の事前読み込みが必要です！", scenename, assetPath, abName));
            return false;
        }
        return true;
    }

    private static void CheckLogWarning(string log)
    {
    }
    private static void CheckLogError(string log)
    {
    }
}

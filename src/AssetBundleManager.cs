/*
 * Downloads asset bundles from a URL built from the platform and resource version, keeps each one
 * in a cache entry keyed by bundle name, and loads assets from them either as coroutine tasks or
 * synchronously. Initialize must be called first. It downloads the manifest bundle, named after
 * the platform, and hands its AssetBundleManifest to SetManifest, which LoadAssetBundle needs to
 * find dependencies. Each bundle load and each asset load is an ASyncTask registered in an
 * AssetBundleCache or its AssetCache, so repeated requests get the same task instead of loading
 * twice. The nested task classes run as coroutines on this component and write back into its
 * private fields.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundleUtility;

public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
    public static readonly string BaseScheme = "https";
    public static readonly string DomainName = BaseScheme + "://storage.example";
    public const int DEFAULT_AB_VERSION = 0;

    /// <summary>
    /// Joins the domain, platform name and resource version: Android with resource version 12 gives
    /// ".../ab/Android/12/". Bundle names are appended to this directly, which is why it ends in a
    /// slash.
    /// </summary>
    public string CreateURL()
    {
        return string.Format("{0}/{1}", DomainName, GetABDirectory());
    }


    private string GetABDirectory()
    {
        return string.Format("ab/{0}/{1}/", GetPlatformName(), GetABVersion());
    }

    /// <summary>
    /// The same resource version is also the cache version in LoadAssetBundleSync, so a new number
    /// changes both the download folder and the local cache entry that is used.
    /// </summary>
    private int GetABVersion()
    {
        return PlayerData.Instance.GetVersion().GetResourceVersion();
    }

    /// <summary>
    /// Set by Initialize from CreateURL and read by the download tasks.
    /// </summary>
    private string baseUrl;
    /// <summary>
    /// The platform name, used both as the manifest bundle's file name and as its key in
    /// assetBundleCache.
    /// </summary>
    private string assetBundleManifestName;
    /// <summary>
    /// Null until the manifest download finishes; LoadAssetBundle refuses to start while it is
    /// null.
    /// </summary>
    private AssetBundleManifest assetBundleManifest;
    /// <summary>
    /// One entry per requested bundle, added as soon as its load starts and kept if the load fails;
    /// entries are removed only by UnloadAssetBundle.
    /// </summary>
    private Dictionary<string, AssetBundleCache> assetBundleCache;
    /// <summary>
    /// Names of bundles whose download reported an error, appended by LoadAssetBundleSync.
    /// </summary>
    private List<string> assetBundleFailedList;
    private bool initialize;

    /// <summary>
    /// Full URL of the manifest bundle, meaningful only after Initialize has set baseUrl.
    /// </summary>
    public string ABManifestPath
    {
        get
        {
            return baseUrl + assetBundleManifestName;
        }
    }

    #region Public

    public AssetBundleManifest GetAssetBundleManifest()
    {
        return assetBundleManifest;
    }

    public string GetBaseURL()
    {
        return baseUrl;
    }

    public bool IsInitialized()
    {
        return initialize;
    }

    /// <summary>
    /// A null manifest is logged but still stored, so LoadAssetBundle keeps refusing to load.
    /// </summary>
    public void SetManifest(AssetBundleManifest manifest)
    {
        if (manifest == null)
        {
            Debug.LogError("AssetBundleManifest is NULL!!");
        }
        assetBundleManifest = manifest;
    }

    string GetPlatformName()
    {
        // WEBGL and any unknown value both map to WebGL.
        switch (PlayerData.Instance.GetPlatform())
        {
            case ApiConnector.PlatformType.ANDROID:
                return "Android";
            case ApiConnector.PlatformType.IOS:
                return "iOS";
            case ApiConnector.PlatformType.WEBGL:
                return "WebGL";
            default:
                return "WebGL";
        }
    }

    /// <summary>
    /// Returns a copy of the cache keys minus the manifest bundle. That includes bundles still
    /// loading or whose load failed, and the list is empty until the manifest has arrived. Because
    /// it is a copy, callers may unload bundles while walking it.
    /// </summary>
    public List<string> GetLoadedAssetBundleList()
    {
        List<string> resultList = new List<string>();

        if (assetBundleManifest == null)
        {
            return resultList;
        }

        List<string> keysList = new List<string>(assetBundleCache.Keys);
        for (int i = 0; i < keysList.Count; ++i)
        {
            //マニフェストはリストに登録しない
            if (assetBundleManifestName == keysList[i])
            {
                continue;
            }
            resultList.Add(keysList[i]);
        }

        return resultList;
    }
    #endregion


    /// <summary>
    /// The containers are created here because Initialize and LoadAssetBundle add to them without
    /// checking for null.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        initialize = false;
        assetBundleCache = new Dictionary<string, AssetBundleCache>();
        assetBundleFailedList = new List<string>();
    }

    #region Initialize
    public ASyncTask Initialize()
    {
        // The flag is raised before the download begins, so any later call gets a NullTask even
        // while the manifest is still loading. Callers that need to wait must keep the task from
        // the first call.
        if (initialize)
        {
            return ASyncTask.Run(new NullTask(this));
        }

        initialize = true;

        string platform = GetPlatformName();
        baseUrl = CreateURL();

        Debug.Log("Initialize url:<color=green> " + baseUrl + " </color>");

        Debug.Log("Cache Path:" + Application.temporaryCachePath);

        // The manifest bundle is fetched from baseUrl plus the platform name, e.g. baseUrl +
        // "Android".
        assetBundleManifestName = platform;
        assetBundleManifest = null;

        AssetBundleCache data = new AssetBundleCache();

        var Async = new LoadAssetBundleManifestSync(this, data);

        // The entry gets its task before anything asks for its bundle, since AssetBundleCache
        // reads the bundle through the task.
        data.SetAsync(Async);
        data.SetState(AssetBundleState.NowLoading);

        Async.Run();

        //　ロードしたアセットバンドルを保持しておくコンテナに格納する
        //　同じアセットバンドルを重複してロードしないようにする為
        assetBundleCache.Add(assetBundleManifestName, data);

        // 同期的に初期化完了を待ちたての、処理待ちオブジェクトをここで返す
        return Async;
    }
    #endregion

    /// <summary>
    /// Unloads every cached bundle, the manifest bundle included, when this component is destroyed.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnloadAllAssetBundle();
    }

    #region アセットバンドルロード
    /// <summary>
    /// 依存関係も含めてAssetBundleを非同期でロード
    /// アセットのロードはLoadAssetASyncを使用
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <returns></returns>
    public ASyncTask LoadAssetBundle(string assetBundleName)
    {
        // Loads with dependencies, so the calls LoadAssetBundleSync makes for each dependency pull
        // in that bundle's own dependencies too; ones already cached just return their task.
        return LoadAssetBundle(assetBundleName, true);
    }
    /// <summary>
    ///  AssetBundleを非同期でロード依存関係をする指定ができる
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="loadDependencies"></param>
    /// <returns></returns>
    public ASyncTask LoadAssetBundle(string assetBundleName, bool loadDependencies)
    {
        // Without the manifest the dependency list cannot be read, so nothing starts and null is
        // returned; callers must check for null.
        if (assetBundleManifest == null)
        {
            Debug.LogError("マニフェストがロードされていません");
            return null;
        }

        if (string.IsNullOrEmpty(assetBundleName))
        {
            Debug.LogError("アセットバンドル名が空です");
            return null;
        }

        //　ロード済みでロード中のアセットならロードしない
        //　同じアセットバンドルを重複してロードしないようにする
        AssetBundleCache bundleData = GetAssetBundleCache(assetBundleName);
        // Any existing entry is reused, whether loading, loaded or failed, so asking again for a
        // failed bundle returns its earlier finished task, which holds no bundle.
        if (bundleData != null)
        {
            Debug.Log("ロード済み、もしくはロード中のアセットバンドルです assetBundleName:" + assetBundleName);
            return bundleData.GetTask();
        }

        AssetBundleCache data = new AssetBundleCache();

        // With loadDependencies false, the bundle's dependencies are neither requested nor counted
        // in its progress.
        var Async = new LoadAssetBundleSync(this, data, assetBundleName, loadDependencies);

        data.SetAsync(Async);
        data.SetState(AssetBundleState.NowLoading);


        Async.Run();

        //　ロードしたアセットバンドルを保持しておくコンテナに格納する
        //　同じアセットバンドルを重複してロードしないようにする為
        assetBundleCache.Add(assetBundleName, data);

        // 同期的にアセットバンドルのロード完了を待ちたての、処理待ちオブジェクトをここで返す
        return Async;
    }
    #endregion

    /// <summary>
    /// 全アセットバンドルのアンロード
    /// </summary>
    public void UnloadAllAssetBundle()
    {
        // Keys are copied first because UnloadAssetBundle removes entries, and changing a
        // Dictionary while enumerating it throws.
        List<string> keys = new List<string>();

        foreach (KeyValuePair<string, AssetBundleCache> bundleData in assetBundleCache)
        {
            keys.Add(bundleData.Key);
        }

        for (int i = 0; i < keys.Count; ++i)
        {
            UnloadAssetBundle(keys[i]);
        }
    }

    /// <summary>
    /// アセットバンドルのアンロード
    /// </summary>
    /// <param name="assetBundleName"></param>
    public void UnloadAssetBundle(string assetBundleName)
    {
        // Entries without a bundle object, such as ones still loading or whose download failed,
        // stay in the cache with only a warning.
        AssetBundle assetBundle = GetAssetBundle(assetBundleName);
        if (assetBundle == null)
        {
            Debug.LogWarning(string.Format("{0}:ロードされてない", assetBundleName));
            return;
        }

        // Unload(true) also destroys assets already loaded from the bundle. Removing the entry
        // drops its AssetCache as well, so a later request loads the bundle and its assets anew.
        assetBundleCache.Remove(assetBundleName);
        assetBundle.Unload(true);

        Debug.Log(string.Format("{0}:削除", assetBundleName));
    }

    /// <summary>
    /// Returns null for a null or empty name as well as for a name with no entry.
    /// </summary>
    private AssetBundleCache GetAssetBundleCache(string assetBundleName)
    {
        AssetBundleCache found = null;

        if (string.IsNullOrEmpty(assetBundleName))
        {
            return found;
        }

        assetBundleCache.TryGetValue(assetBundleName, out found);

        return found;
    }

    /// <summary>
    /// Null both when no entry exists and when the entry's task has not produced a bundle.
    /// </summary>
    public AssetBundle GetAssetBundle(string assetBundleName)
    {
        AssetBundleCache found = GetAssetBundleCache(assetBundleName);

        if (found != null)
        {
            return found.GetAssetBundle();
        }

        return null;
    }

    /// <summary>
    /// NotExist means no entry at all; LoadAssetASync uses this to decide whether to start a bundle
    /// load.
    /// </summary>
    public AssetBundleState GetAssetBundleState(string assetBundleName)
    {
        AssetBundleCache found = GetAssetBundleCache(assetBundleName);

        if (found != null)
        {
            return found.GetAssetBundleState();

        }
        return AssetBundleState.NotExist;
    }

    #region アセット非同期読み込み
    /// <summary>
    /// アセットの読み込み
    /// </summary>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public ASyncTask LoadAssetASync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        // Starts or reuses a single-asset load; the returned task holds the asset once IsDone is
        // true.
        return LoadAssetASync<T>(assetBundleName, assetName, false);
    }

    /// <summary>
    /// 指定したアセットバンドルに含まれるアセットをロードして、全てを返す
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public ASyncTask LoadAllAssetsASync<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        // Same path with isArray set, so the task loads the asset together with its sub-assets as
        // an array.
        return LoadAssetASync<T>(assetBundleName, assetName, true);
    }

    private ASyncTask LoadAssetASync<T>(string assetBundleName, string assetName, bool isArray) where T : UnityEngine.Object
    {
        // An entry can exist while its bundle is still null, because the bundle is loading or
        // failed; in that case no new load starts and the asset task waits on the bundle task
        // itself.
        AssetBundleCache cache = GetAssetBundleCache(assetBundleName);
        AssetBundle bundle = GetAssetBundle(assetBundleName);

        //　アセットバンドルがロードされていない場合はロード
        if (bundle == null)
        {
            AssetBundleState state = GetAssetBundleState(assetBundleName);
            if (state == AssetBundleState.NotExist)
            {
                // Starts the bundle with its dependencies. The returned task is not kept, because
                // the new cache entry fetched next carries it.
                LoadAssetBundle(assetBundleName);
            }
            //　ここで改めてチェック
            cache = GetAssetBundleCache(assetBundleName);
        }
        //　ロード出来ているか確認
        if (cache == null)
        {
            Debug.LogError("アセットバンドルのロードで不整合が起こっています。\n---+assetName:" + assetName + "\n---+assetBundleName:" + assetBundleName);
            return null;
        }

        // Single and array loads share one key per asset name, so whichever kind is registered
        // first is what every later caller gets for that name.
        AssetCache assetCache = cache.GetAssetCache();
        //　アセットがキャッシュ済みならキャッシュ済みのアセットを返す
        if (assetCache.Cached(assetName))
        {
            return assetCache.GetTask(assetName);
        }

        //　キャッシュされてないアセットはここからロード
        ASyncTask Async = null;
        if (isArray)
        {
            Async = new LoadAllAssetsSync<T>(this, assetBundleName, assetName);
        }
        else
        {
            Async = new LoadAssetSync<T>(this, assetBundleName, assetName);
        }

        // AssetCacheは既にロード済みのアセットの情報を持つオブジェクト
        // キャッシュからAssetが見つからない場合はここで初めてロードする
        assetCache.InsertAsset(assetName, Async);

        // The asset task first waits on the bundle task, so an asset can be requested before its
        // bundle has finished downloading.
        Async.Run();

        return assetCache.GetTask(assetName);
    }
    /// <summary>
    /// アセットの非同期ロードだがメソッドで待機できないのでASyncObjに登録して処理を返す
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public T LoadAsset<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        // Never waits. The first call usually starts the load and returns null, and a later call
        // returns the asset once the shared task is done. A finished load whose asset was missing
        // also gives null.
        ASyncTask task = LoadAssetASync<T>(assetBundleName, assetName);
        if (task == null)
        {
            return null;
        }

        if (task.IsDone == false)
        {
            return null;
        }

        // A name first registered by an array load holds a LoadAllAssetsASyncObject, which fails
        // this cast and is logged.
        LoadAssetASyncObject obj = task as LoadAssetASyncObject;
        if (obj == null)
        {
            Debug.LogError("Invalid ASyncTask!!");
            return null;
        }
        return obj.GetAsyncObject() as T; //　console用
    }
    #endregion

    #region アセット同期読み込み
    /// <summary>
    /// アセットの同期的な読み込み
    /// 同期、プールからの取得なので重い処理
    /// 一部の同期できないアセット向け
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public T LoadAssetSynchronized<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        T asset = null;

        // Only bundles that already have a cache entry are used; with no entry this returns null
        // without starting a download.
        AssetBundleCache cache = GetAssetBundleCache(assetBundleName);

        if (cache != null)
        {
            AssetCache assetCache = cache.GetAssetCache();

            // A registered task is returned as is, so an async load that is still running gives
            // null here instead of blocking.
            if (assetCache.Cached(assetName))
            {
                LoadAssetASyncObject task = assetCache.GetTask(assetName) as LoadAssetASyncObject;
                if (task == null)
                {
                    Debug.LogError("Invalid ASyncTask!!");
                    return null;
                }
                return task.GetAsyncObject() as T; //　console用
            }

            // From here the bundle is expected to have finished loading, since the bundle object
            // comes from its completed task.
            AssetBundle bundle = cache.GetAssetBundle();
            asset = bundle.LoadAsset<T>(assetName); //　T。Asset
            if (asset != null)
            {
                // Only a successful load is cached, in a task that is done already.
                assetCache.InsertAsset(assetName, new LoadAssetASyncObject(this, asset));
            }
        }

        return asset;
    }

    /// <summary>
    /// 指定したアセットバンドルに含まれるアセットをロードして、全てを返す
    /// 処理落ち注意
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="assetBundleName"></param>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public T[] LoadAllAssetsSynchronized<T>(string assetBundleName, string assetName) where T : UnityEngine.Object
    {
        T[] assets = null;

        AssetBundleCache cache = GetAssetBundleCache(assetBundleName);

        if (cache != null)
        {
            AssetCache assetCache = cache.GetAssetCache();

            if (assetCache.Cached(assetName))
            {
                ASyncTask task = assetCache.GetTask(assetName);

                LoadAllAssetsASyncObject obj = assetCache.GetTask(assetName) as LoadAllAssetsASyncObject;
                if (obj == null)
                {
                    Debug.LogError("Invalid ASyncTask!!");
                    return null;
                }

                // Cached arrays may hold sub-assets of other types, and only those castable to T
                // are returned. A cached [Texture2D, Sprite, Sprite] with T = Sprite gives two
                // items.
                List<T> castAssets = new List<T>();
                UnityEngine.Object[] foundAsset = obj.GetAsyncObject();
                for (int i = 0; i < foundAsset.Length; ++i)
                {
                    T castAsset = foundAsset[i] as T;
                    if (castAsset != null)
                    {
                        castAssets.Add(castAsset);
                    }
                }
                return castAssets.ToArray(); //　console用
            }

            AssetBundle bundle = cache.GetAssetBundle();
            // Loads the named asset and its sub-assets in one blocking call.
            assets = bundle.LoadAssetWithSubAssets<T>(assetName); //　T。Asset群
            // Any non-null result, even an empty array, is cached as a finished task, so the next
            // call takes the cached branch above.
            if (assets != null)
            {
                Debug.Log("InsertAsset assetName:" + assetName+",assetBundleName:"+assetBundleName+",asset length:"+assets.Length);
                assetCache.InsertAsset(assetName, new LoadAllAssetsASyncObject(this, assets));
            }
        }
        return assets;
    }
    #endregion

    #region ASync Class
	/// <summary>
	/// Downloads the manifest bundle and passes the AssetBundleManifest inside it to SetManifest.
	/// The bundle itself becomes the task's object, so its cache entry can unload it later.
	/// </summary>
	public class LoadAssetBundleManifestSync : LoadASyncObject<AssetBundle>
    {
        private AssetBundleManager abm;
        private AssetBundleCache assetBundleInfo;

        public LoadAssetBundleManifestSync(AssetBundleManager abm, AssetBundleCache assetBundleInfo) : base(abm)
        {
            this.abm = abm;
            progress = 0;
            this.assetBundleInfo = assetBundleInfo;
        }

        private float progress;
        public override float Progress
        {
            get
            {
                return progress;
            }
        }


        protected override IEnumerator DoBackground()
        {
            //	マニフェストのダウンロード
            string baseUrl = abm.baseUrl;
            string path = baseUrl + abm.assetBundleManifestName;
            WWW www = new WWW(path);

            Debug.Log("Loading AssetBundleManifest name:" + path);
            // Progress is copied every frame for the Progress property, and the copy after the
            // loop catches the final value.
            while (!www.isDone)
            {
                progress = www.progress;
                yield return null;
            }
            progress = www.progress;
            // On error the state becomes LoadError and the task still finishes, with no bundle and
            // no manifest set.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Load AssetBundleManifest error:" + www.error);
                assetBundleInfo.SetState(AssetBundleState.LoadError);
                yield break;
            }

            AssetBundle assetBundle = www.assetBundle;
            string[] assetNames = assetBundle.GetAllAssetNames();
            // Each asset in the bundle is tried as an AssetBundleManifest. Those that load as one
            // go to SetManifest, so if there are several, the last one is kept.
            foreach (string asset in assetNames)
            {
                AssetBundleManifest manifest = www.assetBundle.LoadAsset<AssetBundleManifest>(asset);
                if (manifest != null)
                {
                    abm.SetManifest(manifest);
                    Debug.Log("Load Complete!! AssetBundleManifest");
                }
            }
            ASyncObject = www.assetBundle;

            assetBundleInfo.SetState(AssetBundleState.LoadCompleted);

            // Disposing the request frees the download, while the AssetBundle already taken from
            // it stays loaded.
            www.Dispose();
        }
    }


    /// <summary>
    /// Downloads one bundle, or reads it from Unity's local cache, then, if asked, waits for every
    /// bundle it depends on; its progress covers the bundle and those dependencies.
    /// </summary>
    public class LoadAssetBundleSync : LoadASyncObject<AssetBundle>
    {
        private AssetBundleManager abm;
        private string assetBundleName;
        private AssetBundleCache assetBundleInfo;

        private List<ASyncTask> dependencies;
        private int dependenciesCount;

        private float progress;
        //　コンストラクタ
        public LoadAssetBundleSync(AssetBundleManager abm, AssetBundleCache assetBundleInfo, string assetBundleName, bool loadDependencies) : base(abm)
        {
            this.abm = abm;
            this.assetBundleInfo = assetBundleInfo;
            this.assetBundleName = assetBundleName;
            dependencies = new List<ASyncTask>();
            progress = 0;
            this.loadDependencies = loadDependencies;
        }

        public string AssetBundleName
        {
            get
            {
                return assetBundleName;
            }
        }

        private bool loadDependencies;
        /// <summary>
        /// The bundle's own download counts as 1, and each dependency as 1 more when dependencies
        /// are loaded. Example: two dependencies, own download done (1.0), dependencies at 0.5 and
        /// 0 give (1.0 + 0.5 + 0) / 3 = 0.5. Dependencies not yet requested add to the total but
        /// not to the sum.
        /// </summary>
        public override float Progress
        {
            get
            {
                float total = 1;
                float currentTotal = total;

                float currentProgress = progress;
                //　依存関係を含めたロード進捗
                if (loadDependencies)
                {
                    total += dependenciesCount;
                    for (int i = 0; i < dependencies.Count; ++i)
                    {
                        currentProgress += dependencies[i].Progress;
                    }
                }

                return currentProgress / total;

            }
        }

        /// <summary>
        /// 	ロードが完了するまで待機
        /// </summary>
        /// <param name="dependencies_array"></param>
        /// <returns></returns>
        IEnumerator LoadDependencies(string[] dependencies_array)
        {
            // Requests every dependency through the manager, which returns the existing task for
            // bundles already cached, then polls each frame until all are done. With
            // loadDependencies false the list stays empty and this ends at once.
            if (loadDependencies)
            {
                for (int i = 0; i < dependencies_array.Length; ++i)
                {
                    dependencies.Add(abm.LoadAssetBundle(dependencies_array[i]));
                }
            }

            System.Func<bool> loadSync = delegate
            {
                for (int i = 0; i < dependencies.Count; ++i)
                {
                    if (!dependencies[i].IsDone)
                    {
                        return false;
                    }
                }
                return true;
            };

            while (!loadSync())
            {
                yield return null;
            }
        }
        protected override IEnumerator DoBackground()
        {
            Debug.Log("AssetBundle Load... name:" + assetBundleName);

            string baseUrl = abm.baseUrl;
            List<string> assetBundleFailedList = abm.assetBundleFailedList;

            //		バージョン管理対応する
            Hash128 hash = abm.GetAssetBundleManifest().GetAssetBundleHash(assetBundleName);
            // The resource version is passed as the cache version, so a bundle already cached
            // under the same number is read from disk instead of downloaded.
            VersionInfo version = PlayerData.Instance.GetVersion();
            uint crc = 0;

            //	アセットバンドルのダウンロード
            //	ローカルキャッシュにあればキャッシュから読み込む
            WWW www = WWW.LoadFromCacheOrDownload(baseUrl + assetBundleName, version.GetResourceVersion(), crc);

            //	マニフェストから依存情報を取得
            AssetBundleManifest manifest = abm.GetAssetBundleManifest();
            // GetAllDependencies lists indirect dependencies too. The count is stored now so
            // Progress can include them while the main bundle is still downloading.
            string[] dependencies = manifest.GetAllDependencies(assetBundleName);
            dependenciesCount = dependencies.Length;

            //	依存関係のロード中もプログレスを表示する必要ないと思う


            while (!www.isDone)
            {
                progress = www.progress;
                yield return null;
            }
            progress = www.progress;
            //エラーか?
            if (!string.IsNullOrEmpty(www.error))
            {
                // A failed bundle is recorded, marked LoadError and finishes without requesting
                // its dependencies.
                assetBundleInfo.SetState(AssetBundleState.LoadError);
                assetBundleFailedList.Add(assetBundleName);
                yield break;
            }

            // The state becomes LoadCompleted before the dependencies load, so it says nothing
            // about them; the task's IsDone does.
            ASyncObject = www.assetBundle;
            assetBundleInfo.SetState(AssetBundleState.LoadCompleted);

            www.Dispose();

            Debug.Log("AssetBundle Load Complete!! name:" + assetBundleName);

            // Waiting here keeps this task unfinished until every dependency task is done, so
            // waiting on a bundle also waits on the bundles it needs.
            yield return abm.StartCoroutine(LoadDependencies(dependencies));
        }
    }

    /// <summary>
    /// アセット非同期読み込み
    /// </summary>
    public class LoadAssetSync<T> : LoadAssetASyncObject where T : UnityEngine.Object
    {
        private AssetBundleManager abm;
        private string assetBundleName;
        private string assetName;

        //　コンストラクタ
        public LoadAssetSync(AssetBundleManager abm, string assetBundleName, string assetName) : base(abm)
        {
            this.abm = abm;
            this.assetBundleName = assetBundleName;
            this.assetName = assetName;
        }

        /// <summary>
        /// Waits for the bundle task, which may have been started just before, then loads the asset
        /// asynchronously. A missing asset is logged and leaves the result null, while the task
        /// still completes.
        /// </summary>
        protected override IEnumerator DoBackground()
        {
            Debug.Log("LoadAsset Start... assetName:" + assetName);
            //　AssetBundleのロード完了待ち
            AssetBundleCache found = abm.GetAssetBundleCache(assetBundleName);
            // The entry is expected to exist, since LoadAssetASync creates this task only after
            // making sure of it.
            ASyncTask task = found.GetTask();
            while (!task.IsDone)
            {
                yield return null;
            }

            AssetBundle assetBundle = found.GetAssetBundle();
            var req = assetBundle.LoadAssetAsync<T>(assetName);

            while (!req.isDone)
            {
                yield return null;
            }

            if (req.asset == null)
            {
                Debug.LogError("アセットが存在しない assetBundleName:" + assetBundleName + ",assetName:" + assetName);
                yield break;
            }
            ASyncObject = req.asset;
            Debug.Log("LoadAsset Complete!! assetName:" + assetName);
        }
    }

    /// <summary>
    /// Same waiting pattern as LoadAssetSync, but stores the main asset with all its sub-assets;
    /// whether the asset exists is judged by the main asset alone.
    /// </summary>
    public class LoadAllAssetsSync<T> : LoadAllAssetsASyncObject where T : UnityEngine.Object
    {
        private AssetBundleManager abm;
        private string assetBundleName;
        private string assetName;

        //　コンストラクタ
        public LoadAllAssetsSync(AssetBundleManager abm, string assetBundleName, string assetName) : base(abm)
        {
            this.abm = abm;
            this.assetBundleName = assetBundleName;
            this.assetName = assetName;
        }

        protected override IEnumerator DoBackground()
        {
            Debug.Log("LoadAllAssetsSync Start... assetName:" + assetName);
            //　AssetBundleのロード完了待ち
            AssetBundleCache found = abm.GetAssetBundleCache(assetBundleName);
            ASyncTask task = found.GetTask();
            while (!task.IsDone)
            {
                yield return null;
            }

            AssetBundle assetBundle = found.GetAssetBundle();
            var req = assetBundle.LoadAssetWithSubAssetsAsync<T>(assetName);

            while (!req.isDone)
            {
                yield return null;
            }

            if (req.asset == null)
            {
                Debug.LogError("アセットが存在しない assetBundleName:" + assetBundleName + ",assetName:" + assetName);
                yield break;
            }
            ASyncObject = req.allAssets;
            Debug.Log("LoadAllAssetsSync Complete!! assetName:" + assetName);
        }
    }
    #endregion

}

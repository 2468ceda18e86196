/*
 * Holds the per-bundle bookkeeping that AssetBundleManager stores in its dictionary.
 * AssetBundleCache pairs a bundle's load task with a state and an AssetCache. The bundle itself is
 * read from the task, so SetAsync has to be called before GetAssetBundle. AssetCache maps asset
 * names to tasks, so a second request for a name gets the first task back instead of loading
 * again.
 */
namespace AssetBundleUtility
{
	using System.Collections.Generic;
	using UnityEngine;



	/// <summary>
	/// アセットバンドルを管理するクラス
	/// アセットバンドルとアセットを管理している
	/// アセットバンドル内のアセットはAssetCacheクラスで管理している
	/// </summary>
    public class AssetBundleCache
    {
	    #region private members
	    /// <summary>
	    /// Only LoadASyncObject&lt;AssetBundle&gt; tasks can be kept here; SetAsync stores null for
	    /// any other task type.
	    /// </summary>
	    private LoadASyncObject<AssetBundle> Async;
	    /// <summary>
	    /// Starts as NotExist; the manager sets it to NowLoading, then to LoadCompleted or
	    /// LoadError.
	    /// </summary>
	    private AssetBundleState state;
	    private AssetCache assetCache;
	    #endregion

	    #region public Interface
	    public AssetBundleCache()
        {
            this.state = AssetBundleState.NotExist;
            this.assetCache = new AssetCache();
            Async = null;
        }

        public void SetState(AssetBundleState state)
        {
            this.state = state;
        }

        public void SetAsync(ASyncTask Async)
        {
            this.Async = Async as LoadASyncObject<AssetBundle>;
        }

        public AssetCache GetAssetCache()
        {
            return this.assetCache;
        }

        /// <summary>
        /// Null while the load runs or after it failed.
        /// </summary>
        public AssetBundle GetAssetBundle()
        {
            return Async.GetAsyncObject();
        }

        public AssetBundleState GetAssetBundleState()
        {
            return this.state;
        }

        public ASyncTask GetTask()
        {
            return this.Async;
        }
	    #endregion
    }

	/// <summary>
	/// アセットバンドル内のアセットを管理するクラス
	/// アセットのキャッシュ管理に使用する
	/// AssetBundleCacheに包含されている
	/// </summary>
    public class AssetCache
	{
		
		private Dictionary<string, ASyncTask> assets;
		
		//　コンストラクタ
		public AssetCache()
		{
			this.assets = new Dictionary<string, ASyncTask>();
		}
		
		/// <summary>
		/// True as soon as a task is registered, whether or not it has finished.
		/// </summary>
		public bool Cached (string assetName)
		{
			ASyncTask task = GetTask(assetName);
			
			return task != null;
		}
		
		/// <summary>
		/// 欲しいアセットのタスクを取得する
		/// 同じアセットを複数の箇所から求められてもAssetの取得は１回で済むように非同期処理を待機できるタスクを返す
		/// </summary>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public ASyncTask GetTask (string assetName)
		{
			ASyncTask found = null;
			
			if (assets.ContainsKey(assetName) == true)
			{
				found = assets[assetName];
			}
			
			return found;
		}
		
		/// <summary>
		///  キャッシュからアセットを取得する
		///  一個前のGetTaskで待っていたものを待機済みのタスクから取得する
		/// </summary>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public Object GetAsset (string assetName)
		{
			Object found = null;
			
			// Array tasks are not LoadAssetASyncObject and give null, as does a task still
			// loading.
			LoadAssetASyncObject task = GetTask(assetName) as LoadAssetASyncObject;
			if (task != null)
			{
				found = task.GetAsyncObject();
			}
			return found;
		}
		/// <summary>
		/// T型にダウンキャストして返す
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="assetName"></param>
		/// <returns></returns>
		public T GetAsset<T> (string assetName) where T : class
		{
			// Also null when the asset is not of type T.
			return GetAsset(assetName) as T;
		}

		/// <summary>
		/// 新しいアセットのキャッシュ登録
		/// </summary>
		/// <param name="assetName"></param>
		/// <param name="newAsset"></param>
		public void InsertAsset (string assetName, ASyncTask newAsset)
		{
			// The first task registered for a name stays; later inserts for that name and null
			// tasks are logged and ignored.
			ASyncTask found = GetTask(assetName);
			if (found != null)
			{
				Debug.LogError(string.Format("{0}:登録済み", assetName));
				return;
			}
			if (newAsset == null)
			{
				Debug.LogError("newAsset入ってない");
				return;
			}
			if (assets.ContainsKey(assetName) == true)
			{
				Debug.LogError(string.Format("{0}もうある",assetName));
				return;
			}
			
			assets.Add(assetName, newAsset);
		}
	}
}

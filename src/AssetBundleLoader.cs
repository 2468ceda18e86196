/*
 * Builds a table from a CSV in streaming assets that maps asset paths to asset bundle names, then
 * uses it to load assets synchronously through AssetBundleManager. Initialize must run first. It
 * starts ABInitSync, which downloads and parses the CSV into ABDB and only then sets the
 * initialize flag that the load and unload methods check. Lookups prefix the caller's path with
 * "Assets/AssetBundle/" and lowercase it to form the table key, so callers pass paths relative to
 * that folder without an extension. The manager returns nothing unless the bundle already has an
 * entry in its cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CsvUtil;
using AssetBundleUtility;


public class AssetBundleLoader : SingletonMonoBehaviour<AssetBundleLoader>
{

    /// <summary>
    /// One CSV row: the file name, the bundle that holds it, the extension appended when building
    /// the asset name, and whether the bundle is flagged for tutorial use.
    /// </summary>
    public class ABRecord
    {
        public string fileName;
        public string assetBundleName;
        public string extension;
        public bool tutorial;

        public ABRecord(string fileName, string assetBundleName, string extension, bool tutorial)
        {
            this.fileName = fileName;
            this.assetBundleName = assetBundleName;
            this.extension = extension;
            this.tutorial = tutorial;
        }
    }
    /// <summary>
    /// Keyed by the lowercased "resourcePath/fileName" with no extension; null until ABInitSync
    /// replaces it with a filled table.
    /// </summary>
    private Dictionary<string, ABRecord> ABDB = null;
    /// <summary>
    /// Set true only at the end of ABInitSync, after ABDB is complete, and checked by the load and
    /// unload methods.
    /// </summary>
    private bool initialize;

    protected override void Awake()
    {
        base.Awake();
        initialize = false;
    }

    #region Initialize
    /// <summary>
    /// Task that fetches and parses the asset table, writing straight into the loader's private
    /// ABDB and initialize fields.
    /// </summary>
    public class ABInitSync : ASyncTask
    {
        private AssetBundleLoader Loader;

        public ABInitSync(AssetBundleLoader loader) : base(loader)
        {
            Loader = loader;
        }

        private WWW www;
        /// <summary>
        /// Reports the CSV download's progress, or 0 before the request has been created.
        /// </summary>
        public override float Progress
        {
            get
            {
                if (www != null)
                {
                    return www.progress;
                }
                return 0f;
            }
        }

        protected override IEnumerator DoBackground()
        {
            string path = ApiConnector.Instance.streamingAssetsPath + "AssetBundleCsv.csv";

            Debug.Log("StreamingAssetsPath: " + path);
            www = new WWW(path);
            yield return www;

            CsvReader csvReader = new CsvReader(new StringReader(www.text), 2);

            // A fresh table replaces any earlier one, so running the task again rebuilds it from
            // scratch.
            Loader.ABDB = new Dictionary<string, ABRecord>();

            for (int i = 0; i < csvReader.Length; ++i)
            {
                Record record = csvReader.GetRecord(i);

                // Columns read: 3 file name, 4 folder path, 5 bundle name, 6 extension, 7 tutorial
                // flag, 8 state.
                string resourcePath = record.GetString(4);
                string fileName = record.GetString(3);
                string extension = record.GetString(6);

                string fileNameFullpath = resourcePath + "/" + fileName + extension;
                // Example: folder "Assets/AssetBundle/Effect" and file "Fire" give the key
                // "assets/assetbundle/effect/fire". Lowercasing makes lookups case-insensitive,
                // because GetABInfo lowercases the caller's path the same way.
                string key = (resourcePath + "/" + fileName).ToLower();

                string assetBundleName = record.GetString(5);
                string tutorial = record.GetString(7);
                string state = record.GetString(8);

                bool tutorial_use = false;

                // Only the exact text "1" marks a tutorial asset; any other value, empty included,
                // leaves it false.
                if(tutorial=="1")
                {
                    tutorial_use = true;
                }

                // StateがDの場合は削除予定の為使用できない
                if (state == "d")
                {
                    // The comparison is case-sensitive, so only a lowercase "d" drops the row.
                    Debug.LogError("リストから削除予定のアセット key:" + key);
                    continue;
                }


                // When two rows give the same key, the first one stays and later ones are logged
                // and dropped.
                if (Loader.ABDB.ContainsKey(key))
                {
                    Debug.LogError("パスの重複を発見 key:" + key);
                    continue;
                }
                ABRecord rec = new ABRecord(fileName, assetBundleName, extension, tutorial_use);
                Loader.ABDB.Add(key, rec);
            }

            // Marked initialized only after every row is processed, so loads made during the
            // download return null instead of reading a partial table.
            Loader.initialize = true;
        }
    }

    #endregion


    /// <summary>
    /// パスを指定して、アセットバンドル名(申請時指定)を取得する
    /// resourcesで使用する場合と検索文字列は同じなので、容易にアセットバンドル名を取得するための関数
    /// example : abloader.GetABInfo(EffectData.MODELTOP);
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
	public string[] GetABInfo(string path)
    {
        // Returns { bundle name, asset name }, or null when the path is unknown or the table isn't
        // built. The asset name keeps the caller's casing and gains the stored extension:
        // "Effect/Fire" with extension ".prefab" gives "Assets/AssetBundle/Effect/Fire.prefab".
        path = "Assets/AssetBundle/" + path;

        string key = path;
        ABRecord rec = FindABRecord(key.ToLower());
        if (rec == null)
        {
            return null;
        }
        return new string[2] { rec.assetBundleName, key + rec.extension };
    }

    /// <summary>
    /// Same lookup as GetABInfo, but it yields only the bundle name, and an empty string instead of
    /// null for a path not in the table.
    /// </summary>
    public string GetABNameFromAssetPath(string path)
    {
        path = ("Assets/AssetBundle/" + path).ToLower();
        ABRecord rec = FindABRecord(path);
        if (rec == null)
        {
            return string.Empty;
        }
        return rec.assetBundleName;
    }

    /// <summary>
    /// Scans every record, so it is true if any asset in the named bundle is flagged for tutorial
    /// use. It reads ABDB directly, so Initialize must have finished.
    /// </summary>
    public bool IsUsingTutorial(string abName)
    {
        foreach(ABRecord abr in ABDB.Values)
        {
            if(abName == abr.assetBundleName && abr.tutorial == true)
            {
                return true;
            }
        }

        return false;
    }

    #region Load
    /// <summary>
    /// Untyped shortcut for LoadAsset&lt;T&gt;.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetName)
    {
        return LoadAsset< UnityEngine.Object>(assetName);
    }

    /// <summary>
    /// 指定したパスのアセットバンドルに格納されている全アセットを返す
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    public T[] LoadAllAssets<T>(string path) where T : UnityEngine.Object
    {
        // Before initialization this returns null, while an unknown path gives an empty array, so
        // callers can tell the two apart.
        if (!initialize)
        {
            return null;
        }

        string[] abInfoList = GetABInfo(path);
        if (abInfoList == null)
        {
            return new T[0];
        }

        string abName = abInfoList[0];
        string asName = abInfoList[1];

        if (!string.IsNullOrEmpty(abName))
        {
            // A blocking load from the manager's cache; it yields null when the bundle has never
            // been requested from the manager.
            return AssetBundleManager.Instance.LoadAllAssetsSynchronized<T>(abName, asName);
        }
        return null;
    }

    /// <summary>
    /// 指定したパスのアセットを返す
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
	public T LoadAsset<T>(string path) where T : UnityEngine.Object
	{
        // Every failure here yields null: not initialized, unknown path, or a row with no bundle
        // name.
        if (!initialize)
        {
            return null;
        }

        string[] abInfoList = GetABInfo(path);
        if (abInfoList == null)
        {
            return null;
        }

        string abName = abInfoList[0];
        string asName = abInfoList[1];

        if (!string.IsNullOrEmpty(abName))
        {
            return AssetBundleManager.Instance.LoadAssetSynchronized<T>(abName, asName);
        }
        return null;
	}
    #endregion

    #region Utility

    /// <summary>
    /// Unloads every bundle the manager lists as loaded, which leaves out the manifest bundle; the
    /// asset table is kept, so later loads can still use it.
    /// </summary>
    public void UnloadAllAssetBundle()
    {
        if (!initialize)
        {
            return;
        }

        List<string> keys = AssetBundleManager.Instance.GetLoadedAssetBundleList();
        for (int i = 0; i < keys.Count; ++i)
        {
            string key = keys[i];
            AssetBundleManager.Instance.UnloadAssetBundle(key);
        }
    }


    /// <summary>
    /// ストリーミングアセットからassetbundleを取ってくるのに必要な初期化処理
    /// </summary>
    public ASyncTask Initialize()
    {
        // Once the table is built, returns a NullTask that does no loading and reports full
        // progress, so callers wait on either result the same way.
        if(initialize)
        {
            return ASyncTask.Run(new NullTask(this));
        }
        else
        {
            return ASyncTask.Run(new ABInitSync(this));
        }    
    }

    /// <summary>
    /// Expects an already lowercased key; returns null both before the table exists and for unknown
    /// keys.
    /// </summary>
    private ABRecord FindABRecord(string filename)
    {
        ABRecord record = null;

        if(ABDB==null)
        {
            return record;
        }

        if (ABDB.ContainsKey(filename))
        {
            record = ABDB[filename];
        }
        return record;
    }

    #endregion
}

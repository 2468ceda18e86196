/*
 * Builds queue tasks that load a set of asset bundles and then pull their sprites, prefabs and
 * audio clips into memory. The two static factories choose how each input string maps to a bundle
 * name: either taken as is, or looked up from an asset path through AssetBundleLoader. The queue
 * task starts every bundle load at once and waits for all of them. It then runs an inner task that
 * requests the supported assets of those same bundles and waits for those. Finally it tells
 * ApiConnector the request is complete and hides the loading indicator.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class AssetBundleLoadTasks
{
	public static ApiConnector.ConnectionQueueTask LoadABList( List<string> assetBundleNameList )
	{
		return new LoadAllAssetBundleSync(SingletonMonoBehaviour<AssetBundleLoader>.Instance, assetBundleNameList, LoadAllAssetBundleSync.FindType.Direct);
	}

	public static ApiConnector.ConnectionQueueTask LoadABFromAssetPathList(List<string> assetPathList, bool strictCheck)
	{
		// strictCheck only adds an error log for paths with no bundle; in both cases such paths
		// are skipped.
		return new LoadAllAssetBundleSync(SingletonMonoBehaviour<AssetBundleLoader>.Instance, assetPathList, strictCheck ? LoadAllAssetBundleSync.FindType.FromAssetPathWithError : LoadAllAssetBundleSync.FindType.FromAssetPath);
	}

	public class LoadAllAssetBundleSync : ApiConnector.ConnectionQueueTask
	{
		private List<string> resourceIdentifierList;
		/// <summary>
		/// Set once in the constructor; it returns the bundle name for an identifier, or an empty
		/// string, which makes DoBackground skip that entry.
		/// </summary>
		private Func<string, string> idToAssetBundleName;

		private bool showLoading = true;

		public enum FindType
		{
			Direct,			// 直接指定
			FromAssetPath,	// AssetPath検索
			FromAssetPathWithError,	// AssetPath検索(検索失敗でエラーログ出力)
		}

		public LoadAllAssetBundleSync( MonoBehaviour monoBehaviour, List<string> resourceIdentifierList, FindType findType )
		{
			this.resourceIdentifierList = resourceIdentifierList;
			SetConnectionEffectType(ConnectionEffectType.Effect_loading_indicator);
			if (findType == FindType.FromAssetPath)
			{
				idToAssetBundleName = (string resourceIdentifier) =>
				{
					var abName = SingletonMonoBehaviour<AssetBundleLoader>.Instance.GetABNameFromAssetPath(resourceIdentifier);
					if (string.IsNullOrEmpty(abName))
					{
						return string.Empty;
					}
					return abName;
				};
			}else if (findType == FindType.FromAssetPathWithError)
			{
				idToAssetBundleName = (string resourceIdentifier) =>
				{
					var abName = SingletonMonoBehaviour<AssetBundleLoader>.Instance.GetABNameFromAssetPath(resourceIdentifier);
					if (string.IsNullOrEmpty(abName))
					{
						Debug.LogError(string.Format("#ABLoad# リソース識別子:{0} に対応したアセットバンドルが見つかりませんでした。", resourceIdentifier));
						return string.Empty;
					}
					return abName;
				};
			}else
			{
				idToAssetBundleName = (string resourceIdentifier) =>
				{
					return resourceIdentifier;
				};
			}
		}

		public override bool ShowLoading { get { return showLoading; } }


		protected override IEnumerator DoBackground()
		{

			// ローディング開始
			ApiConnector.Instance.LoadingShow(true, ConnectionEffectType.Effect_loading_indicator);

			List<AssetBundleUtility.ASyncTask> tasklist = new List<AssetBundleUtility.ASyncTask>();
			List<string> assetBundleNameList = new List<string>();

			// 全部読み込み
			for (int i = 0; i < resourceIdentifierList.Count; ++i)
			{
				var resourceIdentifier = resourceIdentifierList[i];

				// Only names that resolve go into assetBundleNameList, so the asset phase later
				// sees exactly the bundles whose loads were started here.
				var assetBundleName = idToAssetBundleName(resourceIdentifier);
				if (string.IsNullOrEmpty(assetBundleName))
				{
					continue;
				}

				assetBundleNameList.Add(assetBundleName);

				tasklist.Add(SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadAssetBundle(assetBundleName));
			}

			// 待ち
			Func<bool> IsDone = () => {
				for (int i = 0; i < tasklist.Count; ++i) {
					var task = tasklist [i];
					if (!task.IsDone) {
						return false;
					}
				}
				return true;
			};
			while (!IsDone()) {
				yield return null;
			}

			// 全アセットの取得
			AssetBundleUtility.ASyncTask loadAssetSync = AssetBundleUtility.ASyncTask.Run(new LoadAllAssetSync(this.MonoBehaviour, assetBundleNameList));
			while (!loadAssetSync.IsDone)
			{
				yield return null;
			}

			ApiConnector.Instance.RequestComplete();
			ApiConnector.Instance.LoadingShow(false, ConnectionEffectType.Effect_loading_indicator);
		}
	}

	private class LoadAllAssetSync : AssetBundleUtility.ASyncTask
	{
		private List<string> assetBundleList;

		public LoadAllAssetSync(MonoBehaviour monoBehaviour, List<string> assetBundleList )
			: base( monoBehaviour )
		{
			this.assetBundleList = assetBundleList;
		}

		protected override IEnumerator DoBackground()
		{
			AssetBundleManager m = SingletonMonoBehaviour<AssetBundleManager>.Instance;

			List<AssetBundleUtility.ASyncTask> tasklist = new List<AssetBundleUtility.ASyncTask>();                   // 全アルスの非同期
			foreach( string assetBundleName in assetBundleList )
			{
				AssetBundle ab = m.GetAssetBundle( assetBundleName );       // すでに取得されている前提
				string[] names = ab.GetAllAssetNames();
				for( int i = 0; i < names.Length; ++ i )
				{
					Debug.Log( "name:" + names[i] );
				}

				foreach( string assetName in names )
				{
					// Files with any extension other than .png, .prefab or .wav get no load task
					// and are left in the bundle.
					string ext = Path.GetExtension( assetName );
					string filename = Path.GetFileNameWithoutExtension( assetName );
					if( ext == ".png" )
					{
						// 特別扱い
						if( filename.IndexOf( "atlas" ) >= 0  )
						{
							// A png whose file name contains "atlas", for example ui_atlas.png, is
							// loaded with LoadAllAssetsASync so all its sprites come in; other
							// pngs load as a single Sprite.
							tasklist.Add(m.LoadAllAssetsASync<Sprite>(assetBundleName, assetName));
						}else{
							tasklist.Add(m.LoadAssetASync<Sprite>(assetBundleName, assetName));
						}
					}
					if( ext == ".prefab" )
					{
						tasklist.Add(m.LoadAssetASync<GameObject>(assetBundleName, assetName));
					}
					if( ext == ".wav" )
					{
						tasklist.Add(m.LoadAssetASync<AudioClip>(assetBundleName, assetName));
					}
				}
			}



			// 待ち
			Func<bool> IsDone = () => {
				for (int i = 0; i < tasklist.Count; ++i) {
					var task = tasklist [i];
					if (!task.IsDone) {
						return false;
					}
				}
				return true;
			};
			// Polled once per frame; the task finishes only when every requested asset load
			// reports IsDone, and with no tasks it finishes on the first check.
			while (!IsDone()) {
				yield return null;
			}
		}
	}
}

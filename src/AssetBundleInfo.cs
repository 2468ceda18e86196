/*
 * Persists a single version number as JSON in assetbundle_setting.json under the process's current
 * directory. Save serializes and writes the whole object, ignoring any failure. Load reads it back
 * and falls back to a fresh instance with version 0 when the file is absent or cannot be read or
 * parsed, so callers never receive null.
 */
using System;
using System.IO;
using UnityEngine;
using PLMiniJSON;
using PEJson;

public class AssetBundleInfo: JsonBase
{
	public int version;

	public AssetBundleInfo()
	{
		this.version = 0;
	}
		
	private static string GetFilePath()
	{
		// 保存ファイル名を指定
		string fileName = "assetbundle_setting.json";

		string filePath = 
			Directory.GetCurrentDirectory()
			+ "/" + fileName;
		return (filePath);
	}

	private static bool Exist()
	{
		return File.Exists( GetFilePath() );
	}

	public static void	Save( AssetBundleInfo info )
	{
		try {
			string	filepath = GetFilePath ();
			string	jsonString = Json.Serializer.Serialize (info, false);
			File.WriteAllText (filepath, jsonString);
		} catch( System.Exception ) {
		}
	}

	public static AssetBundleInfo	Load()
	{
		AssetBundleInfo assetBundleInfo = null;
		if( Exist() )
		{
			try
			{
				string filepath = GetFilePath ();
				// ファイルから読み込んでデシリアライズする
				string jsonString = File.ReadAllText (filepath);
				assetBundleInfo = JsonUtil.BuildFromString<AssetBundleInfo> (jsonString);
			} catch {
				// デシリアライズ失敗は nullにします
			}
		}

		if (assetBundleInfo == null)
		{
			assetBundleInfo = new AssetBundleInfo();
		}
		return( assetBundleInfo );
	}
}

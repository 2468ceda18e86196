/*
 * Keeps the player's game settings (auto play, time scale and three volumes) and moves them to and
 * from PlayerPrefs as JSON through user_json.config. Save first copies the current volumes from
 * AudioManager into the given object, so the stored volumes come from the audio system and not
 * from what was set on the object. Load rebuilds a GameConfig from the stored string.
 */
using System;
using PEJson;
using UnityEngine;

public class GameConfig : JsonBase
{
	private bool isAuto;
	private float timeScale;
	private float bgmVolume;
	private float seVolume;
	private float voiceVolume;

	public GameConfig()
	{
		isAuto = false;
		timeScale = 1.0f;
		bgmVolume = 1.0f;
		seVolume = 1.0f;
		voiceVolume = 1.0f;
	}

	public void LoadFromJson(user_json.config json)
	{
		isAuto = json.isAuto;
		timeScale = json.timeScale;
		bgmVolume = json.bgmVolume;
		seVolume = json.seVolume;
		voiceVolume = json.voiceVolume;
	}

	public bool IsAuto
	{
		get { return isAuto; }
		set { isAuto = value; }
	}

	public float TimeScale
	{
		get { return timeScale; }
		set { timeScale = value; }
	}

	public float BgmVolume
	{
		get { return bgmVolume; }
		set { bgmVolume = value; }
	}

	public float SeVolume
	{
		get { return seVolume; }
		set { seVolume = value; }
	}

	public float VoiceVolume
	{
		get { return voiceVolume; }
		set { voiceVolume = value; }
	}

	/// <summary>
	/// Any exception, for example from a null save or a missing AudioManager, is logged and
	/// swallowed, and nothing is written to PlayerPrefs then.
	/// </summary>
	public static void Save(GameConfig save)
	{
		try{
			save.BgmVolume = AudioManager.Instance.BGM_Volume;
			save.SeVolume = AudioManager.Instance.SeVolume;
			save.VoiceVolume = AudioManager.Instance.VoiceVolume;

			user_json.config jsonConfig = new user_json.config(save);
			string json = PLMiniJSON.Json.Serializer.Serialize(jsonConfig, false, false);
			PlayerPrefs.SetString(PlayerData.USERCONFIGDATA_KEY, json);
		}
		catch(System.Exception e){
			Debug.LogError("Save Failed!! exception:" + e.Message );
		}
	}

	public static GameConfig Load()
	{
		GameConfig save = new GameConfig();

		// An absent or empty stored string returns the constructor defaults: auto play off and
		// every other value 1.0.
		string json = PlayerPrefs.GetString(PlayerData.USERCONFIGDATA_KEY, string.Empty);
		if(string.IsNullOrEmpty(json)){
			return save;
		}

		user_json.config config = JsonUtil.BuildFromString<user_json.config>(json);

		save.LoadFromJson(config);
		return save;
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// AudioManager
/// 
/// Description
/// AudioPlayer を集中するマネージャースクリプト
/// </summary>
public class AudioManager : SingletonMonoBehaviour<AudioManager>
{
	//
	// 定義
	//
	
	
	//
	// 定数
	//

	public AudioManager() : base()
	{

	}

	//
	// メンバ変数
	//
	
	// AudioPlayer を格納したリスト
	[SerializeField]
	private List<AudioPlayer> m_AudioPlayerList;

	// 抑制処理 : 1フレームでPlay2DSePathが呼ばれた時に格納する
	private List<string> m_Play2DSe_VoicePathList = new List<string>();

	// 抑制処理 : 再生されているBGMパス
	[SerializeField]
	private string m_PlayBGM_Path = string.Empty;


	// SE 音量
	[Range(0f, 1f)]
	[SerializeField]
	private float m_SeVolume = 1f;
	public float SeVolume
	{
		get
		{
			return m_SeVolume;
		}
		set
		{
			m_SeVolume = value;

			// Setting any volume reapplies all three volumes to every registered player, so each
			// player keeps the level of its own type.
			for (int i = 0; i < m_AudioPlayerList.Count; i++)
			{
				SetUpVolume(m_AudioPlayerList[i]);
			}
		}
	}

	// Voice 音量
	[Range(0f, 1f)]
	[SerializeField]
	private float m_VoiceVolume = 1f;
	public float VoiceVolume
	{
		get
		{
			return m_VoiceVolume;
		}
		set
		{
			m_VoiceVolume = value;

			for (int i = 0; i < m_AudioPlayerList.Count; i++)
			{
				SetUpVolume(m_AudioPlayerList[i]);
			}
		}
	}

	// BGM 音量
	[Range(0f, 1f)]
	[SerializeField]
	private float m_BGM_Volume = 1f;
	public float BGM_Volume
	{
		get
		{
			return m_BGM_Volume;
		}
		set
		{
			m_BGM_Volume = value;

			for (int i = 0; i < m_AudioPlayerList.Count; i++)
			{
				SetUpVolume(m_AudioPlayerList[i]);
			}
		}
	}


	//
	// プロパティ
	//


	//
	// パブリック関数
	//

	public void Initialize(GameConfig config)
	{
		BGM_Volume = config.BgmVolume;
		// Setting each property pushes its volume to every player registered so far; players added
		// later get the volume on registration.
		SeVolume = config.SeVolume;
		VoiceVolume = config.VoiceVolume;
	}


	//
	// プライベート関数
	//

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Runs after every Update, so the repeat check for 2D effects and voices spans exactly one
	/// frame; a path requested twice in one frame plays once.
	/// </summary>
	void LateUpdate()
	{
		// フレーム抑制処理
		PlaySE_Voice_2DPathClear();
	}

	/// <summary>
	/// PlaySE_Voice_2DPathListを初期化します
	/// </summary>
	private void PlaySE_Voice_2DPathClear()
	{
		// Called every frame, so the list is cleared only when it has entries.
		if (m_Play2DSe_VoicePathList.Count > 0)
		{
			m_Play2DSe_VoicePathList.Clear();
		}
	}

	/// <summary>
	/// 1フレームにPlay2DSe_Voiceを抑制したい時に抑制状態をチェックします
	/// </summary>
	public bool CheckOneFramePlay2DSe_VoicePath(string path)
	{
		// Checking also records the path, so the first caller in a frame gets false and every
		// later caller with that path gets true.
		if (m_Play2DSe_VoicePathList.Contains(path))
		{
			// 再生リストに入っている場合は true(再生出来ない)を返す
			return true;
		}
		else
		{
			// リストに入っていないので格納して、 false(再生出来る)を返す
			m_Play2DSe_VoicePathList.Add(path);
			return false;
		}
	}

	/// <summary>
	/// BGMの再生時に再生が抑制されているかをチェックします
	/// </summary>
	public bool CheckPlayBGMPath(string path)
	{
		// Only the last requested BGM path is remembered; a repeat of it is suppressed only while
		// a BGM player is still playing, so a stopped or unloaded track can be requested again.
		if (m_PlayBGM_Path == path && IsBGMPlaying())
		{
			// 既に同じ曲が再生されている場合は true(再生出来ない)を返す
			return true;
		}

		// 細かいので配列にはせずに一つの要素で格納して、 false(再生出来る)を返す
		m_PlayBGM_Path = path;
		return false;
	}

	/// <summary>
	/// 登録されたBGMのAudioPlayerが再生中かを返す
	/// </summary>
	private bool IsBGMPlaying()
	{
		for (int i = 0; i < m_AudioPlayerList.Count; i++)
		{
			if (m_AudioPlayerList[i].AudioPlayerType == AudioPlayerType.BGM && m_AudioPlayerList[i].AudioSource.isPlaying)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// AudioPlayerリストに追加する
	/// </summary>
	/// <param name="audioPlayer"></param>
	public void AddAudioPlayerList(AudioPlayer audioPlayer)
	{
		// 既に追加されていたら何もしない
		if (m_AudioPlayerList.Contains(audioPlayer))
		{
			return;
		}

		// 音量設定
		SetUpVolume(audioPlayer);

		// リストに追加
		m_AudioPlayerList.Add(audioPlayer);
	}

	/// <summary>
	/// Types outside the five listed keep the volume their AudioSource already has.
	/// </summary>
	private void SetUpVolume(AudioPlayer audioPlayer)
	{
		switch (audioPlayer.AudioPlayerType)
		{
			case AudioPlayerType.BGM:
				audioPlayer.AudioSource.volume = m_BGM_Volume;
				break;

			case AudioPlayerType.Se2D:
			case AudioPlayerType.Se3D:
				audioPlayer.AudioSource.volume = m_SeVolume;
				break;

			case AudioPlayerType.Voice2D:
			case AudioPlayerType.Voice3D:
				audioPlayer.AudioSource.volume = m_VoiceVolume;
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// AudioPlayerリストから削除する
	/// </summary>
	/// <param name="audioPlayer"></param>
	public void RemoveAudioPlayerList(AudioPlayer audioPlayer)
	{
		// 入ってないので削除する必要なし
		if (!m_AudioPlayerList.Contains(audioPlayer))
		{
			return;
		}

		// リストから削除
		m_AudioPlayerList.Remove(audioPlayer);
	}

	/// <summary>
	/// Playする為のAudioPlayerリストを取得する。指定されたタイプ・IDが無かった場合は空リストを返す
	/// </summary>
	/// <param name="id"></param>
	/// <param name="audioPlayerType"></param>
	/// <returns></returns>
	public List<AudioPlayer> GetSelectAudioPlayerList(string id, AudioPlayerType audioPlayerType)
	{
		// An empty list is returned when nothing matches; both the ID and the type must match.
		List<AudioPlayer> selectAudioPlayerList = new List<AudioPlayer>();

		for (int i = 0; i < m_AudioPlayerList.Count; i++)
		{
			if (m_AudioPlayerList[i].ID != id)
			{
				continue;
			}

			if (m_AudioPlayerList[i].AudioPlayerType != audioPlayerType)
			{
				continue;
			}

			selectAudioPlayerList.Add(m_AudioPlayerList[i]);
		}

		return selectAudioPlayerList;
	}
}

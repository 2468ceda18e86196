/*
 * Wraps one AudioSource per component and registers it with AudioManager, so static calls can find
 * players by an ID string plus an AudioPlayerType and play, stop, pause or resume every match. A
 * static Play builds a resource path from the type's folder and the sound name, asks the manager
 * whether to suppress the request, loads the clip and hands it to each matched player's instance
 * Play. Players register in Start and unregister in OnDestroy, so a player can only be found
 * between the two. An optional callback runs from a coroutine that polls the source until it
 * stops.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// AudioPlayer
/// 
/// Description
/// Audioの処理をまとめたスクリプト
/// インスペクター参照でも再生処理を行いたい時に使用する
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{
	//
	// 定義
	//


	//
	// 定数
	//

	//
	// イベントハンドラ
	//

	// 再生が完了した時に呼ばれる
	public delegate void PlayFinishedDelegate();

	//
	// メンバ変数
	//

	// インスペクター設定 : Audioタイプ列挙
	[SerializeField]
	private AudioPlayerType m_AudioPlayerType;

	// インスペクター設定 : 再生に使用するAudioSource
	[SerializeField]
	private AudioSource m_AudioSource;

	// インスペクター設定 : 再生IDを格納する変数
	[SerializeField]
	private string m_ID = string.Empty;


	//
	// プロパティ
	//

	public string ID
	{
		get
		{
			return m_ID;
		}
	}

	public AudioPlayerType AudioPlayerType
	{
		get
		{
			return m_AudioPlayerType;
		}
	}

	public AudioSource AudioSource
	{
		get
		{
			return m_AudioSource;
		}
	}

	//
	// パブリック関数
	//

	//
	// プライベート関数
	//

	// Use this for initialization
	void Awake()
	{

	}

	// Use this for initialization
	void Start()
	{
		// RequireComponent guarantees an AudioSource on this GameObject, so this lookup finds one
		// when the inspector field was left empty.
		if (m_AudioSource == null)
		{
			Debug.LogWarning(gameObject.name + ".m_AudioSourceがインスペクター参照設定がされていませんでした。\u3000コード内で取得処理をします。");

			m_AudioSource = gameObject.GetComponent<AudioSource>();
		}

		// The player still registers after this warning; the manager matches players by exact ID
		// comparison, so only calls that pass this same ID reach it. Registering also applies the
		// current volume for its type.
		if (string.IsNullOrEmpty(m_ID))
		{
			Debug.LogWarning(gameObject.name + "m_IDが設定されていません。");
		}

		// AudioPlayerリストに追加
		AudioManager.Instance.AddAudioPlayerList(this);


	}

	/// <summary>
	/// Start reaches the manager without a null check, but here the instance may already be gone,
	/// so unregistering is skipped instead of failing.
	/// </summary>
	void OnDestroy()
	{
		if (AudioManager.Instance != null)
		{
			// AudioPlayerリストから削除
			AudioManager.Instance.RemoveAudioPlayerList(this);
		}
	}
	
	/// <summary>
	/// audioClipで指定されたClipを再生します。再生にはAudioPlayerTypeの種類に応じた処理を呼び出します。
	/// </summary>
	/// <param name="audioClip"></param>
	/// <param name="isLoop"></param>
	private void Play(AudioClip audioClip, bool isLoop = false, PlayFinishedDelegate callback = null)
	{		
		// BGM replaces whatever the source was playing and uses isLoop; every other type uses
		// PlayOneShot, which layers the clip over sounds already on the source and ignores isLoop.
		switch (m_AudioPlayerType)
		{
			case AudioPlayerType.BGM:
				// BGMの場合は出来るだけ再生をさせたいので停止してから再生処理を行う
				m_AudioSource.Stop();
				// ループ再生指定
				m_AudioSource.loop = isLoop;
				// 再生
				m_AudioSource.clip = audioClip;
				m_AudioSource.Play();
				break;

			default:
				// BGM以外のAudioタイプはかぶりや再生漏れを防ぐ為に一停止せずに再生する
				m_AudioSource.PlayOneShot(audioClip);
				break;
		}

		// コールバックが指定されていない場合は完了判定処理無し
		if (callback == null)
		{
			// Without a callback, nothing tracks when playback ends.
			return;
		}

		// 完了を判定する : 再生時間を待ちクリティカル対策
		StartCoroutine(CheckPlayFinishedCoroutine(m_AudioSource, callback));
	}

	/// <summary>
	/// PlayFinishedDelegateに入力されたCallbackを呼び出すまでまち時間を持たせます
	/// </summary>
	/// <returns></returns>
	private IEnumerator CheckPlayFinishedCoroutine(AudioSource audioSource, PlayFinishedDelegate callback)
	{
		// Polls once per frame until the source stops or is destroyed. isPlaying also counts
		// one-shots, so the callback waits for every sound on the source. For a looping BGM it
		// fires only after the source is stopped or paused.
		while (audioSource != null)
		{
			// 再生が終わっていたらループを抜ける
			if (!audioSource.isPlaying)
			{
				break;
			}

			// 待ち時間を作る
			yield return null;
		}

		// Callbackを呼び出す
		callback();
	}


	/// <summary>
	/// SoundPathに入力されたサウンド(AudioClip)を typeで指定されたAudioPlayerType のAudioPlayer(AudioSource)を取得して再生します
	/// </summary>
	/// <param name="soundName"></param>
	/// <param name="id"></param>
	/// <param name="audioPlayerType"></param>
	public static void Play(string soundName, string id, AudioPlayerType audioPlayerType, bool isLoop = false, PlayFinishedDelegate callback = null)
	{
		// Each type picks a folder, e.g. PlayBGM("Title") loads "Sounds/BGM/Title" and
		// PlaySe2D("Hit") loads "Sounds/SE/Hit". A suppressed request returns before loading, so
		// its callback is never called.
		string soundPath = string.Empty;

		switch (audioPlayerType)
		{
			// BGM is suppressed only when this path was the last one requested and a BGM player is
			// still playing.
			case AudioPlayerType.BGM:
				soundPath = "Sounds/BGM/" + soundName;
				// 同じBGMが再生されそうな場合は抑制する
				if (AudioManager.Instance.CheckPlayBGMPath(soundPath))
				{
					return;
				}
				break;

			// Se2D and Voice2D share one per-frame path list in the manager, which its LateUpdate
			// clears; a second request for the same path in the same frame returns here.
			case AudioPlayerType.Se2D:
				soundPath = "Sounds/SE/" + soundName;
				// 同じフレームであった場合は抑制する
				if (AudioManager.Instance.CheckOneFramePlay2DSe_VoicePath(soundPath))
				{
					return;
				}
				break;

			// 3D effects and voices skip suppression, so one path can play several times in a
			// frame.
			case AudioPlayerType.Se3D:
				soundPath = "Sounds/SE/" + soundName;
				break;

			case AudioPlayerType.Voice2D:
				soundPath = "Sounds/Voice/" + soundName;
				// 同じフレームであった場合は抑制する
				if (AudioManager.Instance.CheckOneFramePlay2DSe_VoicePath(soundPath))
				{
					return;
				}
				break;

			case AudioPlayerType.Voice3D:
				soundPath = "Sounds/Voice/" + soundName;
				break;

			default:
				break;
		}

		// AudioClipをリソースロード
		AudioClip audioClip = ResourceLoader.Load(soundPath) as AudioClip;
		if (audioClip == null)
		{
			// The suppression check has already recorded the path, so a failed load still counts
			// as this frame's request or as the current BGM path.
			Debug.LogError("AudioPlayer : サウンドパス" + soundPath + "の読み込みが出来ませんでした。\u3000処理を中断します。");
			return;
		}

		// 指定されたID・オーディオ再生タイプのAudioPlayerを取得
		List<AudioPlayer> selectAudioPlayerList = AudioManager.Instance.GetSelectAudioPlayerList(id, audioPlayerType);
		if (selectAudioPlayerList.Count == 0)
		{
			Debug.LogWarning("指定されたID・オーディオタイプ : " + id + "・" + audioPlayerType.ToString() + "のAudioPlayerは見つかりませんでした。");
			return;
		}

		if (audioPlayerType != AudioPlayerType.BGM)
		{
			// BGM以外は全ての設定されたAudioPlayerを再生する
			for (int i = 0; i < selectAudioPlayerList.Count; i++)
			{
				// Every matching player plays the clip and starts its own wait, so with a callback
				// and three matching players the callback runs three times.
				selectAudioPlayerList[i].Play(audioClip: audioClip, isLoop: isLoop, callback: callback);
			}
		}
		else
		{
			// BGMはID候補が二つ以上あった時にユーザーサイドで処理されたい事が有りえないので

			int firstPlayCount = 0;
			// Only the first match in registration order gets the clip; any later match that is
			// still playing is stopped, so one BGM sounds per ID.
			for (int i = 0; i < selectAudioPlayerList.Count; i++)
			{
				// 一回目の再生はBGMのとしての鳴らしたいAudioPlayerを想定。二回目以降は同じAudioPlayerで停止していなかった時の処理
				if (firstPlayCount == 0)
				{
					selectAudioPlayerList[i].Play(audioClip: audioClip, isLoop: isLoop, callback: callback);
					++firstPlayCount;
				}
				else if (selectAudioPlayerList[i].AudioSource.isPlaying)
				{
					// このままでは再生してしまいBGMの再生抑制処理を意味を無くしてしまう。
					selectAudioPlayerList[i].AudioSource.Stop();
				}
			}
		}
	}

	/// <summary>
	/// 指定された再生IDとAudioPlayerType からAudioPlayerを取り出して停止処理をします
	/// </summary>
	/// <param name="id"></param>
	/// <param name="audioPlayerType"></param>
	public static void Stop(string id, AudioPlayerType audioPlayerType)
	{
		// 指定されたID・オーディオ再生タイプのAudioPlayerを取得
		List<AudioPlayer> selectAudioPlayerList = AudioManager.Instance.GetSelectAudioPlayerList(id, audioPlayerType);
		if (selectAudioPlayerList.Count == 0)
		{
			Debug.LogWarning("指定されたID・オーディオタイプ : " + id + "・" + audioPlayerType.ToString() + "のAudioPlayerは見つかりませんでした。");
			return;
		}

		// 全ての設定されたAudioPlayerを停止する
		for (int i = 0; i < selectAudioPlayerList.Count; i++)
		{
			selectAudioPlayerList[i].AudioSource.Stop();
		}
	}

	/// <summary>
	/// 指定された再生IDとAudioPlayerType からAudioPlayerを取り出してポーズ処理をします
	/// </summary>
	/// <param name="id"></param>
	/// <param name="audioPlayerType"></param>
	public static void Pause(string id, AudioPlayerType audioPlayerType)
	{
		// 指定されたID・オーディオ再生タイプのAudioPlayerを取得
		List<AudioPlayer> selectAudioPlayerList = AudioManager.Instance.GetSelectAudioPlayerList(id, audioPlayerType);
		if (selectAudioPlayerList.Count == 0)
		{
			Debug.LogWarning("指定されたID・オーディオタイプ : " + id + "・" + audioPlayerType.ToString() + "のAudioPlayerは見つかりませんでした。");
			return;
		}

		// 全ての設定されたAudioPlayerをポーズする
		for (int i = 0; i < selectAudioPlayerList.Count; i++)
		{
			selectAudioPlayerList[i].AudioSource.Pause();
		}
	}

	/// <summary>
	/// 指定された再生IDとAudioPlayerType からAudioPlayerを取り出して再生処理をします
	/// </summary>
	/// <param name="id"></param>
	/// <param name="audioPlayerType"></param>
	public static void Restart(string id, AudioPlayerType audioPlayerType)
	{
		List<AudioPlayer> selectAudioPlayerList = AudioManager.Instance.GetSelectAudioPlayerList(id, audioPlayerType);
		if (selectAudioPlayerList.Count == 0)
		{
			Debug.LogWarning("指定されたID・オーディオタイプ : " + id + "・" + audioPlayerType.ToString() + "のAudioPlayerは見つかりませんでした。");
			return;
		}

		for (int i = 0; i < selectAudioPlayerList.Count; i++)
		{
			// 再生中処理
			if (selectAudioPlayerList[i].AudioSource.isPlaying)
			{
				// Players that are already sounding are left alone; the others get
				// AudioSource.Play on the clip their source holds, which only the BGM branch of
				// the instance Play assigns.
				continue;
			}

			// 再生
			selectAudioPlayerList[i].AudioSource.Play();
		}
	}


	// 3D SoundEffect
	public static void PlaySe3D(string soundName, string id, PlayFinishedDelegate callback = null)
	{
		Play(soundName: soundName, id: id, audioPlayerType: AudioPlayerType.Se3D, isLoop: false, callback: callback);
	}

	public static void StopSe3D(string id)
	{
		Stop(id: id, audioPlayerType: AudioPlayerType.Se3D);
	}


	// 3D VoicePlayer
	public static void PlayVoice3D(string soundName, string id, PlayFinishedDelegate callback = null)
	{
		Play(soundName: soundName, id: id, audioPlayerType: AudioPlayerType.Voice3D, isLoop: false, callback: callback);
	}

	public static void StopVoice3D(string id)
	{
		Stop(id: id, audioPlayerType: AudioPlayerType.Voice3D);
	}


	// BGM
	public static void PlayBGM(string soundName, string id = "BGM", bool isLoop = true, PlayFinishedDelegate callback = null)
	{
		// BGM defaults to looping and to the "BGM" ID, so a plain PlayBGM(name) reaches players
		// registered under that ID.
		Play(soundName: soundName, id: id, audioPlayerType: AudioPlayerType.BGM, isLoop: isLoop, callback: callback);
	}

	public static void StopBGM(string id = "BGM")
	{
		Stop(id: id, audioPlayerType: AudioPlayerType.BGM);
	}
	
	public static void PauseBGM(string id = "BGM")
	{
		Pause(id: id, audioPlayerType: AudioPlayerType.BGM);
	}

	/// <summary>
	/// A one-argument call resolves here and always targets BGM players; other types need the
	/// two-argument Restart.
	/// </summary>
	public static void Restart(string id = "BGM")
	{
		Restart(id: id, audioPlayerType: AudioPlayerType.BGM);
	}


	// 2D SoundEffect
	public static void PlaySe2D(string soundName, string id = "Se2D", PlayFinishedDelegate callback = null)
	{
		Play(soundName: soundName, id: id, audioPlayerType: AudioPlayerType.Se2D, isLoop: false, callback: callback);
	}

	/// <summary>
	/// A player id by name: the sound plays on the player whose id is the member's name.
	/// </summary>
	public enum AudioBusType
	{
		Se2D,
	}

	public static void PlaySe2D(string soundName, AudioBusType bus, PlayFinishedDelegate callback = null)
	{
		// Enum ToString yields the member name, so AudioBusType.Se2D reaches the same players as
		// the default "Se2D" ID.
		PlaySe2D(soundName, bus.ToString(), callback);
	}

	public static void StopSe2D(string id = "Se2D")
	{
		Stop(id: id, audioPlayerType: AudioPlayerType.Se2D);
	}


	// 2D VoicePlayer
	public static void PlayVoice2D(string soundName, string id = "Voice2D", PlayFinishedDelegate callback = null)
	{
		Play(soundName: soundName, id: id, audioPlayerType: AudioPlayerType.Voice2D, isLoop: false, callback: callback);
	}

	public static void StopVoice2D(string id = "Voice2D")
	{
		Stop(id: id, audioPlayerType: AudioPlayerType.Voice2D);
	}
}

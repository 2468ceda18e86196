/*
 * Drives the lifetime of one spawned effect object. Awake gathers every SkeletonAnimation,
 * Animation, Animator, particle system and UV scroll beneath it. Then each frame it pushes the
 * global GameSystem time scale into them and counts scaled frames until the play time runs out.
 * Start registers the instance in a shared static list, plays its optional sound and voice, and
 * starts an attached battle effect driver. The static EffectPause walks that list to pause or
 * resume every registered effect across all component kinds at once. Destruction requested by the
 * timer or by DestroyRequest runs through a one-shot flag and a coroutine that waits for the
 * driver's own teardown before removing the instance from the list and destroying its GameObject.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EffectBehaviour : MonoBehaviour {

    /// <summary>
    /// Holds the started, not yet removed effects: entries are added in Start, removed one by one
    /// in DestroyActually and cleared all at once by ResetStaticValues.
    /// </summary>
    public static List<EffectBehaviour> EffectBehaviourList = new List<EffectBehaviour>();

    /// <summary>
    /// Scaled frame counter: grows by the current TimeScale on each unpaused frame and is compared
    /// against m_PlayTime times the target frame rate.
    /// </summary>
    float m_PlayTimeCount = 0;

    /// <summary>
    /// Lifetime in seconds; Update converts it to frames by multiplying with
    /// Application.targetFrameRate.
    /// </summary>
    public float m_PlayTime = 1.0f;

    /// <summary>
    /// Set by EffectPause; while true, Update neither advances the counter nor reapplies time
    /// scales.
    /// </summary>
    public bool m_IsPause = false;

    public string m_SE_Name = string.Empty;

    public string m_VoiceName = string.Empty;

    /// <summary>
    /// When true, the effect stays alive after its play time elapses and ends only through
    /// DestroyRequest or an outside destruction of the object.
    /// </summary>
    public bool m_PlayTimeOutDontDestroy = false;

    /// <summary>
    /// These inspector-assigned lists are topped up in Awake with matching components from all
    /// children, including inactive ones, so they may start out empty or null.
    /// </summary>
    [SerializeField]
    List<ParticleSystem> m_ParticleSystemList;

	[SerializeField]
	List<Animation> m_AnimationList;

	[SerializeField]
    List<SkeletonAnimation> m_SkeletonAnimationList;

    [SerializeField]
    List<MiderixUVScroll> m_UVScrollList;

	[SerializeField]
	List<Animator> m_AnimatorList;

    /// <summary>
    /// エフェクトドライバ
    /// </summary>
    public BattleEffectDriver m_BattleEffectDriver = null;

    [SerializeField]
    RectTransform m_EffectRectTransform;

    /// <summary>
    /// Returns the live list, not a copy, so changes made by callers affect the pausing and time
    /// scaling done here.
    /// </summary>
    public List<ParticleSystem> ParticleSystemList {
        get {
            return m_ParticleSystemList;
        }
    }

    public RectTransform EffectRectTransform {
        get {
            return m_EffectRectTransform;
        }
    }

	/// <summary>
	/// Each found component is added only if it is absent, so entries already set in the inspector
	/// are not duplicated, and a list whose serialized value is null is created on demand. Awake
	/// runs before Start, so the lists are complete before the first Update.
	/// </summary>
	void Awake()
	{
		// スラ
		SkeletonAnimation[] skeletonAnimation = GetComponentsInChildren<SkeletonAnimation>(true);
		if (skeletonAnimation != null)
		{
			if (m_SkeletonAnimationList == null) m_SkeletonAnimationList = new List<SkeletonAnimation>();
			for (int i = 0; i < skeletonAnimation.Length; ++i)
			{
				if (!m_SkeletonAnimationList.Contains(skeletonAnimation[i]))
				{
					m_SkeletonAnimationList.Add(skeletonAnimation[i]);
				}
			}
		}

		// Animation
		Animation[] animationArray = GetComponentsInChildren<Animation>(true);
		if (animationArray != null)
		{
			if (m_AnimationList == null) m_AnimationList = new List<Animation>();
			for (int i = 0; i < animationArray.Length; ++i)
			{
				if (!m_AnimationList.Contains(animationArray[i]))
				{
					m_AnimationList.Add(animationArray[i]);
				}
			}
		}

		// Animator
		Animator[] animatorArray = GetComponentsInChildren<Animator>(true);
		if (animatorArray != null)
		{
			if (m_AnimatorList == null) m_AnimatorList = new List<Animator>();
			for (int i = 0; i < animatorArray.Length; ++i)
			{
				if (!m_AnimatorList.Contains(animatorArray[i]))
				{
					m_AnimatorList.Add(animatorArray[i]);
				}
			}
		}

		// パーティカル
		ParticleSystem[] particleSystemArray = GetComponentsInChildren<ParticleSystem>(true);
		if (particleSystemArray != null)
		{
			if (m_ParticleSystemList == null) m_ParticleSystemList = new List<ParticleSystem>();
			for (int i = 0; i < particleSystemArray.Length; ++i)
			{
				if (!m_ParticleSystemList.Contains(particleSystemArray[i]))
				{
					m_ParticleSystemList.Add(particleSystemArray[i]);
				}
			}
		}

		// スクロールのポーズの設定
		MiderixUVScroll[] miderixUVScrollArray = GetComponentsInChildren<MiderixUVScroll>(true);
		if (miderixUVScrollArray != null) 
		{
			if (m_UVScrollList == null) m_UVScrollList = new List<MiderixUVScroll>();
			for (int i = 0 ; i < miderixUVScrollArray.Length ; ++i) 
            {
				if (!m_UVScrollList.Contains(miderixUVScrollArray[i]))
				{
					m_UVScrollList.Add(miderixUVScrollArray[i]);
				}
			}
		}
	}

    /// <summary>
    /// Registration happens here rather than in Awake, so an effect whose Start has not run yet is
    /// not reached by the static EffectPause.
    /// </summary>
    void Start()
    {
        //エフェクトビヘイビアリストに登録
        EffectBehaviourList.Add(this);
        //SEを再生
        if (!string.IsNullOrEmpty(m_SE_Name))
        {
            // An empty or null name skips playback. The sound plays as 2D on the "Se2D" channel,
            // and the voice below plays on "Voice2D".
            AudioPlayer.PlaySe2D(m_SE_Name, "Se2D", null);
        }

        //VoiceSEを再生
        if (!string.IsNullOrEmpty(m_VoiceName))
        {
            AudioPlayer.PlayVoice2D(m_VoiceName, "Voice2D", null);
        }

        //エフェクトドライバが存在する場合はそのコルーチンを開始
        if (m_BattleEffectDriver != null && m_BattleEffectDriver.IsValid)
        {
            // The driver's main coroutine runs on this MonoBehaviour, so it stops when this object
            // is destroyed or deactivated.
            StartCoroutine(m_BattleEffectDriver.EffectMainCoroutine());
        }
    }

    /// <summary>
    /// アプデ
    /// </summary>
    void Update()
    {
        // Once destruction has begun, the effect stops counting and no longer touches time scales,
        // leaving the driver's teardown coroutine in control.
        if (m_BootDestroyCoroutine)
        {
            return;
        }

        if (m_IsPause) return;

        TimeScaleUpdate();

        m_PlayTimeCount += SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;

        // With m_PlayTime 1.0 and a target frame rate of 60, the threshold is 60. At TimeScale 1
        // that takes 60 frames, at 0.5 it takes 120, and at 0 the effect never expires.
        if (!(m_PlayTime * Application.targetFrameRate <= m_PlayTimeCount))
        {
            return;
        }

        // An expired effect flagged to persist returns here on every later frame, still applying
        // time scales but never destroying itself.
        if (m_PlayTimeOutDontDestroy) return;

        // 死への誘い
        Destroy();
    }

    /// <summary>
    /// Animationを止める
    /// </summary>
    /// <param name="isPause"></param>
    public void AnimationPause(bool isPause)
    {
        if (m_AnimationList == null)
        {
            return;
        }

        // Remove returns true while a null entry is found, so this strips every destroyed
        // Animation before the loops below dereference entries.
        while (m_AnimationList.Remove(null)) { ; }

        if (isPause)
        {
            for (int i = 0; i < m_AnimationList.Count; ++i)
            {
                if (m_AnimationList[i].clip == null) return;
                // Stop rewinds rather than freezes, so resuming with Play restarts the default
                // clip from its beginning.
                m_AnimationList[i].Stop();
            }
            return;
        }

        for (int i = 0; i < m_AnimationList.Count; ++i)
        {
            if (m_AnimationList[i].clip == null) return;
            m_AnimationList[i].Play();
        }
    }

	/// <summary>
    /// Animatorを止める
	/// </summary>
	/// <param name="isPause"></param>
	public void AnimatorPause(bool isPause)
	{
		if (m_AnimatorList == null)
		{
			return;
		}

		// Pausing sets speed to 0. Resuming restores the current global TimeScale, which
		// TimeScaleUpdate also reapplies every frame once m_IsPause is false.
		if (isPause)
		{
			for (int i = 0; i < m_AnimatorList.Count; ++i)
			{
				if (m_AnimatorList[i] == null) continue;
				m_AnimatorList[i].speed = 0;
			}
			return;
		}

		for (int i = 0; i < m_AnimatorList.Count; ++i)
		{
			if (m_AnimatorList[i] == null) continue;
			m_AnimatorList[i].speed = SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
		}
	}

    /// <summary>
    /// 指定のAnimatorのアニメ再生が終わっているか
    /// </summary>
    /// <param name="stateName"></param>
    /// <returns></returns>
    public bool IsAnimatorEnd(string stateName)
    {
        // The hash is compared with shortNameHash, so the name must be the bare state name, not a
        // layer-qualified path.
        return IsAnimatorEnd(Animator.StringToHash(stateName));
    }

    /// <summary>
    /// 指定のAnimatorのアニメ再生が終わっているか
    /// </summary>
    /// <param name="stateNameHash"></param>
    /// <returns></returns>
    public bool IsAnimatorEnd(int stateNameHash)
    {
        // Only layers whose current state matches the hash are checked. The result is false as
        // soon as one of them has a length greater than GetTime(), for example a length of 2.0
        // with GetTime() at 1.5. With no list, no animators or no matching layer, it returns true.
        if (m_AnimatorList != null)
        {
            for (int i = 0; i < m_AnimatorList.Count; ++i)
            {
                if (m_AnimatorList[i] == null) continue;
                var animator = m_AnimatorList[i];
                int layerCount = animator.layerCount;
                for (int layerIndex = 0; layerIndex < layerCount; ++layerIndex)
                {
                    AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layerIndex);
                    if (stateNameHash != info.shortNameHash) continue;

                    if (info.length > animator.GetTime())
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

	/// <summary>
	/// パティクルみたいにエフェクトの生成時間を指定タイマーの時間に飛ばす
	/// <para>終了ポイントに飛ばす。飛ばしてるあいだは時間が止まっているようにみせる</para>
	/// </summary>
	public void AnimationSeekEnd()
	{
		if (m_AnimatorList != null)
		{
			for (int i = 0; i < m_AnimatorList.Count; ++i)
			{
				Animator animator = m_AnimatorList[i];
				if (animator == null) continue;
				// Animators that are not yet initialized are skipped, so state info is queried
				// only on initialized ones.
				if (!animator.isInitialized) continue;

				int layerCount = animator.layerCount;
				for (int layerIndex = 0; layerIndex < layerCount; ++layerIndex)
				{
					AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layerIndex);
					// Restarts each layer's current state at normalized time 1,
					// which moves it to the end in one step.
					animator.Play(info.fullPathHash, layerIndex, 1f);
				}
			}
		}

		if (m_ParticleSystemList != null)
		{
			for (int i = 0; i < m_ParticleSystemList.Count; ++i)
			{
				if (null == m_ParticleSystemList[i]) continue;
				// Setting time to duration jumps each system to the end of its cycle before Stop
				// halts emission.
				m_ParticleSystemList[i].time = m_ParticleSystemList[i].duration;
				m_ParticleSystemList[i].Stop();
			}
		}
	}

    /// <summary>
    /// パティクルのポーズ
    /// </summary>
    /// <param name="isPause"></param>
    public void ParticleSystemPause(bool isPause)
    {
        if (m_ParticleSystemList == null)
        {
            return;
        }

        if (isPause)
        {
            for (int i = 0; i < m_ParticleSystemList.Count; ++i)
            {
                if (null == m_ParticleSystemList[i]) continue;
                m_ParticleSystemList[i].Pause();
            }
            return;
        }

        // Play on a paused system resumes from where Pause left it rather than restarting.
        for (int i = 0; i < m_ParticleSystemList.Count; ++i)
        {
            if (null == m_ParticleSystemList[i]) continue;
            m_ParticleSystemList[i].Play();
        }
    }

    /// <summary>
    /// スロのポーズ
    /// </summary>
    /// <param name="isPause"></param>
    public void SkeletonAnimationPause(bool isPause)
    {
        if (m_SkeletonAnimationList == null)
        {
            return;
        }

        for (int i = 0; i < m_SkeletonAnimationList.Count; ++i)
        {
            // Pausing clears each skeleton's valid flag, and resuming sets it back to true.
            if (m_SkeletonAnimationList[i] != null) m_SkeletonAnimationList[i].valid = !isPause;
        }
    }

    /// <summary>
    /// スクロールのポーズ
    /// </summary>
    /// <param name="isPause"></param>
    public void UVScrollPause( bool isPause )
    {
        if ( m_UVScrollList == null ) {
            return;
        }

        for ( int i = 0 ; i < m_UVScrollList.Count ; i++ ) {
            if ( m_UVScrollList[i] != null ) m_UVScrollList[i].Pause( isPause );
        }
    }

    /// <summary>
    /// エフェクトドライバのポーズ
    /// </summary>
    /// <param name="isPause"></param>
    public void BattleEffectDriverPause( bool isPause )
    {
        if ( m_BattleEffectDriver != null && m_BattleEffectDriver.IsValid )
        {
            m_BattleEffectDriver.Pause( isPause );
        }
    }

    /// <summary>
    /// エフェクトのポーズ
    /// </summary>
    /// <param name="effect"></param>
    /// <param name="isPause"></param>
    static void EffectPause( EffectBehaviour effect, bool isPause )
    {
        // m_IsPause is set first. While it is true, Update skips TimeScaleUpdate, so the speeds
        // zeroed by the calls below are not restored on the next frame.
        effect.m_IsPause = isPause;
        effect.AnimationPause( isPause );
        effect.SkeletonAnimationPause( isPause );
        effect.ParticleSystemPause( isPause );
		effect.AnimatorPause(isPause);
        effect.UVScrollPause( isPause );
        effect.BattleEffectDriverPause( isPause );
    }

    /// <summary>
    /// エフェクトのポーズ
    /// </summary>
    /// <param name="isPause"></param>
    static public void EffectPause( bool isPause )
    {
        for ( int i = 0 ; i < EffectBehaviourList.Count ; i++ ) {
            EffectPause( EffectBehaviourList[i], isPause );
        }
    }

    /// <summary>
    /// 時間のスケール
    /// </summary>
    void TimeScaleUpdate()
    {
        //パクルのタイムスケールの設定
        if (m_ParticleSystemList != null)
        {
            // Runs from Update on every unpaused frame that is not being destroyed, so a TimeScale
            // change reaches particles, skeletons, Animations and Animators within one frame. UV
            // scrolls and the driver are not scaled here.
            for (int i = 0; i < m_ParticleSystemList.Count; ++i)
            {
                if (m_ParticleSystemList[i] != null)
                {
                    m_ParticleSystemList[i].playbackSpeed = SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
                }
            }
        }

        //スロのタイムスケールの設定
        if (m_SkeletonAnimationList != null)
        {
            for (int i = 0; i < m_SkeletonAnimationList.Count; ++i)
            {
                if (m_SkeletonAnimationList[i] != null)
                {
                    m_SkeletonAnimationList[i].timeScale = SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
                }
            }
        }

		//アニメーションのタイムスケール
		if (m_AnimationList != null) {
			for (int i = 0; i < m_AnimationList.Count; ++i) {
				if (m_AnimationList[i] == null) continue;
				// Every AnimationState of the component gets the new speed, not only the one
				// currently playing.
				foreach (AnimationState state in m_AnimationList [i]) {
					state.speed = SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
				}
			}
		}

		//アニメーターのタイムスケールの設定
		if (m_AnimatorList != null)
		{
			for (int i = 0; i < m_AnimatorList.Count; ++i)
			{
				if (null == m_AnimatorList[i]) continue;
				m_AnimatorList[i].speed = SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;
			}
		}
	}

    /// <summary>
    /// Sorting values last passed to SetSortingLayer, set to the Game layer at order 0 until then
    /// and exposed read-only below.
    /// </summary>
    SortingLayerType m_SortingLayerType = SortingLayerType.Game;

    public SortingLayerType SortingLayerType {
        get {
            return m_SortingLayerType;
        }
    }

    int m_SortingOrder = 0;

    public int SortingOrder {
        get {
            return m_SortingOrder;
        }
    }

    public void SetSortingLayer( SortingLayerType type, int order )
    {
        m_SortingLayerType = type;
        m_SortingOrder = order;
        // Applies the layer and order to this GameObject through GameUtility; the stored fields
        // only mirror the last call.
        GameUtility.SetSortingLayer( gameObject, type, order );
    }

    /// <summary>
    /// エフェクトドライバの登録
    /// </summary>
    /// <param name="driver"></param>
    public void RegisterEffectDriver( BattleEffectDriver driver )
    {
        // Replaces any earlier driver. Start is the only place its main coroutine is launched, so
        // a driver registered after Start does not get it started here.
        m_BattleEffectDriver = driver;
    }

    /// <summary>
    /// 破棄のリクエスト
    /// </summary>
    public void DestroyRequest()
    {
        Destroy();
    }

    /// <summary>
    /// 破棄コルーチンの開始
    /// </summary>
    void Destroy()
    {
        // The flag makes repeated requests harmless: only the first one starts the teardown
        // coroutine, and the flag also halts Update.
        if ( m_BootDestroyCoroutine ) {
            return;
        }

        m_BootDestroyCoroutine = true;
        StartCoroutine( DestroyCoroutine() );
    }

    void DestroyActually()
    {
        // The instance is removed from the shared list before destruction, so later EffectPause
        // calls no longer reach it.
        EffectBehaviourList.Remove( this );
        Destroy( this.gameObject );

    }

    IEnumerator DestroyCoroutine()
    {
		if (m_BattleEffectDriver != null && m_BattleEffectDriver.IsValid) 
        {
			// Waiting on the nested coroutine delays the destruction of the object until the
			// driver's own teardown has finished.
			yield return StartCoroutine (m_BattleEffectDriver.DestroyCoroutine ());
		}

        DestroyActually();
    }

    /// <summary>
    /// True from the first Destroy call onward; nothing in this class clears it.
    /// </summary>
    [SerializeField]
    bool m_BootDestroyCoroutine = false;

    void OnDestroy()
    {
        // Unity calls this for any destruction of the object, so the driver's OnDestroy runs even
        // when DestroyCoroutine did not. The field is then cleared, so a later check sees no
        // driver.
        if ( m_BattleEffectDriver != null && m_BattleEffectDriver.IsValid ) {
            m_BattleEffectDriver.OnDestroy();
            m_BattleEffectDriver = null;
        }
    }

    /// <summary>
    /// Empties the shared list without destroying any effects, leaving those instances alive but
    /// out of reach of EffectPause.
    /// </summary>
    public static void ResetStaticValues()
    {
        EffectBehaviourList.Clear();
    }
}

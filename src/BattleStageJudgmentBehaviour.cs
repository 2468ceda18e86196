/*
 * Watches a running battle, decides whether it ends in a clear, a continue or a game over
 * according to the stage's mission type, and then plays the ending: slow motion, a white flash on
 * a clear, a gradual time-scale restore, unit animations, a sound effect and the chosen popup,
 * before opening the result screen. ShowJudgmentObjectUI is the coroutine that drives all of this.
 * It calls Judgment once per unpaused Play frame, and Judgment writes m_JudgmentType and
 * m_ResultState from the Is* checks. Awake saves the BGM volume and OnDestroy restores it, because
 * a clear lowers that volume.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Singleton whose public coroutine, ShowJudgmentObjectUI, runs the whole end-of-battle sequence
/// from judgement to result screen.
/// </summary>
public class BattleStageJudgmentBehaviour : SingletonMonoBehaviour<BattleStageJudgmentBehaviour>
{

		/// <summary>
		/// Backplate shown once the slow-motion phase ends (BackplateSetting) and taken down again
		/// when the player chooses to continue (BackplateReset); Awake logs an error if it is
		/// unassigned.
		/// </summary>
		[SerializeField]
		private BackplateBehaviour m_BackplateBehaviour;

		/// <summary>
		/// Result screen; its GameObject is activated at the very end of the judgement sequence for
		/// every mission except the tutorial.
		/// </summary>
		[SerializeField]
		private BattleStageResultBehaviour m_BattleStageResultBehaviour;

		//要素を増やせばボスのみとかも表示可能
		//クリアポップアップ
		[SerializeField]
		private GameObject m_ShowStageClearEffect;


		/// <summary>
		/// Sorting layer applied, together with m_EffectSortingOrder, to each of the three popups
		/// after they are parented under this object.
		/// </summary>
		[SerializeField]
		private SortingLayerType m_EffectSortingLayerType = SortingLayerType.UI;

		//ゲームオーバーポップアップ
		[SerializeField]
		private GameObject m_ShowGameOverEffect;


		//タイムアップポップアップ
		[SerializeField]
		private GameObject m_ShowTimeUpEffect;



		/// <summary>
		/// Verdict written by Judgment on each polled frame. The polling loop keeps waiting while
		/// it holds anything other than Continue, GameOver or Clear, and it is set back to
		/// JudgmentType.Judgment when the player continues.
		/// </summary>
		[SerializeField]
		private JudgmentType m_JudgmentType;

		/// <summary>
		/// Reason for the verdict (Clear, SummonerHpEmpty, Timeup or None); Judgment resets it to
		/// None at the start of every call before it looks for a reason.
		/// </summary>
		[SerializeField]
		private BattleStageResultState m_ResultState;

		// ゲームオーバー時のコイン数表示テキスト
		[SerializeField]
		private Text m_ShowGameOverGetCoinText;

		[SerializeField]
		private int m_EffectSortingOrder;



		/// <summary>
		/// Set to true when ShowJudgmentObjectUI starts and again when it finishes; only this class
		/// can assign it.
		/// </summary>
		private bool m_judgementCoroutineEnable;
		//public coroutinの制御に使用しています。
		public bool JudgementCoroutineEnable
		{
				get
				{
						return m_judgementCoroutineEnable;
				}
				private set
				{
						m_judgementCoroutineEnable = value;
				}
		}

		public JudgmentType JudgmentType
		{
				get
				{
						return m_JudgmentType;
				}

				set
				{
						m_JudgmentType = value;
				}

		}

		public BattleStageResultState ResultState
		{
				get
				{
						return m_ResultState;
				}

				set
				{
						m_ResultState = value;
				}

		}



		/// <summary>
		/// BGM volume captured in Awake, before a clear multiplies the volume by 0.2, so that
		/// OnDestroy can put the original value back.
		/// </summary>
		private float m_SaveBGMVolume;

		/// <summary>
		/// base.Awake runs first so the singleton is registered before the reference checks and the
		/// audio lookup.
		/// </summary>
		protected override void Awake()
		{
				base.Awake();
				if (m_BackplateBehaviour == null)
				{
						Debug.LogError(name + "m_BackplateBehaviourの参照がされていません。　インスペクター設定をして下さい。");
				}

				if (m_BattleStageResultBehaviour == null)
				{
						Debug.LogError(name + "m_BattleStageResultBehaviourの参照がされていません。　インスペクター設定をして下さい。");
				}

				// The component itself is switched off; the work happens in the coroutine, not in
				// per-frame callbacks.
				enabled = false;

				m_SaveBGMVolume = SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume;
		}


		/// <summary>
		/// Durations are given in seconds and converted into frame counts through
		/// Application.targetFrameRate, so the loops count frames rather than scaled time;
		/// slowTimeScale is the Time.timeScale used during the slow-motion phase.
		/// </summary>
		public IEnumerator ShowJudgmentObjectUI(BattleStageSceneMissionType missionType, float slowIntervalTime, float slowTimeScale, float returnTimeScaleIntervalTime, float waitIntervalTime)
		{
				//BattleStageScene呼ぶの行数圧迫するのでショートカット
				JudgementCoroutineEnable = true;
				// The scene singleton is cached once; status checks, timers and summoner units are
				// all read through it for the rest of the coroutine.
				BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;


				//ステージクリア・ゲームオーバー・タイムアップの順序で表記。


				switch (missionType)
        {
            // Each mission case loads a popup from Resources only when the inspector slot is
            // empty, so prefabs assigned in the inspector take precedence over these defaults.
            case BattleStageSceneMissionType.MissionDefeatBoss:
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_stage_clear")) as GameObject;
                }
 
                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_gameover")) as GameObject;
                }
                if (null == m_ShowTimeUpEffect)
                {
                    m_ShowTimeUpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_time_up")) as GameObject;
                }
                break;

            case BattleStageSceneMissionType.MissionDefeatEnemies:
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_stage_clear")) as GameObject;
                }

                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_gameover")) as GameObject;
                }
                if (null == m_ShowTimeUpEffect)
                {
                    m_ShowTimeUpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_time_up")) as GameObject;
                }
                break;

            case BattleStageSceneMissionType.MissionDefeatPortal:
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_stage_clear")) as GameObject;
                }

                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_gameover")) as GameObject;
                }
                if (null == m_ShowTimeUpEffect)
                {
                    m_ShowTimeUpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_time_up")) as GameObject;
                }
                break;

            // Ready-battle stages differ from the boss, enemy and portal cases only in their
            // game-over popup, which uses a lose prefab instead of the game-over one.
            case BattleStageSceneMissionType.MissionReadyBattle:
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_stage_clear")) as GameObject;
                }

                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_you_lose")) as GameObject;
                }
                if (null == m_ShowTimeUpEffect)
                {
                    m_ShowTimeUpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_time_up")) as GameObject;
                }
                break;
						// 城防衛戦
						case BattleStageSceneMissionType.MissionDefendCastle:
                // Castle defence has its own clear popup and destroys any time-up popup, since
                // Judgment treats time running out as a clear for this mission.
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_castle_defend")) as GameObject;
                }

                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_gameover")) as GameObject;
                }
                if (null != m_ShowTimeUpEffect)
                {
                    Destroy(m_ShowTimeUpEffect);
                }

                break;

            // Survival stages load a different clear popup but otherwise the same game-over and
            // time-up pair as the defeat missions.
            case BattleStageSceneMissionType.MissionSurviveTime:
                if (null == m_ShowStageClearEffect)
                {
                    m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_you_win")) as GameObject;
                }

                if (null == m_ShowGameOverEffect)
                {
                    m_ShowGameOverEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_gameover")) as GameObject;
                }
                if (null == m_ShowTimeUpEffect)
                {
                    m_ShowTimeUpEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_time_up")) as GameObject;
                }
                break;
						
						// The tutorial keeps only the clear popup; any game-over or time-up popup
						// is destroyed.
						case BattleStageSceneMissionType.MissionTutorial:
							if (null == m_ShowStageClearEffect)
								{
										m_ShowStageClearEffect = Instantiate(ResourceLoader.Load("Prefabs/Effects/Effect_win_stage_clear")) as GameObject;
								}

								if (null != m_ShowGameOverEffect)
								{
                    Destroy(m_ShowGameOverEffect);
                }
								if (null != m_ShowTimeUpEffect)
								{
                    Destroy(m_ShowTimeUpEffect);
                }
                break;

            // An unknown mission type only logs an error, and the slots keep whatever the
            // inspector provided.
            default:

                Debug.LogError("ミッションタイプの指定がありません。外部のステージデータを確認して下さい。");

                break;
        }


				// Player summoner kept for the slow-motion phase, which forces its death if it is
				// still alive after a loss.
				SummonerUnit playerSummnerUnit = battleStageScene.PlayerSummonerUnit;
				// The clear popup is mandatory: without it the coroutine stops before polling, so
				// no verdict is ever applied to the scene.
				if (null == m_ShowStageClearEffect)
				{
						Debug.LogError("ステージクリアエフェクトがロードできてないっす。");
						yield break;
				}
				// Each popup is parented here at unit scale and zero local offset so it sits
				// centred on this object, and it stays hidden until the verdict selects it.
				m_ShowStageClearEffect.transform.SetParent(transform);
				m_ShowStageClearEffect.transform.localScale = Vector3.one;
				m_ShowStageClearEffect.transform.localPosition = Vector3.zero;
				GameUtility.SetSortingLayer(m_ShowStageClearEffect, m_EffectSortingLayerType, m_EffectSortingOrder);
				//JudgementCoroutineEnabledで保留処理。
				m_ShowStageClearEffect.SetActive(false);


				// The game-over and time-up popups are optional, so each is set up only if it
				// exists.
				if (null != m_ShowGameOverEffect)
				{

						m_ShowGameOverEffect.transform.SetParent(transform);
						m_ShowGameOverEffect.transform.localScale = Vector3.one;
						m_ShowGameOverEffect.transform.localPosition = Vector3.zero;
						GameUtility.SetSortingLayer(m_ShowGameOverEffect, m_EffectSortingLayerType, m_EffectSortingOrder);
						m_ShowGameOverEffect.SetActive(false);
				}
				if (null != m_ShowTimeUpEffect)
				{
						m_ShowTimeUpEffect.transform.SetParent(transform);
						m_ShowTimeUpEffect.transform.localScale = Vector3.one;
						m_ShowTimeUpEffect.transform.localPosition = Vector3.zero;
						GameUtility.SetSortingLayer(m_ShowTimeUpEffect, m_EffectSortingLayerType, m_EffectSortingOrder);
						m_ShowTimeUpEffect.SetActive(false);

				}

				// Popup chosen by the verdict; the sequence waits on it later.
				GameObject showJudgmentObject = null;

				// Polls once per frame. A scene change aborts the coroutine, and any status other
				// than Play, or a pause, skips judging for that frame. The first Continue,
				// GameOver or Clear verdict breaks out of the loop.
				while (true)
				{
						if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.Scenechange))
						{
								yield break;
						}

						// ポーズ時
						if (!battleStageScene.IsSelectStatus(BattleStageSceneStatus.Play) || BattleStageScene.BattleStageSceneInstance.IsPause)
						{
								yield return null;
								continue;
						}

						Judgment(battleStageScene);
						// On a continue the BGM is only paused, so it can resume if the player
						// continues. A game over stops it outright.
						if (m_JudgmentType == JudgmentType.Continue)
						{
								// コンテニュー時
								battleStageScene.SetStatus(BattleStageSceneStatus.Continue);

								showJudgmentObject = m_ShowGameOverEffect;

								// 演出表示の為一時停止
								AudioPlayer.PauseBGM("BGM");

								break;
						}
						else if (m_JudgmentType == JudgmentType.GameOver)
						{
								// BGMをそのまま演出としてかかる（一先ず停止）
								battleStageScene.SetStatus(BattleStageSceneStatus.GameOver);

								showJudgmentObject = m_ShowGameOverEffect;
								AudioPlayer.StopBGM("BGM");

								break;
						}
						else if (m_JudgmentType == JudgmentType.Clear)
						{
								battleStageScene.SetStatus(BattleStageSceneStatus.Clear);

								showJudgmentObject = m_ShowStageClearEffect;
								break;
						}

						yield return null;
				}


				// Once a verdict exists, the object is made active and the GameSystem time scale
				// is reset to 1 before Time.timeScale is saved as the value to return to.
				gameObject.SetActive(true);
				SingletonMonoBehaviour<GameSystem>.Instance.TimeScale = 1f;




				float saveTimeScale = Time.timeScale;

				// スロー演出

				float slowCounter = 0;
				// Slow-motion length in frames. For example, slowIntervalTime 2 at a target of 60
				// fps gives 120 frames, whatever slowTimeScale is.
				float localSlowIntervalTime = slowIntervalTime * Application.targetFrameRate;

				// 死亡モーション時の画面白フラッシュ
				if (m_JudgmentType == JudgmentType.Clear)
				{
						// On a clear, the scene switches to the drop-item phase and UI raycasts
						// are blocked until the time scale is restored. The flash fade-out is
						// stepped by hand with MoveNext once per frame, so it finishes before slow
						// motion begins.
						battleStageScene.SetStatus(BattleStageSceneStatus.GetDropItemTime);
						SingletonMonoBehaviour<FadeManager>.Instance.GraphicRaycaster.enabled = false;
						IEnumerator flashFadeOutEnumerator = SingletonMonoBehaviour<FadeManager>.Instance.FadeOut(0.1f, new Color(1, 1, 1, 0.8f));
						while (flashFadeOutEnumerator.MoveNext())
						{
								yield return null;
						}

				}

				// The slowdown is applied only after the flash, so the flash plays at normal
				// speed.
				Time.timeScale = slowTimeScale;

				// 死亡モーション時にフラッシュエフェクト
				if (m_JudgmentType == JudgmentType.Clear)
				{
						// The fade back from white runs as a separate coroutine, in parallel with
						// the slow-motion frames below.
						StartCoroutine(SingletonMonoBehaviour<FadeManager>.Instance.FadeIn(0.4f, Color.white));
				}
				// Counts frames rather than seconds, so the slowed Time.timeScale does not stretch
				// this phase.
				while (localSlowIntervalTime > slowCounter)
				{
						slowCounter++;

						// クリア時
						if (m_JudgmentType == JudgmentType.Clear)
						{

								// ラスボスを消滅させる
								if (slowCounter == Application.targetFrameRate)
								{
										// After targetFrameRate frames (about one second of
										// frames), the enemy summoner's summoned units are made to
										// die; the extra yield spends one more frame.
										StartCoroutine(battleStageScene.EnemySummonerUnit.SummonedBattleUnitDieCoroutine(1f));
										yield return null;
								}
						}

						// ゲームオーバー・コンティニュー時
						else if (m_JudgmentType == JudgmentType.GameOver || m_JudgmentType == JudgmentType.Continue)
						{
								// （１秒たった時）タイムアップ演出表示
								if (slowCounter == Application.targetFrameRate)
								{
										// The time-up popup appears only if time has actually run
										// out, the popup exists and it is not already showing.
										if (battleStageScene.TimeLeft <= 0f && (null != m_ShowTimeUpEffect) && false == m_ShowTimeUpEffect.activeSelf)
										{
												m_ShowTimeUpEffect.SetActive(true);
										}

										// バトル演出終了時にプレイヤーが生きている場合
										if (playerSummnerUnit.UnitActionType != UnitActionType.Die)
										{
												// If the player summoner is still alive, for example
												// after a time-up loss, this waits another
												// targetFrameRate frames and then kills it.
												// slowCounter does not advance during this wait, so
												// the slow phase gets longer by that many frames.
												for (int i = 0; i < Application.targetFrameRate; i++)
												{
														yield return null;
												}
												playerSummnerUnit.Die();
										}

										yield return null;
								}
						}

						yield return null;
				}

				// When slow motion ends, player units idle on a clear (enemies too in castle
				// defence), and enemies idle on a loss. Any other verdict aborts the sequence.
				switch (m_JudgmentType)
				{
						case JudgmentType.Clear:
								UnitAnimationControl(Friend_or_Foe.Player, UnitAnimationType.Wait);

								// 城防衛戦の最終WAVE突破時は、敵は待機モーションにする
								if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefendCastle)
								{
										UnitAnimationControl(Friend_or_Foe.Enemy, UnitAnimationType.Wait);
								}

								break;

						case JudgmentType.Continue:
						case JudgmentType.GameOver:

								// スロー演出が終わったら敵の戦闘を一時停止
								UnitAnimationControl(Friend_or_Foe.Enemy, UnitAnimationType.Wait);

								break;

						default:
								Debug.LogError(name + "クリア・コンティニュー・ゲームオーバー以外の状態を確認 : " + m_JudgmentType.ToString());
								yield break;
				}

				// リターンはスロー演出に応じた逆数を入れないと効果として現れない。


				float localReturnTimeScaleIntervalTime = returnTimeScaleIntervalTime * Application.targetFrameRate;
				// The time scale climbs back in equal steps, one per frame. For example, save 1,
				// slow 0.2 and a 0.5 s return at 60 fps give 30 frames of (1 − 0.2) / 30 ≈ 0.0267
				// each.
				float returnCounter = 0;
				// With a zero return interval this division is not finite, but the loop below then
				// never runs, and the exact restore after it sets the saved value.
				float returnValue = (saveTimeScale - slowTimeScale) / localReturnTimeScaleIntervalTime;

				while (localReturnTimeScaleIntervalTime > returnCounter)
				{
						returnCounter++;
						Time.timeScale += returnValue;
						yield return null;
				}

				// 何かあった時の保険でtimeScaleを低値でキープにしていた、一応元に戻しとく。
				SingletonMonoBehaviour<FadeManager>.Instance.GraphicRaycaster.enabled = true;
				// Sets the saved value exactly, discarding any float drift from the stepwise
				// increase.
				Time.timeScale = saveTimeScale;

				// A clear with items still on the field waits 3 seconds' worth of frames (180 at
				// 60 fps) so they can be collected, then shows the backplate and leaves the
				// drop-item phase by setting Clear.
				if (m_JudgmentType == JudgmentType.Clear && BattleStageDropItem.StageFieldDropItemList.Count > 0)
				{
						float getDropItemTime = 3 * Application.targetFrameRate;
						for (int i = 0; i < (int)getDropItemTime; i++)
						{
								yield return null;
						}

						m_BackplateBehaviour.BackplateSetting();
						battleStageScene.SetStatus(BattleStageSceneStatus.Clear);
				}
				else
				{
						// Without drops there is no wait; a clear still moves the scene from the
						// drop-item status to Clear.
						if (m_JudgmentType == JudgmentType.Clear)
						{

								battleStageScene.SetStatus(BattleStageSceneStatus.Clear);
						}


						m_BackplateBehaviour.BackplateSetting();
				}



				// ドロップ品があるならドロップ品演出を処理してからスチールジャッジメントの投影を行う

				switch (m_JudgmentType)
				{


						case JudgmentType.Clear:
								// Player units play their win animation and the BGM drops to 20%
								// of its current volume; OnDestroy restores the value saved in
								// Awake.
								UnitAnimationControl(Friend_or_Foe.Player, UnitAnimationType.Win);

								//打ち切りなので保険で低値を。
								SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume = SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume * 0.2f;

								AudioPlayer.PlaySe2D("SFX_stage_clear", "Se2D", null);
								break;

						case JudgmentType.GameOver:

								// Enemy units play their win animation, with the game-over sound.
								UnitAnimationControl(Friend_or_Foe.Enemy, UnitAnimationType.Win);

								AudioPlayer.PlaySe2D("SFX_game_over", "Se2D", null);

								break;

						case JudgmentType.Continue:

								// タイムアップ終了を待つ
								while (m_ShowTimeUpEffect && battleStageScene.TimeLeft <= 0f)
								{
										yield return null;
								}

								battleStageScene.ShowContinueDialog();

								while (ContinueDialog.GetInstance())
								{
										yield return null;
								}

								// The dialog's outcome is read from the scene status. GameOver
								// falls through to the normal game-over ending. Anything else
								// resets the verdict, hides this object, clears the backplate,
								// idles the living enemies and hands control back through
								// ToContinue.
								if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.GameOver))
								{
										UnitAnimationControl(Friend_or_Foe.Enemy, UnitAnimationType.Win);
										AudioPlayer.PlaySe2D("SFX_game_over", "Se2D", null);
								}
								else
								{
										m_ResultState = BattleStageResultState.None;
										m_JudgmentType = JudgmentType.Judgment;

										gameObject.SetActive(false);

										yield return null;

										m_BackplateBehaviour.BackplateReset();
										for (int i = 0; i < BattleUnit.EnemyBattleUnitList.Count; i++)
										{
												if (BattleUnit.EnemyBattleUnitList[i].UnitActionType == UnitActionType.Die)
												{
														continue;
												}

												if (BattleUnit.EnemyBattleUnitList[i].SkeletonAnimation == null)
												{
														continue;
												}

												BattleUnit.EnemyBattleUnitList[i].AnimationPlay(UnitAnimationType.Wait, false);
												BattleUnit.EnemyBattleUnitList[i].SetActionWithWait(UnitActionType.Wait);
										}

										battleStageScene.ToContinue();
										yield break;
								}

								break;

						default:
								Debug.LogError(name + "クリア・ゲームオーバー以外の状態を確認 : " + m_JudgmentType.ToString());
								yield break;
				}

				// The coin count is shown only for a non-PvP game over, whether it was reached
				// directly or by declining to continue.
				if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.GameOver) && !battleStageScene.IsPvPMode)
				{
						// ゲームオーバー時コイン所得表示
						m_ShowGameOverGetCoinText.text = SingletonMonoBehaviour<BattleStageCoinBehaivour>.Instance.GetCoinCount.ToString();
						m_ShowGameOverGetCoinText.gameObject.SetActive(true);
				}

				// The chosen popup is shown, and the sequence then waits until that object is
				// destroyed, which Unity's null comparison detects.
				if (null != showJudgmentObject)
				{
						//渦巻き、グレーアウトが終わってからエフェクトを見せる
						showJudgmentObject.SetActive(true);
						while (showJudgmentObject != null)
						{
								yield return null;
						}
				}

				// ゲームオーバー時コイン表示の非表示
				if (battleStageScene.IsSelectStatus(BattleStageSceneStatus.GameOver) && !battleStageScene.IsPvPMode)
				{
						m_ShowGameOverGetCoinText.gameObject.SetActive(false);
				}

				// Multi-touch is turned off before the result screen appears.
				if (Input.multiTouchEnabled)
				{
						Input.multiTouchEnabled = false;
				}

				if (battleStageScene.BattleStageSceneMissionType != BattleStageSceneMissionType.MissionTutorial)
				{
						m_BattleStageResultBehaviour.gameObject.SetActive(true);
				}

				JudgementCoroutineEnable = true;



		}


		/// <summary>
		/// Plays the animation on every living unit of one side; enemy units without a
		/// SkeletonAnimation are also skipped. Any other Friend_or_Foe value does nothing.
		/// </summary>
		private void UnitAnimationControl(Friend_or_Foe friend_of_Foe, UnitAnimationType unitAnimationType)
		{
				if (friend_of_Foe == Friend_or_Foe.Player)
				{
						for (int i = 0; i < BattleUnit.PlayerBattleUnitList.Count; i++)
						{
								if (BattleUnit.PlayerBattleUnitList[i].UnitActionType == UnitActionType.Die)
								{
										continue;
								}

								BattleUnit.PlayerBattleUnitList[i].AnimationPlay(unitAnimationType, true);
						}
				}
				else if (friend_of_Foe == Friend_or_Foe.Enemy)
				{
						for (int i = 0; i < BattleUnit.EnemyBattleUnitList.Count; i++)
						{
								if (BattleUnit.EnemyBattleUnitList[i].UnitActionType == UnitActionType.Die)
								{
										continue;
								}

								if (BattleUnit.EnemyBattleUnitList[i].SkeletonAnimation == null)
								{
										continue;
								}

								BattleUnit.EnemyBattleUnitList[i].AnimationPlay(unitAnimationType, true);
						}
				}

		}




		//ジャッジメントタイプを判定する。
		private void Judgment(BattleStageScene battleStageScene)
		{

				// Only the reason is reset here; m_JudgmentType keeps its previous value on frames
				// that produce no verdict. In every mission the clear check comes first, so a
				// frame meeting both a win and a loss condition counts as a clear, and
				// PermitContinue decides between Continue and GameOver.
				m_ResultState = BattleStageResultState.None;

				// Boss mission: the clear is any dead boss; the loss is a dead player summoner or
				// TimeLeft exactly 0. When both loss causes hold, the reason recorded is
				// SummonerHpEmpty.
				if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefeatBoss)
				{
						if (IsDiedEnemyBoss(battleStageScene))
						{
								// 敵ボスユニットが死んだら
								m_JudgmentType = JudgmentType.Clear;
								m_ResultState = BattleStageResultState.Clear;
						}
						else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die || battleStageScene.TimeLeft == 0f)
						{
								// プレイヤー召喚士が死んだかタイムアップ
								if (true == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.Continue;
								}
								else
								{
										m_JudgmentType = JudgmentType.GameOver;
								}

								// 理由の格納
								if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
								{
										m_ResultState = BattleStageResultState.SummonerHpEmpty;
								}
								else if (battleStageScene.TimeLeft == 0f)
								{
										m_ResultState = BattleStageResultState.Timeup;
								}
						}
				}
				else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefeatPortal)
				{
						// Portal mission: the clear is the enemy summoner's own death; the loss
						// rules match the boss mission.
						if (IsDiedEnemySummoner(battleStageScene))
						{
								m_JudgmentType = JudgmentType.Clear;
								m_ResultState = BattleStageResultState.Clear;
						}
						else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die || battleStageScene.TimeLeft == 0f)
						{
								// プレイヤー召喚士が死んだかタイムアップ
								if (true == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.Continue;
								}
								else if (false == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.GameOver;
								}

								// 理由の格納
								if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
								{
										m_ResultState = BattleStageResultState.SummonerHpEmpty;
								}
								else if (battleStageScene.TimeLeft == 0f)
								{
										m_ResultState = BattleStageResultState.Timeup;
								}
						}
				}
				else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionSurviveTime)
				{
						// Survival: TimeLeft at or below 0 is the win, so the only loss is the
						// player summoner's death.
						if (IsTimeLimit(battleStageScene))
						{
								// クリアー
								m_JudgmentType = JudgmentType.Clear;
								m_ResultState = BattleStageResultState.Clear;
						}
						else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
						{
								if (true == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.Continue;
								}
								else
								{
										m_JudgmentType = JudgmentType.GameOver;
								}

								m_ResultState = BattleStageResultState.SummonerHpEmpty;
						}
				}
			else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefendCastle)
			{
				// Castle defence follows the survival rules: outlasting the timer clears the
				// stage, and only the summoner's death loses it.
				if (IsTimeLimit(battleStageScene))
				{
					m_JudgmentType = JudgmentType.Clear;
					m_ResultState = BattleStageResultState.Clear;

				}
				else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
				{
					if (true == battleStageScene.PermitContinue)
							{
                    m_JudgmentType = JudgmentType.Continue;
                  
					}
					else
					{
						m_JudgmentType = JudgmentType.GameOver;
					}

					m_ResultState = BattleStageResultState.SummonerHpEmpty;
           

				}

			}
				else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionReadyBattle)
				{
						// Ready battle: the clear is every enemy unit dead; the loss is every
						// player unit dead or time out. A loss by wipe-out records no reason
						// (None), and a time-out records Timeup.
						if (IsDiedEnemys(battleStageScene))
						{
								//エネミー召喚士が全部死んだ
								m_JudgmentType = JudgmentType.Clear;
								m_ResultState = BattleStageResultState.Clear;
						}
						else if (IsDiedPlayers(battleStageScene) || battleStageScene.TimeLeft == 0f)
						{
								// プレイヤー召喚士が死んだかタイムアップ
								if (true == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.Continue;
								}
								else
								{
										m_JudgmentType = JudgmentType.GameOver;
								}

								// 理由の格納
								if (battleStageScene.TimeLeft == 0f)
								{
										m_ResultState = BattleStageResultState.Timeup;
								}
								else
								{
										// プレイヤーが倒されても敗因はありません。
										m_ResultState = BattleStageResultState.None;
								}

						}
				}
				else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionDefeatEnemies)
				{
						// Enemy wipe-out mission: the clear uses the same all-dead check as ready
						// battle, while the loss follows the boss-mission rules on the player
						// summoner alone.
						if (IsDiedEnemys(battleStageScene))
						{
								// 敵ユニットが全滅したら
								m_JudgmentType = JudgmentType.Clear;
								m_ResultState = BattleStageResultState.Clear;
						}
						else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die || battleStageScene.TimeLeft == 0f)
						{
								// プレイヤー召喚士が死んだかタイムアップ
								if (true == battleStageScene.PermitContinue)
								{
										m_JudgmentType = JudgmentType.Continue;
								}
								else
								{
										m_JudgmentType = JudgmentType.GameOver;
								}

								// 理由の格納
								if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
								{
										m_ResultState = BattleStageResultState.SummonerHpEmpty;
								}
								else if (battleStageScene.TimeLeft == 0f)
								{
										m_ResultState = BattleStageResultState.Timeup;
								}

						}
				}

		else if (battleStageScene.BattleStageSceneMissionType == BattleStageSceneMissionType.MissionTutorial)
		{
		  // 敵ボスユニットが死んだら
		  if (IsDiedEnemyBoss(battleStageScene))
			{
				// The tutorial clears on a dead boss like the boss mission, but time never causes
				// a loss there.
				m_JudgmentType = JudgmentType.Clear;
				m_ResultState = BattleStageResultState.Clear;
			}
			else if (battleStageScene.PlayerSummonerUnit.UnitActionType == UnitActionType.Die)
			{
				if (true == battleStageScene.PermitContinue)
				{
					m_JudgmentType = JudgmentType.Continue;
				}
				else
				{
					m_JudgmentType = JudgmentType.GameOver;
				}

				m_ResultState = BattleStageResultState.SummonerHpEmpty;
			}
		}
 	}


		//制限時間が尽きたか。
		public bool IsTimeLimit(BattleStageScene battleStageScene)
		{

				// Uses <=, so a TimeLeft that has gone negative also counts as expired.
				return 0f >= battleStageScene.TimeLeft;
		}

		//ボスが死んだか。
		public bool IsDiedEnemyBoss(BattleStageScene battleStageScene)
		{
				// Returns true at the first summoned unit that is both a boss and dead; an empty
				// list or one with no dead boss gives false.
				for (int i = 0; i < battleStageScene.EnemySummonerUnit.SummonedBattleUnitList.Count; i++)
				{
						if (battleStageScene.EnemySummonerUnit.SummonedBattleUnitList[i].UnitStatus.IsBoss && battleStageScene.EnemySummonerUnit.SummonedBattleUnitList[i].UnitActionType == UnitActionType.Die)
						{
								return true;
						}
				}

				return false;
		}

		//召喚士殲滅時
		public bool IsDiedEnemySummoner(BattleStageScene battleStageScene)
		{
				// The check is on the enemy summoner unit itself, not on the units it summoned.
				if (battleStageScene.EnemySummonerUnit.UnitActionType == UnitActionType.Die)
				{
						return true;
				}

				return false;
		}

		//全滅したか
		public bool IsDiedEnemys(BattleStageScene battleStageScene)
		{

				//出現予定が全て出たか。ちゃんとリストが埋まってるか
				if (battleStageScene.EnemySummonerUnit.IsSummonCompletionAll)
				{
						// Counts dead units from the front and stops at the first living one, so
						// the count equals the list length only if every unit is dead. For
						// example, [dead, alive, dead] gives 1 against 3, so false. An empty list
						// once summoning is complete gives 0 == 0, so true. Before summoning is
						// complete the result is always false.
						int battleUnitCount = 0;
						for (int i = 0; i < battleStageScene.EnemySummonerUnit.SummonedBattleUnitList.Count; i++)
						{
								if (battleStageScene.EnemySummonerUnit.SummonedBattleUnitList[i].UnitActionType != UnitActionType.Die)
								{
										break;
								}
								else
								{
										battleUnitCount++;
								}
						}

						if (battleStageScene.EnemySummonerUnit.SummonedBattleUnitList.Count == battleUnitCount)
						{
								return true;
						}
				}
				return false;
		}

		//全滅したか
		public bool IsDiedPlayers(BattleStageScene battleStageScene)
		{
				//出現予定が全て出たか。ちゃんとリストが埋まってるか
				if (battleStageScene.PlayerSummonerUnit.IsSummonCompletionAll)
				{
						// Same front-to-back count as IsDiedEnemys, applied to the player
						// summoner's units.
						int battleUnitCount = 0;
						for (int i = 0; i < battleStageScene.PlayerSummonerUnit.SummonedBattleUnitList.Count; i++)
						{
								if (battleStageScene.PlayerSummonerUnit.SummonedBattleUnitList[i].UnitActionType != UnitActionType.Die)
								{
										break;
								}
								else
								{
										battleUnitCount++;
								}
						}

						if (battleStageScene.PlayerSummonerUnit.SummonedBattleUnitList.Count == battleUnitCount)
						{
								return true;
						}
				}
				return false;
		}

		protected override void OnDestroy()
		{
				// The AudioManager may already be gone during teardown, so the volume is restored
				// only if it still exists.
				if(SingletonMonoBehaviour<AudioManager>.Instance != null)
				{
						SingletonMonoBehaviour<AudioManager>.Instance.BGM_Volume = m_SaveBGMVolume;
				}
				
            
				base.OnDestroy();
		}

}

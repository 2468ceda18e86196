/*
 * Drives the player summoner automatically when auto mode is on, and shows whether auto or manual
 * control is active. Awake picks the starting mode: manual in tutorial mode, otherwise the saved
 * config flag. Start gathers the summoner's skill gauges and the unit-factory cool-down gauges
 * into one list, then Rebuild applies the mode. Entering auto starts three coroutines, for skill
 * use, summoner movement and unit summoning. Each checks IsAutoCoroutineBreak every frame and ends
 * itself once the mode leaves auto, the summoner dies or the judgment state changes. Saving writes
 * the mode back to the config flag that Awake reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PlayerAutoContorlUI : SingletonMonoBehaviour<PlayerAutoContorlUI>
{
	/// <summary>
	/// Besides Awake, only SetContorl writes this field; the property below exposes it read-only.
	/// </summary>
	[SerializeField]
	private PlayerSummonerControlType m_PlayerSummonerControlType;

	public PlayerSummonerControlType PlayerSummonerControlType
	{
		get
		{
			return this.m_PlayerSummonerControlType;
		}
	}

	[SerializeField]
	private Text m_ManualText;

	[SerializeField]
	private Text m_AutoText;

	/// <summary>
	/// Seconds between automatic skill uses, turned into a frame count with
	/// Application.targetFrameRate in AutoUseActiveSkill.
	/// </summary>
	[SerializeField]
	private float m_AutoUseActiveSkillIntervalTime = 2f;

	/// <summary>
	/// Seconds between automatic summons, turned into a frame count the same way in AutoSummon.
	/// </summary>
	[SerializeField]
	private float m_AutoSummonIntervalTime = 1f;

	/// <summary>
	/// Filled in Start, summoner skill gauges first and then unit-factory cool gauges, appended
	/// after any inspector entries. AutoUseActiveSkill indexes this list with the same running
	/// index it uses for skills.
	/// </summary>
	[SerializeField]
	private List<Slider> m_CoolDownGaugeList = new List<Slider>();

	/// <summary>
	/// Extra local-x distance the injured summoner retreats behind the point 100 units before the
	/// nearest enemy unit.
	/// </summary>
	private static readonly float SeriousInjuryBackQuantity = 400f;

	protected override void Awake()
	{
		base.Awake();

		// Tutorial mode always starts manual and ignores the saved config flag.
		if(BattleStageScene.BattleStageSceneInstance.IsTutorialMode)
		{
			this.m_PlayerSummonerControlType = PlayerSummonerControlType.Manual;
		}
		else
		{
			GameConfig config = PlayerData.Instance.GetConfig();
			this.m_PlayerSummonerControlType = (config.IsAuto ? PlayerSummonerControlType.Auto : PlayerSummonerControlType.Manual);
		}
	}

	private void Start()
	{
		PlayerSkillController playerSkillController = SingletonMonoBehaviour<PlayerSkillController>.Instance;
		// Summoner gauges must be added before unit gauges, because AutoUseActiveSkill treats the
		// lowest indexes as summoner skills.
		for(int i = 0;i < playerSkillController.SkillGaugeList.Count;++i)
		{
			this.m_CoolDownGaugeList.Add(playerSkillController.SkillGaugeList[i]);
		}

		UnitFactoryController unitFactoryController = SingletonMonoBehaviour<UnitFactoryController>.Instance;
		for(int i = 0;i < unitFactoryController.CreateUnitCoolGaugeList.Count;++i)
		{
			this.m_CoolDownGaugeList.Add(unitFactoryController.CreateUnitCoolGaugeList[i]);
		}

		this.Rebuild();
	}

	/// <summary>
	/// Reapplies the current mode. It refreshes the labels and the screen sleep setting, and in
	/// auto it starts the auto coroutines.
	/// </summary>
	public void Rebuild()
	{
		this.SetContorl(this.m_PlayerSummonerControlType);
	}

	/// <summary>
	/// Toggles between the two modes; any other enum value is left unchanged.
	/// </summary>
	public void SwitchContorl()
	{
		switch (this.m_PlayerSummonerControlType)
		{
			case PlayerSummonerControlType.Auto:
			{
				this.SetContorl(PlayerSummonerControlType.Manual);
				break;
			}
			case PlayerSummonerControlType.Manual:
			{
				this.SetContorl(PlayerSummonerControlType.Auto);
				break;
			}
		}
	}

	private void SetContorl(PlayerSummonerControlType newPlayerSummonerControlType)
	{
		this.m_PlayerSummonerControlType = newPlayerSummonerControlType;
		switch (newPlayerSummonerControlType)
		{
			case PlayerSummonerControlType.Manual:
			{
				this.m_AutoText.gameObject.SetActive(false);
				this.m_ManualText.gameObject.SetActive(true);

				// Manual keeps the screen awake, while auto below hands the timeout back to the
				// system setting.
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				break;
			}
			case PlayerSummonerControlType.Auto:
			{
				this.m_AutoText.gameObject.SetActive(true);
				this.m_ManualText.gameObject.SetActive(false);

				Screen.sleepTimeout = SleepTimeout.SystemSetting;

				// Leaving auto does not stop these coroutines here; each one exits on its own at
				// its next IsAutoCoroutineBreak check.
				this.StartCoroutine(this.AutoUseActiveSkill());
				this.StartCoroutine(this.PlayerSummonerAutoMove());
				this.StartCoroutine(this.AutoSummon());
				break;
			}
		}
	}

	protected override void OnDestroy()
	{
		// Restores the system sleep timeout, so the NeverSleep set for manual control does not
		// outlast this object.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	}

	public bool IsAutoContorl()
	{
		return m_PlayerSummonerControlType == PlayerSummonerControlType.Auto;
	}

	/// <summary>
	/// Cycles one running index over all skills, moving one index per frame until it finds a full
	/// gauge whose skill can fire. The first GetActiveSkillNum indexes are summoner skills and the
	/// rest are summoned-unit skills. After firing it waits the interval, so at most one skill
	/// fires per interval. Example: 2 summoner skills and 3 unit prefabs give 5 indexes; index 3
	/// maps to unit index 1, and index 4 wraps to 0.
	/// </summary>
	private IEnumerator AutoUseActiveSkill()
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		PlayerSkillController playerSkillController = SingletonMonoBehaviour<PlayerSkillController>.Instance;
		SummonerUnit summonerUnit = battleStageScene.PlayerSummonerUnit;

		// Interval as frames: a target frame rate of 60 and 2 seconds give 120. The wait adds
		// TimeScale per frame, so at 0.5 it lasts 240 frames, and a frame rate of zero or below
		// ends it at once.
		float waitTime = Application.targetFrameRate * m_AutoUseActiveSkillIntervalTime;

		int summonerSkillNum = summonerUnit.GetActiveSkillNum();
		int battleUnitPrefabNum = summonerUnit.GetBattleUnitPrefabNum();

		int totalSkillNum = summonerSkillNum + battleUnitPrefabNum;
		int skillIndex = 0;

		while(true)
		{
			if(this.IsAutoCoroutineBreak())
			{
				yield break;
			}

			// The Slider clamps value to maxValue, so equality means the gauge is full.
			if(this.m_CoolDownGaugeList[skillIndex].value == this.m_CoolDownGaugeList[skillIndex].maxValue)
			{
				if(skillIndex < summonerSkillNum)
				{
					if(summonerUnit.PossibleToActiveSkill(skillIndex))
					{
						playerSkillController.PlayerSummonerAutoSkillAction(skillIndex);
					}
					else
					{
						++skillIndex;
						if(skillIndex == totalSkillNum)
						{
							skillIndex = 0;
						}
						yield return null;
						continue;
					}
				}
				else
				{
					// Unit indexes continue after the summoner skills, so their count is
					// subtracted.
					int battleUnitIndex = skillIndex - summonerSkillNum;

					UnitFactoryController unitFactoryController = SingletonMonoBehaviour<UnitFactoryController>.Instance;
					if(unitFactoryController.PossibleToActiveSkill(battleUnitIndex))
					{
						unitFactoryController.SummonedUnitAutoSkillAction(battleUnitIndex);
					}
					else
					{
						++skillIndex;
						if(skillIndex == totalSkillNum)
						{
							skillIndex = 0;
						}
						yield return null;
						continue;
					}
				}
			}
			else
			{
				++skillIndex;
				if(skillIndex == totalSkillNum)
				{
					skillIndex = 0;
				}
				yield return null;
				continue;
			}

			// Waits the interval after a skill fires, still exiting at once if auto control ends.
			for(float i = 0f;i < waitTime;i += GameSystem.Instance.TimeScale)
			{
				if(this.IsAutoCoroutineBreak())
				{
					yield break;
				}
				yield return null;
			}

			++skillIndex;
			if(skillIndex == totalSkillNum)
			{
				skillIndex = 0;
			}
		}
	}

	/// <summary>
	/// Each frame it either advances the summoner toward the enemy summoner while healthy and
	/// unopposed, or positions it relative to the nearest enemy unit. isBackMove records that a
	/// retreat has started. It stays set until the summoner sits exactly on the left move limit or
	/// is back to full HP, which blocks advancing in between.
	/// </summary>
	private IEnumerator PlayerSummonerAutoMove()
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		SummonerUnit summonerUnit = battleStageScene.PlayerSummonerUnit;

		// At exactly half HP neither the advance branch nor the injured retreat applies; only a
		// back move already started continues.
		float halfHP = summonerUnit.UnitStatus.MaxHP * 0.5f;

		List<BattleUnit> enemyBattleUnitList = BattleUnit.EnemyBattleUnitList;
		SummonerUnit enemySummoner = battleStageScene.EnemySummonerUnit;

		bool isMove = true;
		bool isBackMove = false;

		while(true)
		{
			if(this.IsAutoCoroutineBreak())
			{
				// Clears movement input so the summoner does not keep walking after auto ends.
				battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
				yield break;
			}

			if(summonerUnit.IsNormalAttackAreaTargetUnit())
			{
				battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
			}

			if(summonerUnit.UnitStatus.HP > halfHP &&
			   !summonerUnit.IsNormalAttackAreaTargetUnit() &&
			   !summonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze) &&
			   !summonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack) && isMove && !isBackMove)
			{
				if(enemySummoner != null)
				{
					// Stops once the front point is level with or past the enemy summoner's; with
					// no enemy summoner this branch sends no input.
					if(enemySummoner.FrontPointPosition.x <= summonerUnit.FrontPointPosition.x)
					{
						battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
					}
					else
					{
						battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.RightMove);
					}
				}

				yield return null;
				continue;
			}
	
			// Finds the enemy unit with the smallest attack-point x and sets forward 100 below it.
			// Example: attack points at 520 and 480 give target 480 and forward 380.
			if(enemyBattleUnitList.Count > 0)
			{
				float forward = enemyBattleUnitList[0].AttackPointPosition.x;
				BattleUnit targetUnit = enemyBattleUnitList[0];
				for(int i = 1;i < enemyBattleUnitList.Count;++i)
				{
					if(forward > enemyBattleUnitList[i].AttackPointPosition.x)
					{
						forward = enemyBattleUnitList[i].AttackPointPosition.x;
						targetUnit = enemyBattleUnitList[i];
					}
				}
				forward -= 100f;

				bool isSeriousInjuryBackMove = false;
				if(summonerUnit.UnitStatus.HP < halfHP)
				{
					// Injured and ahead of forward: retreats until 400 units behind it (-20 in the
					// example). It also stops when the target dies, auto ends or the left move
					// limit is reached.
					if(summonerUnit.transform.localPosition.x > forward &&
					   !summonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze) &&
					   !summonerUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack) && isMove)
					{
						isBackMove = true;
						isSeriousInjuryBackMove = true;
						while(!this.IsAutoCoroutineBreak() &&
						      summonerUnit.transform.localPosition.x > forward - SeriousInjuryBackQuantity &&
						      targetUnit.UnitActionType != UnitActionType.Die && 
						      summonerUnit.transform.localPosition.x > SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x)
						{
							battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.LeftMove);
							yield return null;
						}
						battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
					}
				}

				if(!isSeriousInjuryBackMove)
				{
					// Once a retreat has started, keeps the summoner near forward minus 100. It
					// steps back if ahead of forward, and steps up to that point if behind it (280
					// in the example).
					if(summonerUnit.transform.localPosition.x > forward && isBackMove)
					{
						while(!this.IsAutoCoroutineBreak() &&
						      summonerUnit.transform.localPosition.x > forward - 100f &&
						      targetUnit.UnitActionType != UnitActionType.Die && 
						      summonerUnit.transform.localPosition.x > SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x)
						{
							battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.LeftMove);
							yield return null;
						}
						battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
					}
					else if(isBackMove)
					{
						while(!this.IsAutoCoroutineBreak() &&
						      summonerUnit.transform.localPosition.x < forward - 100f &&
						      targetUnit.UnitActionType != UnitActionType.Die)
						{
							battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.RightMove);
							yield return null;
						}
						battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
					}
				}
			}

			// Exact equality with the left limit ends the back move.
			if(summonerUnit.transform.localPosition.x == SingletonMonoBehaviour<BattleStageBackground>.Instance.UnitLeftMoveLimit.localPosition.x)
			{
				isBackMove = false;
				battleStageScene.InputPlayerSummonerUnitMove(InputPlayerMoveControlType.None);
			}

			if(summonerUnit.UnitStatus.HP == summonerUnit.UnitStatus.MaxHP)
			{
				isMove = true;
				isBackMove = false;
			}
			yield return null;
		}
	}

	/// <summary>
	/// Summons units in rotation after an initial interval. It tries summonIndex first; if that
	/// unit cannot be summoned, it scans every prefab each frame until one can. Then it waits the
	/// interval and advances summonIndex, even when the scan summoned a different unit.
	/// </summary>
	private IEnumerator AutoSummon()
	{
		BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;
		SummonerUnit summonerUnit = battleStageScene.PlayerSummonerUnit;
		UnitFactoryController unitFactoryController = SingletonMonoBehaviour<UnitFactoryController>.Instance;

		float waitTime = Application.targetFrameRate * m_AutoSummonIntervalTime;

		// With no unit prefabs there is nothing to summon, so the coroutine ends.
		if(summonerUnit.GetBattleUnitPrefabNum() == 0)
		{
			yield break;
		}

		for(float i = 0f;i < waitTime;i += GameSystem.Instance.TimeScale)
		{
			yield return null;
		}

		int summonIndex = 0;

		while(true)
		{
			if(this.IsAutoCoroutineBreak())
			{
				yield break;
			}

			// While the stage is in a result state, paused, or the summoner is frozen or knocked
			// back, it only waits a frame.
			if(this.IsAutoSummonYieldReturn())
			{
				yield return null;
			}
			else
			{
				// 出す
				if(unitFactoryController.PossibleToSummon(summonIndex))
				{
					unitFactoryController.AutoSummon(summonIndex);
				}
				else
				{
					bool isSummonAction = false;
					while(!isSummonAction)
					{
						if(this.IsAutoCoroutineBreak())
						{
							yield break;
						}

						if(this.IsAutoSummonYieldReturn())
						{
							yield return null;
						}
						else
						{
							for(int i = 0;i < summonerUnit.GetBattleUnitPrefabNum();++i)
							{
								if(!unitFactoryController.PossibleToSummon(i))
								{
									continue;
								}
								unitFactoryController.AutoSummon(i);

								isSummonAction = true;
								break;
							}

							yield return null;
						}
					}
				}
				
				// インターバル
				for(float i = 0f;i < waitTime;i += GameSystem.Instance.TimeScale)
				{
					// Both branches below yield one frame, so frames spent paused still count
					// toward the interval.
					if(this.IsAutoCoroutineBreak())
					{
						yield break;
					}

					if(this.IsAutoSummonYieldReturn())
					{
						yield return null;
					}
					else
					{
						yield return null;
					}
				}

				++summonIndex;
				if(summonIndex == summonerUnit.GetBattleUnitPrefabNum())
				{
					summonIndex = 0;
				}
			}
		}
	}

	/// <summary>
	/// True when auto control should stop: the mode is no longer auto, the player summoner is dead,
	/// or the judgment behaviour has left the Judgment state.
	/// </summary>
	private bool IsAutoCoroutineBreak()
	{
		if(!this.IsAutoContorl())
		{
			return true;
		}

		if(BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.UnitActionType == UnitActionType.Die ||
		   SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance.JudgmentType != JudgmentType.Judgment)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True while auto summoning should wait a frame instead of acting; unlike IsAutoCoroutineBreak
	/// it never ends the coroutine.
	/// </summary>
	private bool IsAutoSummonYieldReturn()
	{
		if(BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Clear) ||
		   BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Continue) ||
		   BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.GameOver) ||
		   BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.GetDropItemTime) ||
		   BattleStageScene.BattleStageSceneInstance.IsPause ||
		   BattleStageScene.BattleStageSceneInstance.PlayerSummonerUnit.IsFreeze_or_KnockBack())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only updates the config object returned by GetConfig; this is the flag Awake reads outside
	/// tutorial mode.
	/// </summary>
	public void Saving()
	{
		GameConfig config = PlayerData.Instance.GetConfig();
		config.IsAuto = this.m_PlayerSummonerControlType == PlayerSummonerControlType.Auto;
	}
}

/*
 * Debug panel singleton whose public methods serve as UI handlers. They can force a clear or game
 * over through BattleStageJudgmentBehaviour, kill summoned units on either side, fill skill and SP
 * gauges, close the panel, or switch the damage-log panel on and off. The invulnerability flag is
 * static, so it keeps its value when the panel is destroyed and reopened, and other code reads it
 * through IsUnit_Not_To_Die. Each handler returns early when the scene or singleton it needs is
 * missing.
 */
using UnityEngine;

using UnityEngine.UI;

public class BattleStageDebugUI : SingletonMonoBehaviour<BattleStageDebugUI>
{
	// 選出ユニットを死なないようにするかどうか
	static private bool m_IsUnit_Not_To_Die = false;

	static public bool IsUnit_Not_To_Die
	{
		get { return m_IsUnit_Not_To_Die; }
	}

	[SerializeField]
	private Toggle m_Unit_Not_To_DieToggle;

	static private bool m_IsDamageLogUI_Toggle = false;

	static public bool IsDamageLogUI_Toggle
	{
		get { return m_IsDamageLogUI_Toggle; }
	}

	[SerializeField]
	private Toggle m_DamageLogUI_Toggle;

    protected override void Awake()
    {
        base.Awake();

        // Restores the toggle from the static flag, so it matches the value set in an earlier
        // panel.
        m_Unit_Not_To_DieToggle.isOn = m_IsUnit_Not_To_Die;
		// This toggle shows whether the damage-log panel exists right now, not the static
		// m_IsDamageLogUI_Toggle.
		m_DamageLogUI_Toggle.isOn = (BattleStageDebugDamageLogUI.Instance != null);
	}

    public void StageClear()
    {
        if (SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance == null)
        {
            return;
        }

        SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance.JudgmentType = JudgmentType.Clear;
    }

    public void GameOver()
    {
        if (SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance == null)
        {
            return;
        }

        SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance.JudgmentType = JudgmentType.GameOver;
        // Besides setting game over, the handler resets ResultState to None.
        SingletonMonoBehaviour<BattleStageJudgmentBehaviour>.Instance.ResultState = BattleStageResultState.None;
    }

	/// <summary>
	/// Kills the player side first, then the enemy side.
	/// </summary>
	public void SummonAllDie()
	{
		PlayerSummonAllDie();
        EnemySummonAllDie();
    }

    public void PlayerSummonAllDie()
    {
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        if (battleStageScene == null)
        {
            return;
        }

        // Only the scene is null-checked, so PlayerSummonerUnit must be set.
        SummonerUnit summonerUnit = battleStageScene.PlayerSummonerUnit;
        for (int i = 0; i < summonerUnit.SummonedBattleUnitList.Count; ++i)
        {
            summonerUnit.SummonedBattleUnitList[i].Die();
        }
    }

    public void EnemySummonAllDie()
    {
        BattleStageScene battleStageScene = BattleStageScene.BattleStageSceneInstance;

        if (battleStageScene == null)
        {
            return;
        }

        // As with the player side, EnemySummonerUnit must be set.
        SummonerUnit summonerUnit = battleStageScene.EnemySummonerUnit;
        for (int i = 0; i < summonerUnit.SummonedBattleUnitList.Count; ++i)
        {
            summonerUnit.SummonedBattleUnitList[i].Die();
        }
    }

    /// <summary>
    /// デバッグUIを閉じます。
    /// </summary>
    public void Close()
    {
		Destroy (this.gameObject);
    }

	/// <summary>
	/// 全てのデバッグUIを閉じます。
	/// </summary>
	public void CloseAll()
	{
		// Destroys this panel first, then asks DebugSystem to show its menu.
		Destroy (this.gameObject);

		DebugSystem.Instance.Menu ();
	}

	public void ActiveSkillGaugeFull()
	{
        if (SingletonMonoBehaviour<UnitFactoryController>.Instance == null)
        {
            return;
        }

        if (SingletonMonoBehaviour<PlayerSkillController>.Instance == null)
        {
            return;
        }

        // Both controllers were checked above, so either both gauges are filled or neither is.
        SingletonMonoBehaviour <UnitFactoryController>.Instance.ActiveSkillGaugeFull();
        SingletonMonoBehaviour<PlayerSkillController>.Instance.ActiveSkillGaugeFull();
	}

    public void SP_GaugeFull()
    {
        if (SingletonMonoBehaviour<UnitFactoryController>.Instance == null)
        {
            return;
        }

        SingletonMonoBehaviour<UnitFactoryController>.Instance.SP_GaugeFullRecovery();
    }

	/// <summary>
	/// 切り替えします。
	/// </summary>
	public void UnitNotToDieSwitch()
	{
		// Reads the toggle's state at the moment of the call and stores it in the static flag that
		// other code reads.
		m_IsUnit_Not_To_Die = m_Unit_Not_To_DieToggle.isOn;
	}

	/// <summary>
	/// ダメージログUIのオンオフを切り替えます。
	/// </summary>
	public void DamageLogUI_ToggleSwitch()
	{
        if (DebugSystem.Instance == null)
        {
            return;
        }

        // Behaves as a switch: the panel is created from the prefab when it is absent and
        // destroyed when it is present.
        if (BattleStageDebugDamageLogUI.Instance == null)
		{
            DebugSystem.Instance.CreateDebugBackPrefab ("Prefabs/Debug/BattleStageDebugDamageLogUI");

			return;
		}

		Destroy (BattleStageDebugDamageLogUI.Instance.gameObject);
	}
}

/*
 * Counts down a timer for one enemy BattleUnit and, once it reaches zero during play, fires that
 * unit's skill 0 a single time and disables itself. Start seeds the timer from the first interval
 * entry, or disables the component when the interval list is null or empty. Each Update checks the
 * scene state, the pause, the unit and its skills before either decrementing or attempting the
 * skill. Several failed checks switch the component off for good.
 */
using System;
using UnityEngine;

public class EnemyActiveSkillBehaviour : MonoBehaviour
{
    [SerializeField]
    float m_ActiveSkillCounter;

    /// <summary>
    /// アクティブスキルの発動時間の設定に使用します
    /// </summary>
    [SerializeField]
    BattleUnit m_BattleUnit;

    /// <summary>
    /// Write-only. It must be assigned before Start runs, because Start reads the unit's status
    /// without a null check.
    /// </summary>
    public BattleUnit BattleUnit
    {
        set
        {
            this.m_BattleUnit = value;
        }
    }

    void Start()
    {
        // 発動間隔時間が設定されていなかったら
        if (m_BattleUnit.UnitStatus.SkillActionIntervalTimeList == null)
        {
            enabled = false;
            return;
        }

        if (m_BattleUnit.UnitStatus.SkillActionIntervalTimeList.Count == 0)
        {
            enabled = false;
            return;
        }

        Debug.LogError("敵アクティブスキルが発動する可能性アリ");

        m_ActiveSkillCounter = m_BattleUnit.UnitStatus.SkillActionIntervalTimeList[0];
    }

    void Update()
    {
        PvPSkillGaugeUpdate();
    }

    /// <summary>
    /// PvPスキルゲージの更新
    /// </summary>
    void PvPSkillGaugeUpdate()
    {
        if (!BattleStageScene.BattleStageSceneInstance.IsSelectStatus(BattleStageSceneStatus.Play))
        {
            return;
        }

        // ポーズ中にゲージを増やさない
        if (BattleStageScene.BattleStageSceneInstance.IsPause)
        {
            return;
        }

        if (m_BattleUnit == null)
        {
            // この処理を呼ぶ=死んでるので非アクティブ化へ
            enabled = false;
            return;
        }

        if (m_BattleUnit.GetActiveSkillNum() == 0)
        {
            // アクティブ1が未設定の場合は非アクティブ化へ
            enabled = false;
            return;
        }

        // Rarity counts from one here: a rarity of 1 selects skill index 0.
        int linkIndex = m_BattleUnit.UnitStatus.Rarity - 1;

        if (m_BattleUnit.GetActiveSkill(linkIndex) == null)
        {
            // スキルをリンクしていない場合は非アクティブ化へ
            enabled = false;
            return;
        }

        if (m_ActiveSkillCounter <= 0)
        {
            #region 敵アクティブスキルが設定されている場合はここに処理を書く

            // フェード中にスキルを発動しないようにする
            if (SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.IsDuringFade)
            {
                return;
            }

            // Checks that only return keep the countdown at zero, so the skill is retried on the
            // next frame until it can fire.
            if (!m_BattleUnit.SkillsHoldingsCheck(0))
            {
                return;
            }

            if (m_BattleUnit.UnitActionType == UnitActionType.Die)
            {
                enabled = false;
                return;
            }

            if (m_BattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Freeze) ||
                m_BattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.KnockBack) ||
                m_BattleUnit.UnitStatus.AbnormalStateTypeList.Contains(AbnormalStateType.Weak)
            )
            {
                // 悪い状態時は発動しないように
                return;
            }

            // Outside PvP, the skill waits until the screen fade-in has finished and then begins
            // the fade-out. In PvP it fires without touching the fade.
            if (!BattleStageScene.BattleStageSceneInstance.IsPvPMode)
            {
                // 黒天幕状態でなければ
                if (!SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.IsFadeInEnd())
                {
                    return;
                }

                SingletonMonoBehaviour<SkillGrayScaleManager>.Instance.FadeOut();
            }

            // スキル発動
            m_BattleUnit.SkillAction(0);


            enabled = false;
            #endregion
        }
        else
        {
            // The interval cancels out, so each frame subtracts TimeScale / targetFrameRate. With
            // an interval of 5, 60 frames per second and TimeScale 1, that is 1/60 per frame,
            // reaching zero after 300 frames, about 5 seconds.
            m_ActiveSkillCounter -=
                m_BattleUnit.UnitStatus.SkillActionIntervalTimeList[0] / (Application.targetFrameRate * m_BattleUnit.UnitStatus.SkillActionIntervalTimeList[0])
                * SingletonMonoBehaviour<GameSystem>.Instance.TimeScale;

        }
    }
}

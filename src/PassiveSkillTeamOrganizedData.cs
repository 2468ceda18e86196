/*
 * Keeps, for each side, the team-wide passive skills registered with it and counts how often each
 * one occurs. SetPassiveSkillTeam appends a skill to the player or enemy list only when it is one
 * of the listed kinds, ignoring all others. It keeps duplicates, so each registration counts.
 * GetSelectPassiveSkillTypeTeamCount tallies the occurrences of one kind, and
 * GetSelectPassiveSkillTypeTeamList hands out the underlying list itself. The class is
 * serializable, so both lists are serialized with whatever holds it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PassiveSkillTeamOrganizedData
{
    #region 登録したパッシブスキル
    /// <summary>
    /// The lists start empty and only grow; nothing here removes entries, so a reused instance
    /// keeps its earlier registrations.
    /// </summary>
    [SerializeField]
    List<PassiveSkillType> m_PlayerPassiveSkillTypeTeamList = new List<PassiveSkillType>();

    [SerializeField]
    List<PassiveSkillType> m_EnemyPassiveSkillTypeTeamList = new List<PassiveSkillType>();
    #endregion

    /// <summary>
    /// パッシブスキルの設定
    /// </summary>
    /// <param name="friend_or_Foe">味方か敵化</param>
    /// <param name="passiveSkillType"></param>
    public void SetPassiveSkillTeam(Friend_or_Foe friend_or_Foe, PassiveSkillType passiveSkillType)
    {
        // A side other than Player or Enemy leaves this null. That is harmless for None or
        // unlisted kinds, but a listed kind would then reach Add on null, so callers must pass
        // Player or Enemy.
        List<PassiveSkillType> passiveSkillTypeTeamList = null;
        if (friend_or_Foe == Friend_or_Foe.Player)
        {
            passiveSkillTypeTeamList = this.m_PlayerPassiveSkillTypeTeamList;
        }
        else if (friend_or_Foe == Friend_or_Foe.Enemy)
        {
            passiveSkillTypeTeamList = this.m_EnemyPassiveSkillTypeTeamList;
        }

        // None is never recorded.
        if (passiveSkillType == PassiveSkillType.None)
        {
            return;
        }

        // Only the cases below are stored. Any other kind falls through the switch and is silently
        // dropped, so its count stays zero.
        switch (passiveSkillType)
        {
            case PassiveSkillType.AsmodianKillerTeamLv1:
            case PassiveSkillType.AsmodianKillerTeamLv2:
            case PassiveSkillType.AsmodianKillerTeamLv3:
            case PassiveSkillType.AsmodianKillerTeamLv4:
            case PassiveSkillType.GodFamilyKillerTeamLv1:
            case PassiveSkillType.GodFamilyKillerTeamLv2:
            case PassiveSkillType.GodFamilyKillerTeamLv3:
            case PassiveSkillType.GodFamilyKillerTeamLv4:
            case PassiveSkillType.EidolonKillerTeamLv1:
            case PassiveSkillType.EidolonKillerTeamLv2:
            case PassiveSkillType.EidolonKillerTeamLv3:
            case PassiveSkillType.EidolonKillerTeamLv4:
            case PassiveSkillType.ChampionKillerTeamLv1:
            case PassiveSkillType.ChampionKillerTeamLv2:
            case PassiveSkillType.ChampionKillerTeamLv3:
            case PassiveSkillType.ChampionKillerTeamLv4:
            case PassiveSkillType.BossKillerTeamLv1:
            case PassiveSkillType.BossKillerTeamLv2:
            case PassiveSkillType.BossKillerTeamLv3:
            case PassiveSkillType.BossKillerTeamLv4:
            case PassiveSkillType.DragonKillerTeamLv1:
            case PassiveSkillType.DragonKillerTeamLv2:
            case PassiveSkillType.DragonKillerTeamLv3:
            case PassiveSkillType.DragonKillerTeamLv4:
            case PassiveSkillType.PoisonBreakTeam:
            case PassiveSkillType.WeakBreakTeam:
            case PassiveSkillType.KnockbackBreakTeam:
            case PassiveSkillType.FreezeBreakTeam:
            case PassiveSkillType.CriticalHastingsStrikeLv1:
            case PassiveSkillType.CriticalHastingsStrikeLv2:
            case PassiveSkillType.CriticalHastingsStrikeLv3:
            case PassiveSkillType.CriticalHastingsStrikeLv4:
            case PassiveSkillType.CriticalBoostLv1:
            case PassiveSkillType.CriticalBoostLv2:
            case PassiveSkillType.CriticalBoostLv3:
            case PassiveSkillType.CriticalBoostLv4:
            case PassiveSkillType.AttackBoostLv1:
            case PassiveSkillType.AttackBoostLv2:
            case PassiveSkillType.AttackBoostLv3:
            case PassiveSkillType.AttackBoostLv4:
            case PassiveSkillType.DefenseBoostLv1:
            case PassiveSkillType.DefenseBoostLv2:
            case PassiveSkillType.DefenseBoostLv3:
            case PassiveSkillType.DefenseBoostLv4:
                {
                    // There is no duplicate check: registering AttackBoostLv1 twice for Player
                    // leaves two entries, and its count becomes 2.
                    passiveSkillTypeTeamList.Add(passiveSkillType);
                }
                break;
        }
    }

    /// <summary>
    /// 選択されているパッシブスキルのカウントを取得
    /// </summary>
    /// <param name="friend_or_Foe"></param>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public int GetSelectPassiveSkillTypeTeamCount(Friend_or_Foe friend_or_Foe, PassiveSkillType passiveSkillType)
    {
        int result = 0;

        List<PassiveSkillType> passiveSkillTypeTeamList = null;
        if (friend_or_Foe == Friend_or_Foe.Player)
        {
            passiveSkillTypeTeamList = this.m_PlayerPassiveSkillTypeTeamList;
        }
        else if (friend_or_Foe == Friend_or_Foe.Enemy)
        {
            passiveSkillTypeTeamList = this.m_EnemyPassiveSkillTypeTeamList;
        }

        // None always counts as zero, which matches SetPassiveSkillTeam never adding it.
        if (passiveSkillType == PassiveSkillType.None)
        {
            return result;
        }

        // A linear scan with equality counts the matching registrations. For example, a Player
        // list of AttackBoostLv1, CriticalBoostLv2, AttackBoostLv1 gives 2 for AttackBoostLv1 and
        // 0 for DefenseBoostLv1. A side other than Player or Enemy reaches this loop with a null
        // list and throws.
        for (int i = 0; i < passiveSkillTypeTeamList.Count; ++i)
        {
            if (passiveSkillTypeTeamList[i] == passiveSkillType)
            {
                ++result;
            }
        }

        return result;
    }

    /// <summary>
    /// 選択された戦隊パッシブスキルのリストの取得
    /// </summary>
    /// <param name="friend_or_Foe"></param>
    /// <returns></returns>
    public List<PassiveSkillType> GetSelectPassiveSkillTypeTeamList(Friend_or_Foe friend_or_Foe)
    {
        if (friend_or_Foe == Friend_or_Foe.Player)
        {
            // Returns the live list, so callers that modify it change later counts. Sides other
            // than Player and Enemy get null.
            return m_PlayerPassiveSkillTypeTeamList;
        }
        else if (friend_or_Foe == Friend_or_Foe.Enemy)
        {
            return m_EnemyPassiveSkillTypeTeamList;
        }

        return null;
    }
}

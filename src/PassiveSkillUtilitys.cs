/*
 * Computes passive-skill multipliers for battle damage, where 1.0 means no change. Each
 * Get...Scale helper reads the faction's team skill list from the BattleStageScene singleton's
 * PassiveSkillTeamOrganizedData. For every matching skill it adds the configured value from the
 * PassiveSkillValue singleton minus 1.0, so bonuses within one category add together. The
 * ...ScaleSum methods then multiply the category results, so a killer bonus and an attack boost
 * compound. Both singletons must already exist before any scale method runs, and the last two
 * methods classify strike skills into abnormal state types.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// パッシブスキルユーティリティ
/// </summary>
public static class PassiveSkillUtilitys
{
    /// <summary>
    /// 対象のタイプがキラーの場合の数値を取得する
    /// </summary>
    /// <param name="playerPassiveSkillType"></param>
    /// <param name="playerFriendOrFoe"></param>
    /// <param name="targetUnit"></param>
    /// <returns></returns>
    public static float GetKillerScale(PassiveSkillType playerPassiveSkillType, Friend_or_Foe playerFriendOrFoe, BattleUnit targetUnit)
    {
        // 変動なし
        float value = 1.0f;

        // パッシブスキルのチーム編成データを取得する
        PassiveSkillTeamOrganizedData passiveSkillTeamOrganizedData = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();

        // 指定した陣営のパッシブスキルの種類一覧を取得する
        List<PassiveSkillType> list = passiveSkillTeamOrganizedData.GetSelectPassiveSkillTypeTeamList(playerFriendOrFoe);

        // 種族ごとに
        switch (targetUnit.UnitStatus.RaceType)
        {
            // オーガ（アスモデウス）
            case RaceType.Asmodian:
                // The unit's own skill counts only if it is a killer skill for this race. Any
                // other skill type, including a killer for a different race, leaves the value
                // unchanged.
                switch (playerPassiveSkillType)
                {
                    case PassiveSkillType.AsmodianKillerLv1:
                    case PassiveSkillType.AsmodianKillerLv2:
                    case PassiveSkillType.AsmodianKillerLv3:
                    case PassiveSkillType.AsmodianKillerLv4:
                        // With m_KillerLv2 set to 1.3, AsmodianKillerLv2 adds 0.3, so the value
                        // becomes 1.3 against an Asmodian.
                        value += GetSelectValue(playerPassiveSkillType);
                        break;
                }

                // Every matching team entry in the faction list adds its own bonus. Two team
                // killer skills for the same race therefore stack, and an entry that appears twice
                // in the list is counted twice. An empty list adds nothing.
                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i])
                    {
                        case PassiveSkillType.AsmodianKillerTeamLv1:
                        case PassiveSkillType.AsmodianKillerTeamLv2:
                        case PassiveSkillType.AsmodianKillerTeamLv3:
                        case PassiveSkillType.AsmodianKillerTeamLv4:
                            value += GetSelectValue(list[i]);
                            break;
                    }

                }
                break;

            // 勇種（クレドユーベ）
            case RaceType.Champion:
                // The Champion case runs the same two steps as the Asmodian case: first the unit's
                // own Lv1 to Lv4 killer skill, then every team killer entry. Each step only
                // accepts skill types for its own race.
                switch (playerPassiveSkillType)
                {
                    case PassiveSkillType.ChampionKillerLv1:
                    case PassiveSkillType.ChampionKillerLv2:
                    case PassiveSkillType.ChampionKillerLv3:
                    case PassiveSkillType.ChampionKillerLv4:
                        value += GetSelectValue(playerPassiveSkillType);
                        break;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i])
                    {
                        case PassiveSkillType.ChampionKillerTeamLv1:
                        case PassiveSkillType.ChampionKillerTeamLv2:
                        case PassiveSkillType.ChampionKillerTeamLv3:
                        case PassiveSkillType.ChampionKillerTeamLv4:
                            value += GetSelectValue(list[i]);
                            break;
                    }

                }
                break;

            // 龍
            case RaceType.Dragon:
                // The dragon case follows the same pattern, with the unit's own bonus and the team
                // bonuses added into the one running value.
                switch (playerPassiveSkillType)
                {
                    case PassiveSkillType.DragonKillerLv1:
                    case PassiveSkillType.DragonKillerLv2:
                    case PassiveSkillType.DragonKillerLv3:
                    case PassiveSkillType.DragonKillerLv4:
                        value += GetSelectValue(playerPassiveSkillType);
                        break;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i])
                    {
                        case PassiveSkillType.DragonKillerTeamLv1:
                        case PassiveSkillType.DragonKillerTeamLv2:
                        case PassiveSkillType.DragonKillerTeamLv3:
                        case PassiveSkillType.DragonKillerTeamLv4:
                            value += GetSelectValue(list[i]);
                            break;
                    }

                }
                break;

            // エイドロン
            case RaceType.Eidolon:
                // The Eidolon case also uses the shared killer level fields, so a race's levels
                // differ from other races only by which enum values match here.
                switch (playerPassiveSkillType)
                {
                    case PassiveSkillType.EidolonKillerLv1:
                    case PassiveSkillType.EidolonKillerLv2:
                    case PassiveSkillType.EidolonKillerLv3:
                    case PassiveSkillType.EidolonKillerLv4:
                        value += GetSelectValue(playerPassiveSkillType);
                        break;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i])
                    {
                        case PassiveSkillType.EidolonKillerTeamLv1:
                        case PassiveSkillType.EidolonKillerTeamLv2:
                        case PassiveSkillType.EidolonKillerTeamLv3:
                        case PassiveSkillType.EidolonKillerTeamLv4:
                            value += GetSelectValue(list[i]);
                            break;
                    }

                }
                break;

            // 神族
            case RaceType.GodGroup:
                // The GodGroup race is matched by the GodFamily killer skill types, both
                // individual and team.
                switch (playerPassiveSkillType)
                {
                    case PassiveSkillType.GodFamilyKillerLv1:
                    case PassiveSkillType.GodFamilyKillerLv2:
                    case PassiveSkillType.GodFamilyKillerLv3:
                    case PassiveSkillType.GodFamilyKillerLv4:
                        value += GetSelectValue(playerPassiveSkillType);
                        break;
                }

                for (int i = 0; i < list.Count; i++)
                {
                    switch (list[i])
                    {
                        case PassiveSkillType.GodFamilyKillerTeamLv1:
                        case PassiveSkillType.GodFamilyKillerTeamLv2:
                        case PassiveSkillType.GodFamilyKillerTeamLv3:
                        case PassiveSkillType.GodFamilyKillerTeamLv4:
                            value += GetSelectValue(list[i]);
                            break;
                    }

                }
                break;
        }

        // ボス
        if (targetUnit.UnitStatus.IsBoss)
        {
            // The boss check runs after the race switch and does not depend on it, so a boss of
            // one of the listed races gets both bonuses added together. A race with no case above
            // can only get this boss bonus.
            switch (playerPassiveSkillType)
            {
                case PassiveSkillType.BossKillerLv1:
                case PassiveSkillType.BossKillerLv2:
                case PassiveSkillType.BossKillerLv3:
                case PassiveSkillType.BossKillerLv4:
                    value += GetSelectValue(playerPassiveSkillType);
                    break;
            }

            // Boss team killers from the faction list stack the same way as the race team killers
            // above.
            for (int i = 0; i < list.Count; i++)
            {
                switch (list[i])
                {
                    case PassiveSkillType.BossKillerTeamLv1:
                    case PassiveSkillType.BossKillerTeamLv2:
                    case PassiveSkillType.BossKillerTeamLv3:
                    case PassiveSkillType.BossKillerTeamLv4:
                        value += GetSelectValue(list[i]);
                        break;
                }

            }

        }

        // Example: the unit's own DragonKillerLv2 (m_KillerLv2 = 1.3), plus team entries
        // DragonKillerTeamLv1 and BossKillerTeamLv1 (m_KillerLv1 = 1.1), against a dragon boss
        // gives 1 + 0.3 + 0.1 + 0.1 = 1.5. With no match the value stays 1.0.
        return value;
    }

    /// <summary>
    /// 対象のタイプがアタックブーストの場合の数値を取得する
    /// </summary>
    /// <param name="playerPassiveSkillType"></param>
    /// <param name="playerFriendOrFoe"></param>
    /// <returns></returns>
    public static float GetAttackBoostScale(PassiveSkillType playerPassiveSkillType, Friend_or_Foe playerFriendOrFoe)
    {
        // 変動なし
        float value = 1.0f;

        // パッシブスキルのチーム編成データを取得する
        PassiveSkillTeamOrganizedData passiveSkillTeamOrganizedData = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();

        // 指定した陣営のパッシブスキルの種類一覧を取得する
        List<PassiveSkillType> list = passiveSkillTeamOrganizedData.GetSelectPassiveSkillTypeTeamList(playerFriendOrFoe);

        // The bonus comes from the faction's team list. Each AttackBoost Lv1 to Lv4 entry adds its
        // configured value minus 1.0, so entries configured at 1.1 and 1.2 give 1.3.
        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i])
            {
                case PassiveSkillType.AttackBoostLv1:
                case PassiveSkillType.AttackBoostLv2:
                case PassiveSkillType.AttackBoostLv3:
                case PassiveSkillType.AttackBoostLv4:
                    value += GetSelectValue(list[i]);
                    break;
            }
        }

        // If no attack boost entry is found, the result stays exactly 1.0.
        return value;

    }

    /// <summary>
    /// 対象のタイプがディフェンスブーストの場合の数値を取得する
    /// </summary>
    /// <param name="playerPassiveSkillType"></param>
    /// <param name="playerFriendOrFoe"></param>
    /// <returns></returns>
    public static float GetDefenseBoostScale(PassiveSkillType playerPassiveSkillType, Friend_or_Foe playerFriendOrFoe)
    {
        // 変動なし
        float value = 1.0f;

        // パッシブスキルのチーム編成データを取得する
        PassiveSkillTeamOrganizedData passiveSkillTeamOrganizedData = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();

        // 指定した陣営のパッシブスキルの種類一覧を取得する
        List<PassiveSkillType> list = passiveSkillTeamOrganizedData.GetSelectPassiveSkillTypeTeamList(playerFriendOrFoe);

        // This works like the attack boost scan but matches the DefenseBoost entries. Several
        // entries add up, for example 1.0 + 0.15 + 0.15 = 1.3 when two Lv entries are configured
        // at 1.15.
        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i])
            {
                case PassiveSkillType.DefenseBoostLv1:
                case PassiveSkillType.DefenseBoostLv2:
                case PassiveSkillType.DefenseBoostLv3:
                case PassiveSkillType.DefenseBoostLv4:
                    value += GetSelectValue(list[i]);
                    break;
            }
        }

        // The result is 1.0 when the faction has no defense boost in its list.
        return value;

    }

    /// <summary>
    /// 対象のタイプがクリティカルブーストの場合の数値を取得する
    /// </summary>
    /// <param name="playerPassiveSkillType"></param>
    /// <param name="playerFriendOrFoe"></param>
    /// <returns></returns>
    public static float GetCriticalBoostScale(PassiveSkillType playerPassiveSkillType, Friend_or_Foe playerFriendOrFoe)
    {
        // 変動なし
        float value = 1.0f;

        // パッシブスキルのチーム編成データを取得する
        PassiveSkillTeamOrganizedData passiveSkillTeamOrganizedData = BattleStageScene.BattleStageSceneInstance.GetPassiveSkillTeamOrganizedData();

        // 指定した陣営のパッシブスキルの種類一覧を取得する
        List<PassiveSkillType> list = passiveSkillTeamOrganizedData.GetSelectPassiveSkillTypeTeamList(playerFriendOrFoe);

        // CriticalBoost entries are summed in the same way. Other critical types, such as healing
        // or hastings, are not counted here.
        for (int i = 0; i < list.Count; i++)
        {
            switch (list[i])
            {
                case PassiveSkillType.CriticalBoostLv1:
                case PassiveSkillType.CriticalBoostLv2:
                case PassiveSkillType.CriticalBoostLv3:
                case PassiveSkillType.CriticalBoostLv4:
                    value += GetSelectValue(list[i]);
                    break;
            }
        }

        // The result is 1.0 when no critical boost entry is present.
        return value;
    }

    /// <summary>
    /// 攻撃時の倍率の総和を取得する(1が等倍)
    /// </summary>
    /// <param name="targetUnit"></param>
    /// <param name="damagedTargetUnit"></param>
    /// <param name="recoveryMode"></param>
    /// <returns></returns>
    public static float GetAttackScaleSum(BattleUnit targetUnit, BattleUnit damagedTargetUnit, bool recoveryMode)
    {
        // targetUnit is the attacker and supplies the skill and faction. damagedTargetUnit only
        // supplies the race and boss flag that the killer check reads.
        float value = 1.0f;

        // 回復の場合この処理をスルー
        if (!recoveryMode)
        {
            // 特定種族へのダメージ確認
            value *= GetKillerScale(targetUnit.UnitStatus.PassiveSkillType, targetUnit.Friend_or_Foe, damagedTargetUnit);
        }
        
        // 攻撃時倍率効果 複数あり得る
        value *= GetAttackBoostScale(targetUnit.UnitStatus.PassiveSkillType, targetUnit.Friend_or_Foe);

        // Example: a killer scale of 1.4 and an attack boost of 1.2 give 1.68. In recovery mode
        // the killer step is skipped, so the result is 1.2.
        return value;
    }

    /// <summary>
    /// 防御時の倍率の総和を取得する(1が等倍)
    /// </summary>
    /// <param name="targetUnit"></param>
    /// <returns></returns>
    public static float GetDefenseScaleSum(BattleUnit targetUnit)
    {
        float value = 1.0f;

        // Only the given unit's faction list is consulted, so the defense scale depends on the
        // defender's team and not on the attacker.
        value *= GetDefenseBoostScale(targetUnit.UnitStatus.PassiveSkillType, targetUnit.Friend_or_Foe);

        return value;
    }

    /// <summary>
    /// クリティカル時の倍率の総和を取得する(1が等倍)
    /// </summary>
    /// <param name="targetUnit"></param>
    /// <returns></returns>
    public static float GetCriticalScaleSum(BattleUnit targetUnit)
    {
        float value = 1.0f;

        // The critical scale is just the critical boost sum. Because of the 1.0 starting value and
        // the single factor, it equals GetCriticalBoostScale.
        value *= GetCriticalBoostScale(targetUnit.UnitStatus.PassiveSkillType, targetUnit.Friend_or_Foe);

        return value;
    }

    /// <summary>
    /// 指定した倍率を取得する
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public static float GetSelectValue(PassiveSkillType passiveSkillType)
    {
        // The stored value is a multiplier, so 1.0 is subtracted to turn it into an additive
        // bonus; for example, 1.25 becomes 0.25. PassiveSkillValue.Instance is null until a
        // PassiveSkillValue has been constructed and again after InstanceDestroy, and this line
        // reads it directly.
        return PassiveSkillValue.Instance.GetSelectPassiveSkillValue(passiveSkillType) - 1.0f;
    }

    /// <summary>
    /// 状態異常の種類を取得する
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public static AbnormalStateType GetAbnormalStateType(PassiveSkillType passiveSkillType)
    {
        // All four levels of a strike family map to the same state, so the level never changes
        // which state is applied.
        switch (passiveSkillType)
        {
            case PassiveSkillType.FreezeStrikeLv1:
            case PassiveSkillType.FreezeStrikeLv2:
            case PassiveSkillType.FreezeStrikeLv3:
            case PassiveSkillType.FreezeStrikeLv4:
                return AbnormalStateType.Freeze;
            case PassiveSkillType.PoisonStrikeLv1:
            case PassiveSkillType.PoisonStrikeLv2:
            case PassiveSkillType.PoisonStrikeLv3:
            case PassiveSkillType.PoisonStrikeLv4:
                return AbnormalStateType.Poison;
            case PassiveSkillType.WeakStrikeLv1:
            case PassiveSkillType.WeakStrikeLv2:
            case PassiveSkillType.WeakStrikeLv3:
            case PassiveSkillType.WeakStrikeLv4:
                return AbnormalStateType.Weak;
            case PassiveSkillType.KnockbackStrikeLv1:
            case PassiveSkillType.KnockbackStrikeLv2:
            case PassiveSkillType.KnockbackStrikeLv3:
            case PassiveSkillType.KnockbackStrikeLv4:
                return AbnormalStateType.KnockBack;
        }

        // Every other skill type, including killer and boost skills, maps to None.
        return AbnormalStateType.None;
    }

    /// <summary>
    /// 状態異常のパッシブスキルかどうか調べる
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public static bool IsAbnormalStatePassiveSkill(PassiveSkillType passiveSkillType)
    {
        // This accepts exactly the sixteen types that GetAbnormalStateType maps to a state other
        // than None. A new strike type has to be added to both switches for them to agree.
        switch (passiveSkillType)
        {
            case PassiveSkillType.FreezeStrikeLv1:
            case PassiveSkillType.FreezeStrikeLv2:
            case PassiveSkillType.FreezeStrikeLv3:
            case PassiveSkillType.FreezeStrikeLv4:
            case PassiveSkillType.PoisonStrikeLv1:
            case PassiveSkillType.PoisonStrikeLv2:
            case PassiveSkillType.PoisonStrikeLv3:
            case PassiveSkillType.PoisonStrikeLv4:
            case PassiveSkillType.WeakStrikeLv1:
            case PassiveSkillType.WeakStrikeLv2:
            case PassiveSkillType.WeakStrikeLv3:
            case PassiveSkillType.WeakStrikeLv4:
            case PassiveSkillType.KnockbackStrikeLv1:
            case PassiveSkillType.KnockbackStrikeLv2:
            case PassiveSkillType.KnockbackStrikeLv3:
            case PassiveSkillType.KnockbackStrikeLv4:
                return true;

            default:
                return false;
        }
    }
}

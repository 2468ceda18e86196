/*
 * Holds the tunable numbers for passive skills as public serialized floats, grouped by skill
 * family and level, and returns them through lookups keyed by PassiveSkillType. Construction
 * stores the object in a static field that Instance returns, so the most recently built object is
 * the one the battle helpers read, and InstanceDestroy clears that field. The general lookup
 * covers killer, critical, attack and defense values and the poison damage scale. Separate lookups
 * return hit probability, duration, damage interval and calculation type for strike skills. Any
 * type without a case returns 0.0 or CalculationType.None.
 */
using System;

using UnityEngine;

/// <summary>
/// Marked Serializable so Unity stores these public fields with the object that embeds it. Every
/// float starts at 0.0 until it is set in that serialized data.
/// </summary>
[Serializable]
public class PassiveSkillValue
{
    // キラースキル倍率
    public float m_KillerLv1 = 0.0f;
    /// <summary>
    /// One set of four level values serves all killer targets, including bosses, for both
    /// individual and team variants. The utility helpers subtract 1.0, so a value of 1.0 gives no
    /// bonus.
    /// </summary>
    public float m_KillerLv2 = 0.0f;
    public float m_KillerLv3 = 0.0f;
    public float m_KillerLv4 = 0.0f;

    // クリティカルバースト（回復）
    public float m_CriticalHealingLv1 = 0.0f;
    /// <summary>
    /// Critical healing values are only read through GetSelectPassiveSkillValue, one field per
    /// level.
    /// </summary>
    public float m_CriticalHealingLv2 = 0.0f;
    public float m_CriticalHealingLv3 = 0.0f;
    public float m_CriticalHealingLv4 = 0.0f;

    // クリティカルハステング（ヘイスト）
    public float m_CriticalHastingsStrikeLv1 = 0.0f;
    /// <summary>
    /// Critical hastings strike values are also only read through the general lookup, with no
    /// separate probability or duration field.
    /// </summary>
    public float m_CriticalHastingsStrikeLv2 = 0.0f;
    public float m_CriticalHastingsStrikeLv3 = 0.0f;
    public float m_CriticalHastingsStrikeLv4 = 0.0f;

    // クリティカルブースト
    public float m_CriticalBoostLv1 = 0.0f;
    /// <summary>
    /// Critical boost levels are summed by the critical boost helper after 1.0 is subtracted from
    /// each entry.
    /// </summary>
    public float m_CriticalBoostLv2 = 0.0f;
    public float m_CriticalBoostLv3 = 0.0f;
    public float m_CriticalBoostLv4 = 0.0f;

    // アタックブースト
    public float m_AttackBoostLv1 = 0.0f;
    /// <summary>
    /// Attack boost levels work the same way. For example, 1.2 here becomes a +0.2 bonus per
    /// matching team entry.
    /// </summary>
    public float m_AttackBoostLv2 = 0.0f;
    public float m_AttackBoostLv3 = 0.0f;
    public float m_AttackBoostLv4 = 0.0f;

    // ディフェンスブースト
    public float m_DefenseBoostLv1 = 0.0f;
    /// <summary>
    /// Defense boost levels feed the defense scale, with the same subtraction of 1.0.
    /// </summary>
    public float m_DefenseBoostLv2 = 0.0f;
    public float m_DefenseBoostLv3 = 0.0f;
    public float m_DefenseBoostLv4 = 0.0f;

    // 状態異常の確率
    public float m_HitProbabilityPoisonStrikeLv1 = 0.0f;
    /// <summary>
    /// Hit probabilities exist for all four strike families, including knockback, and are read by
    /// GetSelectPassiveAbnormalHitProbability.
    /// </summary>
    public float m_HitProbabilityPoisonStrikeLv2 = 0.0f;
    public float m_HitProbabilityPoisonStrikeLv3 = 0.0f;
    public float m_HitProbabilityPoisonStrikeLv4 = 0.0f;
    public float m_HitProbabilityFreezeStrikeLv1 = 0.0f;
    public float m_HitProbabilityFreezeStrikeLv2 = 0.0f;
    public float m_HitProbabilityFreezeStrikeLv3 = 0.0f;
    public float m_HitProbabilityFreezeStrikeLv4 = 0.0f;
    public float m_HitProbabilityWeakStrikeLv1 = 0.0f;
    public float m_HitProbabilityWeakStrikeLv2 = 0.0f;
    public float m_HitProbabilityWeakStrikeLv3 = 0.0f;
    public float m_HitProbabilityWeakStrikeLv4 = 0.0f;
    public float m_HitProbabilityKnockbackStrikeLv1 = 0.0f;
    public float m_HitProbabilityKnockbackStrikeLv2 = 0.0f;
    public float m_HitProbabilityKnockbackStrikeLv3 = 0.0f;
    public float m_HitProbabilityKnockbackStrikeLv4 = 0.0f;

    /// <summary>
    /// Durations exist only for poison, freeze and weak. With no knockback field, the duration
    /// lookup returns 0.0 for knockback strikes.
    /// </summary>
    public float m_DurationPoisonStrikeLv1 = 0.0f;
    public float m_DurationPoisonStrikeLv2 = 0.0f;
    public float m_DurationPoisonStrikeLv3 = 0.0f;
    public float m_DurationPoisonStrikeLv4 = 0.0f;
    public float m_DurationFreezeStrikeLv1 = 0.0f;
    public float m_DurationFreezeStrikeLv2 = 0.0f;
    public float m_DurationFreezeStrikeLv3 = 0.0f;
    public float m_DurationFreezeStrikeLv4 = 0.0f;
    public float m_DurationWeakStrikeLv1 = 0.0f;
    public float m_DurationWeakStrikeLv2 = 0.0f;
    public float m_DurationWeakStrikeLv3 = 0.0f;
    public float m_DurationWeakStrikeLv4 = 0.0f;

    /// <summary>
    /// Only poison has a damage interval, and GetSelectPassiveAbnormalEffectInterval is its only
    /// reader.
    /// </summary>
    public float m_DamageIntervalPoisonStrikeLv1 = 0.0f;
    public float m_DamageIntervalPoisonStrikeLv2 = 0.0f;
    public float m_DamageIntervalPoisonStrikeLv3 = 0.0f;
    public float m_DamageIntervalPoisonStrikeLv4 = 0.0f;

    /// <summary>
    /// The poison damage scale is returned by the general GetSelectPassiveSkillValue rather than by
    /// a dedicated lookup.
    /// </summary>
    public float m_DamageScalePoisonStrikeLv1 = 0.0f;
    public float m_DamageScalePoisonStrikeLv2 = 0.0f;
    public float m_DamageScalePoisonStrikeLv3 = 0.0f;
    public float m_DamageScalePoisonStrikeLv4 = 0.0f;
    /// <summary>
    /// One calculation type is shared by all four poison levels. Unlike the lookup's fallback of
    /// None, it defaults to AttackScale.
    /// </summary>
    public CalculationType m_PoisonStrikeCalculationType = CalculationType.AttackScale;

    // Instance
    private static PassiveSkillValue m_Instance = null;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public PassiveSkillValue()
    {
        // Each construction overwrites the static reference, so creating a second
        // PassiveSkillValue redirects every Instance reader to the new object.
        m_Instance = this;
    }

    /// <summary>
    /// Instance
    /// </summary>
    public static PassiveSkillValue Instance
    {
        get
        {
            // Returns null before any object is constructed and after InstanceDestroy.
            // GetSelectValue in the utility class uses the result without a null check.
            return m_Instance;
        }
    }

    /// <summary>
    /// Instance破棄
    /// </summary>
    public void InstanceDestroy()
    {
        // Clears the shared reference no matter which object calls it, even if a newer instance
        // has already replaced this one.
        m_Instance = null;
    }

    /// <summary>
    /// スキル値取得
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public float GetSelectPassiveSkillValue(PassiveSkillType passiveSkillType)
    {
        // Killer types for all six targets share one field per level, and the individual and team
        // variants of a level share it too. For example, DragonKillerTeamLv3 and BossKillerLv3
        // both return m_KillerLv3.
        switch (passiveSkillType)
        {
            // アスモデウスキラー
            case PassiveSkillType.AsmodianKillerLv1:
            case PassiveSkillType.AsmodianKillerTeamLv1:

            // 神族キラー
            case PassiveSkillType.GodFamilyKillerLv1:
            case PassiveSkillType.GodFamilyKillerTeamLv1:

            // エイドロンキラー
            case PassiveSkillType.EidolonKillerLv1:
            case PassiveSkillType.EidolonKillerTeamLv1:

            // 勇種キラー
            case PassiveSkillType.ChampionKillerLv1:
            case PassiveSkillType.ChampionKillerTeamLv1:

            // ボスキラー
            case PassiveSkillType.BossKillerLv1:
            case PassiveSkillType.BossKillerTeamLv1:

            // ドラゴンキラー
            case PassiveSkillType.DragonKillerLv1:
            case PassiveSkillType.DragonKillerTeamLv1:
                // The fall-through cases above all end here, so every Lv1 killer, individual or
                // team, returns the same number.
                return m_KillerLv1;

            // アスモデウスキラー
            case PassiveSkillType.AsmodianKillerLv2:
            case PassiveSkillType.AsmodianKillerTeamLv2:

            // 神族キラー
            case PassiveSkillType.GodFamilyKillerLv2:
            case PassiveSkillType.GodFamilyKillerTeamLv2:

            // エイドロンキラー
            case PassiveSkillType.EidolonKillerLv2:
            case PassiveSkillType.EidolonKillerTeamLv2:

            // 勇種キラー
            case PassiveSkillType.ChampionKillerLv2:
            case PassiveSkillType.ChampionKillerTeamLv2:

            // ボスキラー
            case PassiveSkillType.BossKillerLv2:
            case PassiveSkillType.BossKillerTeamLv2:

            // ドラゴンキラー
            case PassiveSkillType.DragonKillerLv2:
            case PassiveSkillType.DragonKillerTeamLv2:
                return m_KillerLv2;

            // アスモデウスキラー
            case PassiveSkillType.AsmodianKillerLv3:
            case PassiveSkillType.AsmodianKillerTeamLv3:

            // 神族キラー
            case PassiveSkillType.GodFamilyKillerLv3:
            case PassiveSkillType.GodFamilyKillerTeamLv3:

            // エイドロンキラー
            case PassiveSkillType.EidolonKillerLv3:
            case PassiveSkillType.EidolonKillerTeamLv3:

            // 勇種キラー
            case PassiveSkillType.ChampionKillerLv3:
            case PassiveSkillType.ChampionKillerTeamLv3:

            // ボスキラー
            case PassiveSkillType.BossKillerLv3:
            case PassiveSkillType.BossKillerTeamLv3:

            // ドラゴンキラー
            case PassiveSkillType.DragonKillerLv3:
            case PassiveSkillType.DragonKillerTeamLv3:
                return m_KillerLv3;

            // アスモデウスキラー
            case PassiveSkillType.AsmodianKillerLv4:
            case PassiveSkillType.AsmodianKillerTeamLv4:

            // 神族キラー
            case PassiveSkillType.GodFamilyKillerLv4:
            case PassiveSkillType.GodFamilyKillerTeamLv4:

            // エイドロンキラー
            case PassiveSkillType.EidolonKillerLv4:
            case PassiveSkillType.EidolonKillerTeamLv4:

            // 勇種キラー
            case PassiveSkillType.ChampionKillerLv4:
            case PassiveSkillType.ChampionKillerTeamLv4:

            // ボスキラー
            case PassiveSkillType.BossKillerLv4:
            case PassiveSkillType.BossKillerTeamLv4:

            // ドラゴンキラー
            case PassiveSkillType.DragonKillerLv4:
            case PassiveSkillType.DragonKillerTeamLv4:
                return m_KillerLv4;

            // クリティカルバースト
            case PassiveSkillType.CriticalHealingLv1:
                // Critical healing levels each map to their own field, unlike the shared killer
                // values.
                return m_CriticalHealingLv1;
            case PassiveSkillType.CriticalHealingLv2:
                return m_CriticalHealingLv2;
            case PassiveSkillType.CriticalHealingLv3:
                return m_CriticalHealingLv3;
            case PassiveSkillType.CriticalHealingLv4:
                return m_CriticalHealingLv4;

            // クリティカルハステング
            case PassiveSkillType.CriticalHastingsStrikeLv1:
                return m_CriticalHastingsStrikeLv1;
            case PassiveSkillType.CriticalHastingsStrikeLv2:
                return m_CriticalHastingsStrikeLv2;
            case PassiveSkillType.CriticalHastingsStrikeLv3:
                return m_CriticalHastingsStrikeLv3;
            case PassiveSkillType.CriticalHastingsStrikeLv4:
                return m_CriticalHastingsStrikeLv4;

            // クリティカルブースト
            case PassiveSkillType.CriticalBoostLv1:
                // Critical boost levels map one-to-one to their fields.
                return m_CriticalBoostLv1;
            case PassiveSkillType.CriticalBoostLv2:
                return m_CriticalBoostLv2;
            case PassiveSkillType.CriticalBoostLv3:
                return m_CriticalBoostLv3;
            case PassiveSkillType.CriticalBoostLv4:
                return m_CriticalBoostLv4;

            // アタックブースト
            case PassiveSkillType.AttackBoostLv1:
                return m_AttackBoostLv1;
            case PassiveSkillType.AttackBoostLv2:
                return m_AttackBoostLv2;
            case PassiveSkillType.AttackBoostLv3:
                return m_AttackBoostLv3;
            case PassiveSkillType.AttackBoostLv4:
                return m_AttackBoostLv4;

            // ディフェンスブースト
            case PassiveSkillType.DefenseBoostLv1:
                return m_DefenseBoostLv1;
            case PassiveSkillType.DefenseBoostLv2:
                return m_DefenseBoostLv2;
            case PassiveSkillType.DefenseBoostLv3:
                return m_DefenseBoostLv3;
            case PassiveSkillType.DefenseBoostLv4:
                return m_DefenseBoostLv4;

            // ポイズンストライク
            case PassiveSkillType.PoisonStrikeLv1:
                // Poison strike levels return their damage scale, so the general lookup covers
                // this one abnormal family. Freeze, weak and knockback fall through to 0.0.
                return m_DamageScalePoisonStrikeLv1;
            case PassiveSkillType.PoisonStrikeLv2:
                return m_DamageScalePoisonStrikeLv2;
            case PassiveSkillType.PoisonStrikeLv3:
                return m_DamageScalePoisonStrikeLv3;
            case PassiveSkillType.PoisonStrikeLv4:
                return m_DamageScalePoisonStrikeLv4;
        }

        // Any type not listed returns 0.0. Through GetSelectValue that becomes -1.0.
        return 0.0f;
    }

    /// <summary>
    /// 状態異常の確率取得
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public float GetSelectPassiveAbnormalHitProbability(PassiveSkillType passiveSkillType)
    {
        // All four strike families have a probability field, including knockback.
        switch (passiveSkillType)
        {
            // ポイズンストライク
            case PassiveSkillType.PoisonStrikeLv1:
                return m_HitProbabilityPoisonStrikeLv1;
            case PassiveSkillType.PoisonStrikeLv2:
                return m_HitProbabilityPoisonStrikeLv2;
            case PassiveSkillType.PoisonStrikeLv3:
                return m_HitProbabilityPoisonStrikeLv3;
            case PassiveSkillType.PoisonStrikeLv4:
                return m_HitProbabilityPoisonStrikeLv4;

            // フリーズストライク
            case PassiveSkillType.FreezeStrikeLv1:
                return m_HitProbabilityFreezeStrikeLv1;
            case PassiveSkillType.FreezeStrikeLv2:
                return m_HitProbabilityFreezeStrikeLv2;
            case PassiveSkillType.FreezeStrikeLv3:
                return m_HitProbabilityFreezeStrikeLv3;
            case PassiveSkillType.FreezeStrikeLv4:
                return m_HitProbabilityFreezeStrikeLv4;

            // ウィークストライク
            case PassiveSkillType.WeakStrikeLv1:
                return m_HitProbabilityWeakStrikeLv1;
            case PassiveSkillType.WeakStrikeLv2:
                return m_HitProbabilityWeakStrikeLv2;
            case PassiveSkillType.WeakStrikeLv3:
                return m_HitProbabilityWeakStrikeLv3;
            case PassiveSkillType.WeakStrikeLv4:
                return m_HitProbabilityWeakStrikeLv4;

            // ノックバックストライク
            case PassiveSkillType.KnockbackStrikeLv1:
                return m_HitProbabilityKnockbackStrikeLv1;
            case PassiveSkillType.KnockbackStrikeLv2:
                return m_HitProbabilityKnockbackStrikeLv2;
            case PassiveSkillType.KnockbackStrikeLv3:
                return m_HitProbabilityKnockbackStrikeLv3;
            case PassiveSkillType.KnockbackStrikeLv4:
                return m_HitProbabilityKnockbackStrikeLv4;
        }

        // Non-strike types have no probability and return 0.0.
        return 0.0f;
    }

    /// <summary>
    /// 状態異常の持続ターン取得
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public float GetSelectPassiveAbnormalDuration(PassiveSkillType passiveSkillType)
    {
        // Knockback is not listed here, so it gets 0.0 like any other type without a case.
        switch (passiveSkillType)
        {
            // ポイズンストライク
            case PassiveSkillType.PoisonStrikeLv1:
                return m_DurationPoisonStrikeLv1;
            case PassiveSkillType.PoisonStrikeLv2:
                return m_DurationPoisonStrikeLv2;
            case PassiveSkillType.PoisonStrikeLv3:
                return m_DurationPoisonStrikeLv3;
            case PassiveSkillType.PoisonStrikeLv4:
                return m_DurationPoisonStrikeLv4;

            // フリーズストライク
            case PassiveSkillType.FreezeStrikeLv1:
                return m_DurationFreezeStrikeLv1;
            case PassiveSkillType.FreezeStrikeLv2:
                return m_DurationFreezeStrikeLv2;
            case PassiveSkillType.FreezeStrikeLv3:
                return m_DurationFreezeStrikeLv3;
            case PassiveSkillType.FreezeStrikeLv4:
                return m_DurationFreezeStrikeLv4;

            // ウィークストライク
            case PassiveSkillType.WeakStrikeLv1:
                return m_DurationWeakStrikeLv1;
            case PassiveSkillType.WeakStrikeLv2:
                return m_DurationWeakStrikeLv2;
            case PassiveSkillType.WeakStrikeLv3:
                return m_DurationWeakStrikeLv3;
            case PassiveSkillType.WeakStrikeLv4:
                return m_DurationWeakStrikeLv4;
        }

        // A 0.0 duration is returned for knockback and for every non-strike type.
        return 0.0f;
    }

    /// <summary>
    /// 状態異常のダメージインターバル取得
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public float GetSelectPassiveAbnormalEffectInterval(PassiveSkillType passiveSkillType)
    {
        // Only poison levels have an interval. Every other type gets 0.0.
        switch (passiveSkillType)
        {
            // ポイズンストライク
            case PassiveSkillType.PoisonStrikeLv1:
                return m_DamageIntervalPoisonStrikeLv1;
            case PassiveSkillType.PoisonStrikeLv2:
                return m_DamageIntervalPoisonStrikeLv2;
            case PassiveSkillType.PoisonStrikeLv3:
                return m_DamageIntervalPoisonStrikeLv3;
            case PassiveSkillType.PoisonStrikeLv4:
                return m_DamageIntervalPoisonStrikeLv4;
        }

        return 0.0f;
    }

    /// <summary>
    /// 状態異常の計算方法取得
    /// </summary>
    /// <param name="passiveSkillType"></param>
    /// <returns></returns>
    public CalculationType GetSelectPassiveAbnormalCalculationType(PassiveSkillType passiveSkillType)
    {
        // All poison levels return the same m_PoisonStrikeCalculationType, so the level does not
        // change the calculation method.
        switch (passiveSkillType)
        {
            // ポイズンストライク
            case PassiveSkillType.PoisonStrikeLv1:
            case PassiveSkillType.PoisonStrikeLv2:
            case PassiveSkillType.PoisonStrikeLv3:
            case PassiveSkillType.PoisonStrikeLv4:
                return m_PoisonStrikeCalculationType;
        }

        // Every other type, including the other strike families, reports None.
        return CalculationType.None;
    }
}

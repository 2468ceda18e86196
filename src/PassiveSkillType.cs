/*
 * Passive skill kinds grouped in families: race and boss killers, each with a solo run and a team
 * run of four levels, then status-break pairs, then four-level critical, boost and strike skills.
 */
using UnityEngine;

public enum  PassiveSkillType
{
        None,

        /// <summary>
        /// Values are implicit, so this is 1 and each run follows on; inserting any member
        /// renumbers everything after it.
        /// </summary>
        AsmodianKillerLv1,
        AsmodianKillerLv2,
        AsmodianKillerLv3,
        AsmodianKillerLv4,

        /// <summary>
        /// Each killer family's Team run sits right after its solo run, here values 5 to 8.
        /// </summary>
        AsmodianKillerTeamLv1,
        AsmodianKillerTeamLv2,
        AsmodianKillerTeamLv3,
        AsmodianKillerTeamLv4,

        GodFamilyKillerLv1,
        GodFamilyKillerLv2,
        GodFamilyKillerLv3,
        GodFamilyKillerLv4,

        GodFamilyKillerTeamLv1,
        GodFamilyKillerTeamLv2,
        GodFamilyKillerTeamLv3,
        GodFamilyKillerTeamLv4,

        EidolonKillerLv1,
        EidolonKillerLv2,
        EidolonKillerLv3,
        EidolonKillerLv4,

        EidolonKillerTeamLv1,
        EidolonKillerTeamLv2,
        EidolonKillerTeamLv3,
        EidolonKillerTeamLv4,

        ChampionKillerLv1,
        ChampionKillerLv2,
        ChampionKillerLv3,
        ChampionKillerLv4,

        ChampionKillerTeamLv1,
        ChampionKillerTeamLv2,
        ChampionKillerTeamLv3,
        ChampionKillerTeamLv4,

        //BOSS
        BossKillerLv1,
        BossKillerLv2,
        BossKillerLv3,
        BossKillerLv4,

        /// <summary>
        /// Boss team levels therefore land at 37 to 40, and Dragon follows at 41.
        /// </summary>
        BossKillerTeamLv1,
        BossKillerTeamLv2,
        BossKillerTeamLv3,
        BossKillerTeamLv4,

        //ドラゴン族 Dragon
        DragonKillerLv1,
        DragonKillerLv2,
        DragonKillerLv3,
        DragonKillerLv4,

        DragonKillerTeamLv1,
        DragonKillerTeamLv2,
        DragonKillerTeamLv3,
        DragonKillerTeamLv4,

        /// <summary>
        /// Break skills have no levels, only solo and team pairs, from 49 to 56.
        /// </summary>
        PoisonBreak,
        PoisonBreakTeam,

        WeakBreak,
        WeakBreakTeam,

        KnockbackBreak,
        KnockbackBreakTeam,

        FreezeBreak,
        FreezeBreakTeam,

        /// <summary>
        /// Four-level runs resume at 57, ending with KnockbackStrikeLv4 at 92.
        /// </summary>
        CriticalHealingLv1,
        CriticalHealingLv2,
        CriticalHealingLv3,
        CriticalHealingLv4,

        CriticalHastingsStrikeLv1,
        CriticalHastingsStrikeLv2,
        CriticalHastingsStrikeLv3,
        CriticalHastingsStrikeLv4,

        CriticalBoostLv1,
        CriticalBoostLv2,
        CriticalBoostLv3,
        CriticalBoostLv4,

        AttackBoostLv1,
        AttackBoostLv2,
        AttackBoostLv3,
        AttackBoostLv4,

        DefenseBoostLv1,
        DefenseBoostLv2,
        DefenseBoostLv3,
        DefenseBoostLv4,

        FreezeStrikeLv1,
        FreezeStrikeLv2,
        FreezeStrikeLv3,
        FreezeStrikeLv4,

        PoisonStrikeLv1,
        PoisonStrikeLv2,
        PoisonStrikeLv3,
        PoisonStrikeLv4,

        WeakStrikeLv1,
        WeakStrikeLv2,
        WeakStrikeLv3,
        WeakStrikeLv4,

        KnockbackStrikeLv1,
        KnockbackStrikeLv2,
        KnockbackStrikeLv3,
        KnockbackStrikeLv4,
}

/*
 * Quest categories, from normal quests and PvP to tutorial, None default.
 */
using UnityEngine;

public enum QuestType
{
    None,
    NormalQuest,
    PvP,
    ChallengerOfTower,
    Advent,
    DefensiveBattle,
    Tutorial,               // チュートリアルバトル
}

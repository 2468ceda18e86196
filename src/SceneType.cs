/*
 * Scenes the game can be in, with None first as the zero default.
 */
using UnityEngine;

public enum SceneType
{
    None,
    Boot,
    TutorialLoad,
    Title,
    Menu,
    QuestTop,
    NormalQuestmap,
    ChallengerOfTower,
    DefensiveBattle,
    Advent,
    BattleStage,
}

using UnityEngine;

public enum UnlockType
{
    /// <summary>
    /// There is no None member, so a default zero is LevelupFusion.
    /// </summary>
    LevelupFusion,//レベルアップ
    Challenge,    //チャレンジクエスト
    Advent,       //アドベント
    Defensive,    //城防戦
    Pvp,
    RankupFusion, //ランクアップ、進化
    LimitBreak,   //限界突破
}

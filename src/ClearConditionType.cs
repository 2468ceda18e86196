using UnityEngine;

/// <summary>
/// Max is 5, the count of the members above it including None. Add new conditions before Max.
/// </summary>
public enum ClearConditionType
{
    None,
    /// <summary>
    /// ボス撃破
    /// </summary>
    BossSubjugation,
    /// <summary>
    /// 最後の敵を倒し続ける
    /// </summary>
    LastEnemySubjugation,
    /// <summary>
    /// Potral破壊
    /// </summary>
    PortalDestroy,
    /// <summary>
    /// 制限時間
    /// </summary>
    Timeout,
    /// <summary>
    /// クリア条件数
    /// </summary>
    Max,
}

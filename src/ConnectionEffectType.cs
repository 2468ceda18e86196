using UnityEngine;

/// <summary>
/// ロードとか出す時に別の魔法陣が出るのはおかしいので統一
/// セーブ中の連打対策として 闇の魔法陣使ってる
/// </summary>
public enum ConnectionEffectType
{
    /// <summary>
    /// ロード中
    /// </summary>
    NowLoadingText,
    /// <summary>
    /// セーブ中
    /// </summary>
    Saving,
    /// <summary>
    /// 通信中
    /// </summary>
    Connecting,
    /// <summary>
    /// ローディングしているやつ
    /// </summary>
    Effect_loading,
    /// <summary>
    /// ローディングしているやつ(インジケータ)
    /// </summary>
    Effect_loading_indicator,
    /// <summary>
    /// Values are used as list indexes in ConnectionEffectManager. None is last and has no object.
    /// </summary>
    None,
}

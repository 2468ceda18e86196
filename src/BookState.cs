using UnityEngine;

/// <summary>
/// Explicit values from 0 to 2. Never renumber stored states.
/// </summary>
public enum BookState
{
    /// <summary>
    /// 未所持
    /// </summary>
    DoNotHave=0,
    /// <summary>
    /// 所持
    /// </summary>
    Have    =1,
    /// <summary>
    /// 一度から持したカードが売却されている状態
    /// </summary>
    HaveOnce=2,
}

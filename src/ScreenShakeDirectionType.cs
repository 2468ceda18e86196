using UnityEngine;

public enum ScreenShakeDirectionType
{
    /// <summary>
    /// There is no None member, so a default zero is Vertical. The strength enum starts with None.
    /// </summary>
    Vertical,
    Horizontal,
}

//カメラ振動の強さ
public enum ScreenShakeStrengthType
{
    None,
    Small,//小
    Medium,  //中
    Large //大
}

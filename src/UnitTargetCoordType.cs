using UnityEngine;

public enum UnitTargetCoordType
{
	/// <summary>
	/// CenterRect, appended last, is 9.
	/// </summary>
	None,
    Front,  //前
    Back,   //後
    Top,    //上
    Bottom, //下
    Center, //中心
    Attack, //攻撃モーション
    Skill1, //スキルモーション
    Skill2, //スキルモーション
    CenterRect,
}

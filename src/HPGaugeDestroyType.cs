using UnityEngine;

public enum HPGaugeDestroyType
{
	/// <summary>
	/// Default zero is None, so an unset gauge is neither destroyed nor hidden.
	/// </summary>
	None,    // 何もしない
	Destroy, // ゲームオブジェクト削除
	Hide     // 非表示
}

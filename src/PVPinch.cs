/*
 * Tracks the first two touches and reports PinchRatio as their current distance minus their
 * distance when the second one began. The ratio is zero unless both touches are held.
 */
using UnityEngine;

[System.Serializable]
public class PVPinch {
	
	public float PinchRatio{ get{return _PinchRatio;} }
	private float _PinchRatio;

	//最初に2点がタッチされた時の距離
	private float DistanceBase;

	private bool[] isPress = new bool[2];				// プレス状態か
	private Vector2[] PressBeganPos= new Vector2[2];	// プレス開始位置
	private Vector2[] PressPos	= new Vector2[2];		// プレス位置

	public PVPinch()
	{
	}

	public void Update()
	{
		UpdateTouch (0);
		UpdateTouch (1);

		if (isPress [0] && 
		    isPress [1]) {
			var distance = Vector2.Distance (PressPos [0], PressPos [1]);
			_PinchRatio = distance - DistanceBase;
		} else {
			_PinchRatio = 0.0f;
		}
	}

	/// <summary>
	/// Touches are matched by their slot in Input.touches, and a slot with no touch counts as
	/// released.
	/// </summary>
	private bool UpdateTouch(int idx)
	{
		if (Input.touchCount <= idx) {
			isPress [idx] = false;
			return false;
		}

		var phase = Input.touches [idx].phase;
		var pos = Input.touches [idx].position;

		// タッチ開始
		if (phase == TouchPhase.Began) {
			isPress [idx] = true;
			PressBeganPos [idx] = PressPos [idx] = pos;

			//最初に2点がタッチされた時の距離を取得
			if (isPress [0] &&
				isPress [1]) {
				// The base distance is taken only when a finger lands while the other is already
				// down, so later moves are measured against it.
				DistanceBase = Vector2.Distance (PressBeganPos [0], PressBeganPos [1]);
			}
		}

		// 指を離した
		if (phase == TouchPhase.Ended) {
			isPress [idx] = false;
		}

		// 指が動いている
		if (phase == TouchPhase.Stationary ||
			phase == TouchPhase.Moved) {
			PressPos [idx] = pos;
		}

		return true;
	}
}

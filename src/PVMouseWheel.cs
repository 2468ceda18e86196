/*
 * Reads the scroll-wheel axis on each Update call and keeps it for WheelRatio between calls.
 */
using UnityEngine;

[System.Serializable]
public class PVMouseWheel{
	
	public float WheelRatio{ get{return _WheelRatio;} }
	private float _WheelRatio;

	public PVMouseWheel()
	{
	}

	public void Update()
	{
		_WheelRatio = Input.GetAxis ("Mouse ScrollWheel");
	}
}

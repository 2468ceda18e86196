/*
 * Exposes one Inspector-assigned Transform through a read-only property.
 */
using UnityEngine;

public class TransformSetting : MonoBehaviour {
	[SerializeField] private	Transform	m_SetTransform;

	//transformを取得
	public Transform SetTransform {
		get{ return m_SetTransform; }
	}

}

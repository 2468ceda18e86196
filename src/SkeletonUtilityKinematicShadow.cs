/*
 * Simulates a skeleton's physics on a clone and copies the motion back onto the original bones.
 * Start clones this object, strips joints, rigidbodies and colliders from the original, and pairs
 * clone bones that carry a Rigidbody with original bones of the same boneName. FixedUpdate moves
 * the clone's root to the original's pose and writes each clone bone's local position and rotation
 * onto its pair.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	public Transform parent;
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;

	void Start () {
		shadowRoot = Instantiate(gameObject) as GameObject;

		if (hideShadow) {
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		}

		if (parent == null) {
			shadowRoot.transform.parent = transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}

		shadowTable = new Dictionary<Transform, Transform>();

		// The clone also carries this component; removing it leaves this instance as the only
		// driver.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());
		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		// d is the world length of one local x unit, for example 2 at a uniform scale of 2, so
		// clone joint anchors scale up to match the clone, which is reset to scale one.
		Vector3 v = transform.TransformPoint(Vector3.right);
		float d = Vector3.Distance(transform.position, v);
		shadowRoot.transform.localScale = Vector3.one;

		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint j in joints) {
			j.connectedAnchor *= d;
		}

		Joint[] rootJoints = GetComponentsInChildren<Joint>();
		foreach (Joint j in rootJoints) {
			Destroy(j);
		}

		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody r in rigidbodies) {
			Destroy(r);
		}

		Collider[] colliders = GetComponentsInChildren<Collider>();
		foreach (Collider c in colliders) {
			Destroy(c);
		}

		SkeletonUtilityBone[] shadowBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] bones = GetComponentsInChildren<SkeletonUtilityBone>();
		foreach (SkeletonUtilityBone b in bones) {
			if (b.gameObject == gameObject) continue;
			foreach (SkeletonUtilityBone shadowBone in shadowBones) {
				if (shadowBone.GetComponent<Rigidbody>() == null) continue;
				if (shadowBone.boneName == b.boneName) {
					shadowTable.Add(shadowBone.transform, b.transform);
					break;
				}
			}
		}

		foreach (SkeletonUtilityBone shadowBone in shadowBones) {
			Destroy(shadowBone);
		}
	}



	void FixedUpdate () {
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);

		foreach (KeyValuePair<Transform, Transform> pair in shadowTable) {
			pair.Value.localPosition = pair.Key.localPosition;
			pair.Value.localRotation = pair.Key.localRotation;
		}
	}

}

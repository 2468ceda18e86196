/*
 * Property attribute holding a name prefix and data field, plus static helpers that find bones by
 * name.
 */
using UnityEngine;

public class SpineBone : PropertyAttribute {

	public string startsWith = string.Empty;
	public string dataField = string.Empty;

	public SpineBone (string startsWith = "", string dataField = "") {
		this.startsWith = startsWith;
		this.dataField = dataField;
	}

	public static Spine.Bone GetBone (string boneName, SkeletonRenderer renderer) {
		// Returns null until the renderer has a skeleton.
		if (renderer.skeleton == null) return null;
		return renderer.skeleton.FindBone(boneName);
	}

	public static Spine.BoneData GetBoneData (string boneName, SkeletonDataAsset skeletonDataAsset) {
		// Looks in shared skeleton data, not in a live skeleton.
		Spine.SkeletonData skeletonData = skeletonDataAsset.GetSkeletonData(true);
		return skeletonData.FindBone(boneName);
	}
}

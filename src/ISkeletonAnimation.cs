/*
 * Contract for skeleton animators: three bone-update events that receive the renderer, a
 * LateUpdate method, and the Skeleton.
 */
#pragma warning disable 0219

using UnityEngine;
using Spine;

public delegate void UpdateBonesDelegate (SkeletonRenderer skeletonRenderer);

public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate ();

	Skeleton Skeleton { get; }
}

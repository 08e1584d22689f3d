/*
 * Spine animator contract: skeleton, late update, three bone-update event stages.
 */
using Spine;

public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	void LateUpdate ();
	Skeleton Skeleton { get; }
}

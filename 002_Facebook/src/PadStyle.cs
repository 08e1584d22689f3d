/*
 * Bone-update callback type, plus three padding modes: transparent, clamp, repeat.
 */
using Spine;

public delegate void UpdateBonesDelegate (SkeletonRenderer skeletonRenderer);

public enum SpPadStyle {
	Transparent,
	Clamp,
	Repeat
}

using UnityEngine;

/// <summary>
/// Handlers receive the renderer that raised the event, so one handler can serve several skeletons.
/// </summary>
public delegate void UpdateBonesDelegate(SkeletonRenderer skeletonRenderer);

/// <summary>
/// Specify the interface of SkeletonAnimation for use with BoneFollowers.
/// </summary>
public interface ISkeletonAnimation {
	event UpdateBonesDelegate UpdateLocal;
	event UpdateBonesDelegate UpdateWorld;
	event UpdateBonesDelegate UpdateComplete;

	/// <summary>
	/// Manually calls an LateUpdate on the ISkeletonAnimation instance.
	/// </summary>
	void LateUpdate();

	/// <summary>
	/// Returns this animation's skeleton object.
	/// </summary>
	Spine.Skeleton Skeleton { get; }
}

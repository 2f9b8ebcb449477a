// Stand-in for spine-unity: SkeletonDataAsset (Spine.Unity) reads the layout file; SkeletonAnimation (global, as GamePlay, Pack and Settings use it without an import) plays each animation for 1 s of game time, then raises state.Complete.
using System;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
	// Serializable so an unset inspector reference is filled with a fresh one, which reads Resources/SpineLayout.
	[Serializable]
	public class SkeletonDataAsset
	{
		[NonSerialized] SkeletonData data;

		public SkeletonData GetSkeletonData(bool quiet) => data ?? (data = SkeletonData.FromLayout((Resources.Load("SpineLayout") as TextAsset)?.text));
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	[NonSerialized] Spine.AnimationState animationState;
	float played;
	int loops;

	public Spine.AnimationState state => animationState ?? (animationState = new Spine.AnimationState());

	public void setSortingOrder(int order) { }

	void Update()
	{
		if (loops > 0) return;
		played += Time.deltaTime;
		if (played < 1f) return;
		played -= 1f;
		state.OnComplete(++loops);
	}
}

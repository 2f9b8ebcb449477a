// Stand-in for LeanTween (global LeanTween, LTDescr, LeanTweenType): rotateZ turns the object linearly over game time and then runs its handler.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { easeOutExpo }

public class LTDescr
{
	internal GameObject target;
	internal float from, to, time, passed;
	internal bool started;
	internal Action onComplete;

	public LTDescr setEase(LeanTweenType easeType) => this;
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
}

// Also the hidden persistent runner that steps the tweens each frame.
public class LeanTween : MonoBehaviour
{
	static LeanTween runner;
	static readonly List<LTDescr> tweens = new List<LTDescr>();

	public static LTDescr rotateZ(GameObject gameObject, float to, float time)
	{
		if (runner == null)
		{
			tweens.Clear();
			var go = new GameObject("LeanTween") { hideFlags = HideFlags.HideInHierarchy };
			DontDestroyOnLoad(go);
			runner = go.AddComponent<LeanTween>();
		}
		var d = new LTDescr { target = gameObject, to = to, time = time };
		tweens.Add(d);
		return d;
	}

	public static void cancel(GameObject gameObject) => tweens.RemoveAll(d => d.target == gameObject);

	void Update()
	{
		foreach (var d in tweens.ToArray())
		{
			if (d.target == null) { tweens.Remove(d); continue; } // its object was destroyed: stop silently
			Transform tr = d.target.transform;
			if (!d.started) { d.started = true; d.from = tr.localEulerAngles.z; }
			d.passed += Time.deltaTime;
			float t = d.time <= 0 ? 1 : Mathf.Clamp01(d.passed / d.time);
			Vector3 e = tr.localEulerAngles;
			e.z = d.from + (d.to - d.from) * t;
			tr.localEulerAngles = e;
			if (t < 1) continue;
			tweens.Remove(d);
			d.onComplete?.Invoke();
		}
	}
}

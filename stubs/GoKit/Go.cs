// Stand-in for GoKit (global Go, GoTweenConfig, GoTween): position, localPosition and scale move linearly over game time; handlers run each step and at the end.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GoEaseType { Linear, QuartInOut }

public class GoTweenConfig
{
	internal readonly List<(int kind, Vector3 value)> props = new List<(int, Vector3)>(); // kind: 0 position, 1 localPosition, 2 scale
	internal float delay;

	GoTweenConfig Add(int kind, Vector3 value) { props.Add((kind, value)); return this; }

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) => Add(0, endValue);
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) => Add(1, endValue);
	public GoTweenConfig scale(float endValue, bool isRelative = false) => Add(2, new Vector3(endValue, endValue, endValue));
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) => Add(2, endValue);
	public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
	public GoTweenConfig setEaseType(GoEaseType type) => this;
}

public class AbstractGoTween
{
	internal Action<AbstractGoTween> onComplete, onUpdate;

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete) { this.onComplete = onComplete; return this; }
	public AbstractGoTween setOnUpdateHandler(Action<AbstractGoTween> onUpdate) { this.onUpdate = onUpdate; return this; }
}

public class GoTween : AbstractGoTween
{
	internal Transform target;
	internal float duration, elapsed;
	internal GoTweenConfig config;
	Vector3[] start;

	Vector3 Get(int kind) => kind == 0 ? target.position : kind == 1 ? target.localPosition : target.localScale;

	void Set(int kind, Vector3 v)
	{
		if (kind == 0) target.position = v;
		else if (kind == 1) target.localPosition = v;
		else target.localScale = v;
	}

	// Start values are taken when the delay is over; returns true at the end.
	internal bool Step(float dt)
	{
		elapsed += dt;
		if (elapsed < config.delay) return false;
		if (start == null) start = config.props.Select(p => Get(p.kind)).ToArray();
		float t = duration <= 0 ? 1 : Mathf.Clamp01((elapsed - config.delay) / duration);
		for (int i = 0; i < start.Length; i++)
		{
			var p = config.props[i];
			Set(p.kind, Vector3.Lerp(start[i], p.value, t));
		}
		onUpdate?.Invoke(this);
		return t >= 1;
	}
}

// Also the hidden persistent runner that steps the tweens each frame.
public class Go : MonoBehaviour
{
	static Go runner;
	static readonly List<GoTween> tweens = new List<GoTween>();

	public static GoTween to(Transform target, float duration, GoTweenConfig config)
	{
		if (runner == null)
		{
			tweens.Clear();
			var go = new GameObject("GoKit") { hideFlags = HideFlags.HideInHierarchy };
			DontDestroyOnLoad(go);
			runner = go.AddComponent<Go>();
		}
		var tween = new GoTween { target = target, duration = duration, config = config };
		tweens.Add(tween);
		return tween;
	}

	void Update()
	{
		foreach (var t in tweens.ToArray())
		{
			if (t.target == null) tweens.Remove(t); // its object was destroyed: stop silently
			else if (t.Step(Time.deltaTime))
			{
				tweens.Remove(t);
				t.onComplete?.Invoke(t);
			}
		}
	}
}

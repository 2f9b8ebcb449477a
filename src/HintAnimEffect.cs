using System;
using System.Collections;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// The "+1 hint" effect: it plays for duration seconds, runs onFinishedAnim, then removes itself.
	/// </summary>
	public class HintAnimEffect : MonoBehaviour {
		public float duration = 1f;
		public Action onFinishedAnim;

		void Start() {
			StartCoroutine(Play());
		}

		IEnumerator Play() {
			yield return new WaitForSeconds(duration);
			if (onFinishedAnim != null) {
				onFinishedAnim();
			}
			Destroy(gameObject);
		}
	}
}

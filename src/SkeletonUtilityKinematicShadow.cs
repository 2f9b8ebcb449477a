using UnityEngine;
using System.Collections.Generic;

public class SkeletonUtilityKinematicShadow : MonoBehaviour {

	public Transform parent;

	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;

	public bool hideShadow = true;

	void Start () {

		shadowRoot = Instantiate(gameObject);

		#if UNITY_3_5
		#else
		if (hideShadow)
			shadowRoot.hideFlags = HideFlags.HideInHierarchy;
		#endif

		if(parent == null)
			shadowRoot.transform.parent = transform.root;
		else
			shadowRoot.transform.parent = parent;

		shadowTable = new Dictionary<Transform, Transform>();

		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());

		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;

		Vector3 rhs = transform.TransformPoint(Vector3.right);
		float scale = Vector3.Distance(transform.position, rhs);
		shadowRoot.transform.localScale = Vector3.one;
		Joint[] joints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach(Joint j in joints)
			j.connectedAnchor *= scale;

		Joint[] originalJoints = GetComponentsInChildren<Joint>();
		foreach(Joint j in originalJoints)
			Destroy(j);
		Rigidbody[] originalBody = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody r in originalBody)
			Destroy(r);
		Collider[] originalColliders = GetComponentsInChildren<Collider>();
		foreach(Collider c in originalColliders)
			Destroy(c);

		SkeletonUtilityBone[] utilityBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] origBones = GetComponentsInChildren<SkeletonUtilityBone>();
		foreach (SkeletonUtilityBone b in origBones) {
			if (b.gameObject == gameObject)
				continue;

			foreach (SkeletonUtilityBone s in utilityBones) {
				if (s.GetComponent<Rigidbody>() == null)
					continue;
				if (s.boneName == b.boneName) {
					shadowTable.Add(s.transform, b.transform);
					break;
				}
			}
		}

		foreach (SkeletonUtilityBone s in utilityBones)
			Destroy(s); //remove World Space components.
	}
	void FixedUpdate () {
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		foreach (KeyValuePair<Transform, Transform> bonePair in shadowTable) {
			bonePair.Value.localPosition = bonePair.Key.localPosition;
			bonePair.Value.localRotation = bonePair.Key.localRotation;
		}
	}
}

/*
 * Builds a hidden physics copy of a Spine utility skeleton and makes the visible skeleton follow
 * it. In Start, the object is cloned. The clone keeps the joints, rigidbodies and colliders, while
 * the original loses them. Each original bone is then paired with a clone bone of the same name
 * that has a Rigidbody. In each FixedUpdate, the clone's root rigidbody is driven to the
 * original's pose, and each clone bone's local pose is copied back onto its paired original bone.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkeletonUtilityKinematicShadow : MonoBehaviour {
	public Transform parent;
	/// <summary>
	/// Maps each clone bone transform to its original bone transform; it is filled once in Start.
	/// </summary>
	Dictionary<Transform, Transform> shadowTable;
	GameObject shadowRoot;
	public bool hideShadow = true;
	
	void Start () {
		shadowRoot = (GameObject)GameObject.Instantiate(gameObject);
		if (hideShadow) shadowRoot.hideFlags = HideFlags.HideInHierarchy;

		if (parent == null) {
			shadowRoot.transform.parent = transform.root;
		} else {
			shadowRoot.transform.parent = parent;
		}
		shadowTable = new Dictionary<Transform, Transform>();
		
		// Removes the copied component from the clone so the clone does not build a shadow of its
		// own.
		Destroy(shadowRoot.GetComponent<SkeletonUtilityKinematicShadow>());

		shadowRoot.transform.position = transform.position;
		shadowRoot.transform.rotation = transform.rotation;
		
		// The world distance to the local point (1,0,0) is the world scale along X; for example, a
		// scale of 0.01 gives a multiplier of 0.01.
		var scaleLocalPosition = transform.TransformPoint(Vector3.right);
		float scaleMultiplier = Vector3.Distance(transform.position, scaleLocalPosition);
		
		// Because the clone is reset to unit scale, its joint anchors are rescaled by that
		// multiplier; for example, 100 with a multiplier of 0.01 becomes 1.
		shadowRoot.transform.localScale = Vector3.one;
		
		Joint[] shadowJoints = shadowRoot.GetComponentsInChildren<Joint>();
		foreach (Joint j in shadowJoints) {
			j.connectedAnchor *= scaleMultiplier;
		}
		
		// The original is stripped of its physics, so from now on it only follows values copied
		// from the clone.
		Joint[] realJoints = GetComponentsInChildren<Joint>();
		foreach (Joint j in realJoints)
			Destroy(j);
		
		Rigidbody[] realRigidbodies = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody b in realRigidbodies)
			Destroy(b);
		
		Collider[] realColliders = GetComponentsInChildren<Collider>();
		foreach (Collider c in realColliders)
			Destroy(c);
		
		SkeletonUtilityBone[] shadowSkeletonUtilityBones = shadowRoot.GetComponentsInChildren<SkeletonUtilityBone>();
		SkeletonUtilityBone[] realSkeletonUtilityBones = GetComponentsInChildren<SkeletonUtilityBone>();
		
		foreach (SkeletonUtilityBone b in realSkeletonUtilityBones) {
			// Skips the bone on this object itself; the root pose is handled through the clone
			// root's rigidbody instead.
			if (b.gameObject == gameObject)
				continue;
			
			foreach (SkeletonUtilityBone s in shadowSkeletonUtilityBones) {
				// Only clone bones that have a Rigidbody are paired.
				if (s.GetComponent<Rigidbody>() == null)
					continue;
				
				if (s.boneName == b.boneName) {
					shadowTable.Add(s.transform, b.transform);
					break;
				}
			}
		}
		
		// Removes the bone components from the clone, leaving its transforms to the physics.
		foreach (SkeletonUtilityBone s in shadowSkeletonUtilityBones) {
			Destroy(s);
		}
	}
	
	void FixedUpdate () {
		// Moves the clone root kinematically to the original's world pose at each physics step.
		shadowRoot.GetComponent<Rigidbody>().MovePosition(transform.position);
		shadowRoot.GetComponent<Rigidbody>().MoveRotation(transform.rotation);
		foreach (KeyValuePair<Transform, Transform> entry in shadowTable) {
			// Copies local values, so each pair must share the same parent layout.
			entry.Value.localPosition = entry.Key.localPosition;
			entry.Value.localRotation = entry.Key.localRotation;
		}
	}
}

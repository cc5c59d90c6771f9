/*
 * Copies this object's pose onto modelRoot every frame, hides the model by scaling it to zero
 * while disabled, and restores unit scale on enable.
 */
using UnityEngine;

public class HandModel : MonoBehaviour {

	public Transform modelRoot;

	void Update () {
		modelRoot.transform.position = transform.position;
		modelRoot.transform.rotation = transform.rotation;
	}

	private void OnDisable() {
		modelRoot.transform.localScale = Vector3.zero;
	}

	private void OnEnable() {
		modelRoot.transform.localScale = Vector3.one;
	}
}

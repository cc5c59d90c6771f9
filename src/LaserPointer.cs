/*
 * Each frame casts a ray forward from this object and puts the line's second point at the hit
 * distance, or at 100 units when nothing is hit.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LaserPointer : MonoBehaviour
{
	private LineRenderer line;
	private RaycastHit hit;

	void Start() {
		line = this.GetComponent<LineRenderer>();
	}

	void Update() {
		if (Physics.Raycast(this.transform.position, this.transform.forward, out hit)) {
			line.SetPosition(1, Vector3.forward * hit.distance);
		} else {
			line.SetPosition(1, Vector3.forward * 100);
		}
	}
}

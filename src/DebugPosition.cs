using UnityEngine;

public class DebugPosition : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Writes the height to the log on every frame.
		Debug.Log (transform.position.y);
	}
}

/*
 * Removes any object that enters this trigger through PhotonNetwork.Destroy, logging it first.
 */
using UnityEngine;

public class KillVolume : MonoBehaviour {

	void OnTriggerEnter( Collider other ) {
		Debug.Log("Killing: "+other.gameObject);
		PhotonNetwork.Destroy(other.gameObject);
	}
}

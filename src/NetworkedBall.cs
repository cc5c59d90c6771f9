/*
 * Syncs a pose over Photon. The owner parents this object to the rig's local space, hides its own
 * avatar and streams that space's pose. Remote copies ease their avatar toward the last pose
 * received.
 */
using UnityEngine;

public class NetworkedBall : Photon.MonoBehaviour {
	
	public GameObject avatar;
	VRCamera _cameraRig;
	Vector3 _targetPosition = Vector3.zero;
	Quaternion _targetRotation = Quaternion.identity;
	[SerializeField]
	private float _smoothing = 16f;	

	void Start () {
		Debug.Log ("i'm instantiated");
		if ( photonView.isMine ) {
			name = name + "_MINE";
			Debug.Log ("player is mine");
			// initialize player
			GameManager gameManager = GameObject.FindObjectOfType<GameManager>();
			_cameraRig = gameManager.CameraRig;
			transform.SetParent(_cameraRig.LocalSpace);
			transform.localPosition = Vector3.zero;
			avatar.SetActive(false);
		} else {
			name = name + "_THEIRS";
		}
	}

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if ( stream.isWriting ) {
			if ( _cameraRig == null ) {
				stream.SendNext( transform.position );
				stream.SendNext( transform.rotation );
			} else {
				stream.SendNext( _cameraRig.LocalSpace.position );
				stream.SendNext( _cameraRig.LocalSpace.rotation );
			}
		} else {
			// Reads must follow the write order: position, then rotation.
			_targetPosition = (Vector3)stream.ReceiveNext();
			_targetRotation = (Quaternion)stream.ReceiveNext();
		}
	}

	void Update () {
		// not for local player
		if ( photonView.isMine ) {
			return;
		}
		// Lerp by deltaTime times smoothing closes a fraction of the gap each frame. At 60 frames
		// per second t is about 0.27, and any frame longer than 1/16 s gives t of at least 1,
		// which snaps to the target.
		avatar.transform.position = Vector3.Lerp( avatar.transform.position, _targetPosition, Time.deltaTime * _smoothing );
		avatar.transform.rotation = Quaternion.Lerp( avatar.transform.rotation, _targetRotation, Time.deltaTime * _smoothing );
	}
}

/*
 * Represents a player's rig on the network. The owner attaches this object to the camera rig's
 * local space, hides its own avatar and streams that space's pose. Remote copies ease their avatar
 * toward that pose.
 */
using UnityEngine;

public class NetworkedPlayer : Photon.MonoBehaviour {
	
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
			if ( _cameraRig != null ) {
				stream.SendNext( _cameraRig.LocalSpace.position );
				stream.SendNext( _cameraRig.LocalSpace.rotation );
			} else {
				// Until the rig is found, the transform is sent instead, so readers still get a
				// position and rotation pair.
				Debug.LogWarning ("no data to stream");
				stream.SendNext( transform.position );
				stream.SendNext( transform.rotation );
			}
		} else {
			_targetPosition = (Vector3)stream.ReceiveNext();
			_targetRotation = (Quaternion)stream.ReceiveNext();
		}
	}

	void Update () {
		// not for local player
		if ( photonView.isMine ) {
			return;
		}
		// With smoothing 16 at 30 frames per second, t ≈ 0.53, so about half the remaining gap
		// closes each frame.
		avatar.transform.position = Vector3.Lerp( avatar.transform.position, _targetPosition, Time.deltaTime * _smoothing );
		avatar.transform.rotation = Quaternion.Lerp( avatar.transform.rotation, _targetRotation, Time.deltaTime * _smoothing );
	}
}

/*
 * Mirrors one tracked hand over Photon. The owner parents this object to the rig's left or right
 * hand, as leftHand picks, hides its avatar and streams that hand's world pose. Remote copies
 * smooth their avatar toward the received pose.
 */
using UnityEngine;

public class NetworkedController : Photon.MonoBehaviour {
	
	public GameObject avatar;
	VRCamera _cameraRig;
	public bool leftHand;
	Vector3 _targetPosition = Vector3.zero;
	Quaternion _targetRotation = Quaternion.identity;
	[SerializeField]
	private float _smoothing = 16f;	

	void Start () {
		Debug.Log ("i'm instantiated");
		if ( photonView.isMine ) {
			name = name + "_MINE";
			Debug.Log ("controller is mine");
			// initialize player
			GameManager gameManager = GameObject.FindObjectOfType<GameManager>();
			_cameraRig = gameManager.CameraRig;
			transform.SetParent(leftHand ? _cameraRig.LeftHand : _cameraRig.RightHand);
			transform.localPosition = Vector3.zero;
			avatar.SetActive(false);
		} else {
			name = name + "_THEIRS";
		}
	}

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if ( stream.isWriting ) {
			// Before Start has found the rig, the object's own transform is sent, so the stream
			// still carries a position and rotation pair.
			if ( _cameraRig == null ) {
				stream.SendNext( transform.position );
				stream.SendNext( transform.rotation );
			} else {
				stream.SendNext( leftHand ? _cameraRig.LeftHand.position : _cameraRig.RightHand.position );
				stream.SendNext( leftHand ? _cameraRig.LeftHand.rotation : _cameraRig.RightHand.rotation );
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
		// Each frame covers deltaTime times smoothing of the remaining distance; for example,
		// 0.0111 × 16 ≈ 0.18 at 90 frames per second.
		avatar.transform.position = Vector3.Lerp( avatar.transform.position, _targetPosition, Time.deltaTime * _smoothing );
		avatar.transform.rotation = Quaternion.Lerp( avatar.transform.rotation, _targetRotation, Time.deltaTime * _smoothing );
	}
}

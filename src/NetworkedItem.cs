/*
 * Networks a grabbable item. On the owning client, the hand's OnPickedUp and OnDropped messages
 * schedule a respawn three seconds after a drop, and a new pickup cancels it. Non-owners ignore
 * these messages. The owner streams its transform, and remote copies lerp toward it in
 * FixedUpdate.
 */
using UnityEngine;
using System.Collections;

public class NetworkedItem : Photon.MonoBehaviour {

	public bool leftHand;

	private bool _held;

	private Coroutine _resetCoroutine;
	public string itemName = "NetworkedItem";
	public bool respawn = true;
	public bool startKinematic = true;
	Vector3 _targetPosition = Vector3.zero;
	Quaternion _targetRotation = Quaternion.identity;

	[SerializeField]
	private float _returnRadius = 2.5f;
	[SerializeField]
	private float _smoothing = 16f;	

	void OnPickedUp() {
		if ( !photonView.isMine )
			return;
		Debug.Log ("PICKED UP ITEM");
		_held = true;
		if ( _resetCoroutine != null ) {
			GameManager.Instance.StopCoroutine(_resetCoroutine);
			_resetCoroutine = null;
		}
	}

	void OnDropped() {
		if ( !photonView.isMine )
			return;
		Debug.Log ("DROPPPEEDD ITEM");
		_held = false;
		// The coroutine runs on GameManager, so it must also be stopped there, as OnPickedUp does.
		_resetCoroutine = GameManager.Instance.StartCoroutine(ResetLocation());
	}

	IEnumerator ResetLocation() {
		Debug.Log ("RESETTING");
		yield return new WaitForSeconds( 3f );
		Debug.Log ("ACTUAL RESET!!!!");
		ResetPosition();
		_resetCoroutine = null;
	}

	void ResetPosition() {
		Debug.Log ("RESPAWNING raquet to : "+PhotonNetwork.player.ID);
		GameManager.Instance.RespawnItem(this);
	}

	void Start () {
		Debug.Log ("item i'm instantiated");
		if ( photonView.isMine ) {
			name = name + "_MINE";
			Debug.Log ("ITEM!   is mine");
		} else {
			name = name + "_THEIRS";
		}
	}

	/// <summary>
	/// Setting the targets along with the transform keeps remote lerping from pulling the item back
	/// to an old pose. The body also returns to its starting kinematic state.
	/// </summary>
	public void Reset( Vector3 pos, Quaternion rot ) {
		_targetPosition = pos;
		transform.position = pos;
		_targetRotation = rot;
		transform.rotation = rot;
		Rigidbody rb = GetComponent<Rigidbody>();
		if ( rb != null ) {
			rb.isKinematic = startKinematic;
		}
	}

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if ( stream.isWriting ) {
			stream.SendNext( transform.position );
			stream.SendNext( transform.rotation );
		} else {
			_targetPosition = (Vector3)stream.ReceiveNext();
			_targetRotation = (Quaternion)stream.ReceiveNext();
		}
	}

	void FixedUpdate () {
		// not for local player
		if ( photonView.isMine ) {
			return;
		}
		// Inside FixedUpdate, Time.deltaTime is the fixed step, so with a 0.02 s step the item
		// covers 0.32 of the gap each step.
		transform.position = Vector3.Lerp( transform.position, _targetPosition, Time.deltaTime * _smoothing );
		transform.rotation = Quaternion.Lerp( transform.rotation, _targetRotation, Time.deltaTime * _smoothing );
	}
}

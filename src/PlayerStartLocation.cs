/*
 * Records which Photon player ID holds this start location, with 0 meaning free. SetPlayer sends
 * the claim to all clients by RPC, and the value is also streamed when this view is observed. When
 * the occupant disconnects, the slot is freed.
 */
using UnityEngine;

public class PlayerStartLocation : Photon.MonoBehaviour {

	public int PlayerConnected {get;set;}

	public Transform weaponStart;

	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		if ( PlayerConnected == player.ID ) {
			PlayerConnected = 0;
		}
	}

	[PunRPC]
	public void ChangePlayer( int player ) {
		PlayerConnected = player;
	}

	void OnPhotonSerializeView( PhotonStream stream, PhotonMessageInfo info ) {
		if ( stream.isWriting ) {
			stream.SendNext( PlayerConnected );
		} else {
			PlayerConnected = (int)stream.ReceiveNext();
		}
	}

	internal void SetPlayer(int p)
	{
		photonView.RPC("ChangePlayer", PhotonTargets.All, p);
	}
}

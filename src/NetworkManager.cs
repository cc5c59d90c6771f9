/*
 * Connects to Photon with game version "0.1". Once the lobby is reached it joins or creates one
 * fixed room, and after joining it asks GameManager to spawn the starting items. Its helpers
 * network-instantiate prefabs by resource name at the world origin.
 */
using UnityEngine;

public class NetworkManager : MonoBehaviour {
	void Start () {
		PhotonNetwork.ConnectUsingSettings("0.1");

		// The default of -1 keeps Photon's own rates; any positive value sets both the send and
		// the serialize rate.
		if ( _networkSendRate > 0 ) {
			Debug.Log ("Overriding network send rate");
			PhotonNetwork.sendRate = _networkSendRate;
			PhotonNetwork.sendRateOnSerialize = _networkSendRate;
		}
		Debug.Log ("current send rate = "+PhotonNetwork.sendRate+", "+PhotonNetwork.sendRateOnSerialize);
	}

	string _room = "Tutorial_Obdefen";

	[SerializeField]
	private int _networkSendRate = -1;

	void OnJoinedLobby() {
		Debug.Log ("joined lobby");
		RoomOptions roomOptions = new RoomOptions();
		PhotonNetwork.JoinOrCreateRoom(_room, roomOptions, TypedLobby.Default);
	}

	void OnPhotonPlayerConnected(PhotonPlayer player) {
		Debug.Log("PLAYer :" + player + " connected..");
	}

	void OnPhotonPlayerDisconnected(PhotonPlayer player) {
		Debug.Log("PLAYer :" + player + " disconnected..");
	}

	void OnJoinedRoom() {
		GameManager.Instance.SpawnStartingItems();
		Debug.Log ("PLAYER : "+PhotonNetwork.player.ID+" joined the room");
	}

	public GameObject CreateNetworkBall() {
		return PhotonNetwork.Instantiate("NetworkedBall", Vector3.zero, Quaternion.identity, 0);
	}

	public GameObject CreateNetworkItem( string name) {
		return PhotonNetwork.Instantiate(name, Vector3.zero, Quaternion.identity, 0);
	}
}

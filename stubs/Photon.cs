// Stand-in for the Photon client library and its server: one local client and an in-process room.
// What the server would send from another client comes through PlayerJoins, PlayerLeaves and
// PhotonView.Receive; another client's object is one whose view's ownerId is that player's ID.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon {
	public class MonoBehaviour : UnityEngine.MonoBehaviour {
		public PhotonView photonView => GetComponent<PhotonView>();
	}
}

public class PunRPC : System.Attribute {
}

public enum PhotonTargets { All }

public class RoomOptions {
}

public class TypedLobby {
	public static readonly TypedLobby Default = new TypedLobby();
}

public class PhotonMessageInfo {
}

public class PhotonPlayer {
	public PhotonPlayer( int id ) {
		ID = id;
	}

	public int ID { get; }

	public override string ToString() {
		return "#" + ID;
	}
}

public class PhotonStream {
	readonly Queue<object> _data;

	public PhotonStream( bool writing, params object[] data ) {
		isWriting = writing;
		_data = new Queue<object>(data);
	}

	public bool isWriting { get; }

	public void SendNext( object value ) {
		_data.Enqueue(value);
	}

	public object ReceiveNext() {
		return _data.Dequeue();
	}
}

public class PhotonView : UnityEngine.MonoBehaviour {
	// 0 for a scene object, which the master client owns.
	public int ownerId;
	// What this client streamed last.
	public PhotonStream sent;
	float _nextSend;

	public bool isMine => ownerId == 0 ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID;
	public PhotonPlayer owner => PhotonNetwork.Find(ownerId);

	public void TransferOwnership( int player ) {
		ownerId = player;
	}

	public void RPC( string method, PhotonTargets target, params object[] args ) {
		Debug.Log("RPC " + method + "(" + string.Join(", ", args) + ") to " + target + " on " + name);
		foreach ( var script in gameObject.components.ToArray() ) {
			var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if ( m != null && m.IsDefined(typeof(PunRPC)) )
				m.Invoke(script, args);
		}
	}

	/// <summary>
	/// Another client's stream of this view arriving.
	/// </summary>
	public void Receive( params object[] values ) {
		Serialize(new PhotonStream(false, values));
	}

	void Serialize( PhotonStream stream ) {
		foreach ( var script in gameObject.components.ToArray() )
			Engine.Call(script, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
	}

	// This client's own views are streamed on the send rate.
	void Update() {
		if ( !isMine || Time.time < _nextSend )
			return;
		_nextSend = Time.time + 1f / PhotonNetwork.sendRateOnSerialize;
		Serialize(sent = new PhotonStream(true));
	}
}

public static class PhotonNetwork {
	public static string gameVersion, roomName;
	public static int sendRate = 20, sendRateOnSerialize = 10;
	public static PhotonPlayer player = new PhotonPlayer(-1);
	static readonly List<PhotonPlayer> _others = new List<PhotonPlayer>();

	public static PhotonPlayer[] otherPlayers => _others.ToArray();
	// The player in the room with the lowest ID is the master client.
	public static bool isMasterClient => roomName != null && _others.All(p => p.ID > player.ID);

	public static void ConnectUsingSettings( string version ) {
		gameVersion = version;
		Debug.Log("Connected with version " + version);
		Engine.Broadcast("OnJoinedLobby");
	}

	public static void JoinOrCreateRoom( string name, RoomOptions options, TypedLobby lobby ) {
		roomName = name;
		// A joining player takes the ID after the highest in the room.
		player = new PhotonPlayer(_others.Select(p => p.ID).DefaultIfEmpty(0).Max() + 1);
		Debug.Log("Joined room " + name + " as player " + player.ID);
		Engine.Broadcast("OnJoinedRoom");
	}

	public static GameObject Instantiate( string prefab, Vector3 position, Quaternion rotation, int group ) {
		return Engine.Build(() => {
			var go = Engine.prefabs[prefab]();
			go.GetComponent<PhotonView>().ownerId = player.ID;
			go.transform.position = position;
			go.transform.rotation = rotation;
			return go;
		});
	}

	public static void Destroy( GameObject go ) {
		Object.Destroy(go);
	}

	/// <summary>
	/// Another client entering the room, as the server tells it.
	/// </summary>
	public static void PlayerJoins( int id ) {
		var p = new PhotonPlayer(id);
		_others.Add(p);
		if ( roomName != null )
			Engine.Broadcast("OnPhotonPlayerConnected", p);
	}

	public static void PlayerLeaves( int id ) {
		var p = Find(id);
		_others.Remove(p);
		Engine.Broadcast("OnPhotonPlayerDisconnected", p);
	}

	internal static PhotonPlayer Find( int id ) {
		return id == player.ID ? player : _others.FirstOrDefault(p => p.ID == id);
	}

	internal static void Reset() {
		gameVersion = roomName = null;
		sendRate = 20;
		sendRateOnSerialize = 10;
		player = new PhotonPlayer(-1);
		_others.Clear();
	}
}

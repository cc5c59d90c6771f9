// The start: does the engine's part and no more. It registers the two scenes and the prefabs that
// src/ instantiates by name, sets serialized fields as the editor would, loads the first scene,
// runs the frames (the first argument, 100 by default) and prints the log.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program {

	public static void Main( string[] args ) {
		Start();
		// int.Parse throws on an argument that is not a number, and a count of zero or less runs
		// no frames.
		int frames = args.Length > 0 ? int.Parse(args[0]) : 100;
		for ( int i = 0; i < frames; i++ )
			Engine.Frame();
		// Engine.Reset sets the fixed step to 0.02 s, and PhotonNetwork.Reset sets the send rates
		// to 20 and 10, so any other value printed here was changed by the scripts.
		Debug.Log("After " + frames + " frames: fixed step " + Time.fixedDeltaTime + " s, " + Application.targetFrameRate
			+ " fps, send rates " + PhotonNetwork.sendRate + ", " + PhotonNetwork.sendRateOnSerialize);
		// Engine.objects holds every live object, children included, in the order they were made.
		foreach ( var go in Engine.objects )
			Debug.Log(go + " at " + go.transform.position + (go.transform.parent ? " under " + go.transform.parent : ""));
	}

	/// <summary>
	/// Registers the scenes and prefabs on a new engine and loads the first scene.
	/// </summary>
	public static void Start() {
		Engine.Reset();
		// The Start scene is one object with a LoadLevel script whose private _levelName is set to
		// Game, the name of the second scene.
		Engine.scenes["Start"] = () => Set(Make("Loader").AddComponent<LoadLevel>(), "_levelName", "Game");
		Engine.scenes["Game"] = GameScene;
		Engine.prefabs["NetworkedPlayer"] = () => Avatar<NetworkedPlayer>("NetworkedPlayer");
		Engine.prefabs["NetworkedController"] = () => Avatar<NetworkedController>("NetworkedController");
		// Each factory gets its own item name, because a foreach variable is fresh on every pass.
		// The prefab name also becomes NetworkedItem.itemName.
		foreach ( var item in new[] { "NetworkedItem", "NetworkedNade", "NetworkedSword", "NetworkedUzi" } )
			Engine.prefabs[item] = () => Item(item);
		Engine.prefabs["NetworkedBall"] = Ball;
		SceneManager.LoadSceneAsync("Start");
	}

	/// <summary>
	/// Sets a field as the editor's inspector does, whatever its access.
	/// </summary>
	public static T Set<T>( T target, string field, object value ) {
		// GetField gives null for an unknown name, which makes a misspelt field throw here. It
		// does not find private fields that a base class declares.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
		return target;
	}

	static GameObject Make( string name, Transform parent = null, float x = 0, float y = 0, float z = 0 ) {
		var go = new GameObject(name);
		// SetParent keeps the world pose of the new object at the origin, so the x, y and z set
		// next are relative to the parent.
		go.transform.SetParent(parent);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	static void GameScene() {
		var rig = Make("CameraRig").AddComponent<VRCamera>();
		// The root is the rig itself, so turning GlobalSpace turns the head and hands with it.
		rig.GlobalSpace = rig.transform;
		rig.LocalSpace = Make("Head", rig.transform, 0, 1.7f, 0).transform;
		rig.LeftHand = Hand(rig.transform, true);
		rig.RightHand = Hand(rig.transform, false);

		var manager = Make("GameManager");
		var game = manager.AddComponent<GameManager>();
		Set(game, "_networkManager", manager.AddComponent<NetworkManager>());
		game.location1 = Location("Location1", -5, Quaternion.identity);
		// The locations face each other, at z -5 and at z 5 turned 180 degrees.
		game.location2 = Location("Location2", 5, Quaternion.AngleAxis(180, Vector3.up));

		var kill = Make("KillVolume", null, 0, -10, 0);
		var volume = kill.AddComponent<Collider>();
		volume.isTrigger = true;
		// A box's half size is what counts for overlap, so this trigger spans x and z from -50 to
		// 50 and y from -10.5 to -9.5.
		volume.size = new Vector3(100, 1, 100);
		kill.AddComponent<KillVolume>();
	}

	static Transform Hand( Transform rig, bool left ) {
		var hand = Make(left ? "LeftHand" : "RightHand", rig, left ? -0.3f : 0.3f, 1.2f, 0.3f);
		var tracked = hand.AddComponent<SteamVR_TrackedObject>();
		tracked.index = left ? 1 : 2;
		tracked.origin = rig;
		var box = hand.AddComponent<Collider>();
		box.isTrigger = true;
		box.size = Vector3.one * 0.1f;

		var model = Make("HandModel", hand.transform);
		// The mesh object is made at the root, not under the hand.
		model.AddComponent<HandModel>().modelRoot = Make(hand.name + "Mesh").transform;
		var laser = Make("LaserPointer", hand.transform);
		laser.AddComponent<LineRenderer>();
		var attach = Make("AttachPoint", hand.transform).AddComponent<Rigidbody>();
		// Physics.Step never moves a kinematic body by its velocity.
		attach.isKinematic = true;

		var controller = hand.AddComponent<HandController>();
		Set(controller, "_handModel", model);
		Set(controller, "_laserPointer", laser.AddComponent<LaserPointer>());
		Set(controller, "_leftHand", left);
		Set(controller, "_attachPoint", attach);
		return hand.transform;
	}

	static PlayerStartLocation Location( string name, float z, Quaternion rotation ) {
		var go = Make(name, null, 0, 0, z);
		go.transform.rotation = rotation;
		go.AddComponent<PhotonView>();
		var location = go.AddComponent<PlayerStartLocation>();
		// For Location2, the local offset (0, 1, 1) becomes world (0, 1, -1), which places it at
		// (0, 1, 4); for Location1 it is at (0, 1, -4).
		location.weaponStart = Make("WeaponStart", go.transform, 0, 1, 1).transform;
		return location;
	}

	static GameObject Avatar<T>( string name ) where T : Component, new() {
		var go = Make(name);
		go.AddComponent<PhotonView>();
		Set(go.AddComponent<T>(), "avatar", Make("Avatar", go.transform));
		return go;
	}

	static GameObject Item( string name ) {
		var go = Make(name);
		go.AddComponent<PhotonView>();
		// Items start kinematic, so physics leaves them in place until a script clears the flag.
		go.AddComponent<Rigidbody>().isKinematic = true;
		var box = go.AddComponent<Collider>();
		box.isTrigger = true;
		box.size = Vector3.one * 0.2f;
		go.AddComponent<NetworkedItem>().itemName = name;
		return go;
	}

	static GameObject Ball() {
		var go = Make("NetworkedBall");
		go.tag = "ball";
		Set(go.AddComponent<Ball>(), "_myView", go.AddComponent<PhotonView>());
		go.AddComponent<Rigidbody>();
		// This collider is solid, not a trigger, and the ball's body is not kinematic.
		go.AddComponent<Collider>().size = Vector3.one * 0.3f;
		go.AddComponent<AudioSource>();
		go.AddComponent<SoundOnHit>();
		return go;
	}
}

using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game {
	public static void Run( int frames ) {
		for ( int i = 0; i < frames; i++ )
			Engine.Frame();
	}

	/// <summary>
	/// The example's start, run until this client has joined the room and spawned.
	/// </summary>
	public static VRCamera Spawned() {
		Program.Start();
		Run(3);
		return Object.FindObjectOfType<VRCamera>();
	}

	public static StringWriter CaptureLog() {
		var log = new StringWriter();
		System.Console.SetOut(log);
		return log;
	}

	public static NetworkedItem Item( string itemName ) {
		return Object.FindObjectsOfType<NetworkedItem>().First(i => i.itemName == itemName);
	}

	public static GameObject Child( Transform parent, string name ) {
		return Engine.objects.First(go => go.transform.parent == parent && go.name == name);
	}

	public static void Near( Vector3 expected, Vector3 actual ) {
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
	}
}

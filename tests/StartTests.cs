/*
 * Drives the game from start-up through frames with Program.Start and Engine.Frame and checks the
 * results: the loader gives way to a GameManager that survives scene loads, network settings are
 * applied, each joining player takes a start location and spawns there, and a player who leaves
 * frees their location. Run, Near, Item, Spawned and CaptureLog come from the static Game import.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game;

public class StartTests {
	[Fact]
	public void LoadLevelLoadsTheGameSceneAfterTheFirstFrameAndGameManagerSurvivesLoads() {
		Program.Start();
		Assert.NotNull(Object.FindObjectOfType<LoadLevel>());
		// Before the first frame only the loader exists; the manager appears once that frame has
		// run.
		Assert.Null(Object.FindObjectOfType<GameManager>());

		Engine.Frame();
		Assert.Null(Object.FindObjectOfType<LoadLevel>());
		var manager = GameManager.Instance;
		Assert.Same(Object.FindObjectOfType<GameManager>(), manager);
		// The fixed physics step of 1/90 second matches the 90 frames per second target.
		Assert.Equal(1f / 90f, Time.fixedDeltaTime);
		Assert.Equal(90, Application.targetFrameRate);

		// Loading the start scene again must leave the manager alive, since Unity's bool
		// conversion is false for a destroyed object, and must not bring back a rig.
		SceneManager.LoadSceneAsync("Start");
		Assert.True(manager);
		Assert.Null(Object.FindObjectOfType<VRCamera>());
	}

	/// <summary>
	/// A rate of -1 leaves the defaults of 20 and 10, while 30 sets both send rates to 30.
	/// </summary>
	[Theory]
	[InlineData(-1, 20, 10)]
	[InlineData(30, 30, 30)]
	public void NetworkManagerConnectsJoinsTheFixedRoomAndOverridesPositiveSendRates( int rate, int sendRate, int onSerialize ) {
		Program.Start();
		Engine.Frame();
		// The private field is set between the first and second frames, so the assertions only
		// pass if the value is read after this point.
		Program.Set(Object.FindObjectOfType<NetworkManager>(), "_networkSendRate", rate);
		Engine.Frame();
		Assert.Equal("0.1", PhotonNetwork.gameVersion);
		Assert.Equal("Tutorial_Obdefen", PhotonNetwork.roomName);
		Assert.Equal(sendRate, PhotonNetwork.sendRate);
		Assert.Equal(onSerialize, PhotonNetwork.sendRateOnSerialize);
	}

	/// <summary>
	/// With 0 others this player gets ID 1 and location1; with 1 other it gets ID 2 and location2.
	/// </summary>
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void JoiningTakesAStartLocationByParityAndSpawnsThePlayerHandsAndItemsThere( int others ) {
		Program.Start();
		for ( int id = 1; id <= others; id++ )
			PhotonNetwork.PlayerJoins(id);
		Engine.Frame();
		var rig = Object.FindObjectOfType<VRCamera>();
		// After Run(2) the rig sits at (0, 0.5, z of the start location): x is reset, height is
		// kept and z is taken from the location.
		rig.GlobalSpace.position = new Vector3(3, 0.5f, 7);
		Run(2);

		var game = GameManager.Instance;
		var mine = others == 0 ? game.location1 : game.location2;
		Assert.Same(mine, game.MyStartLocation);
		Assert.Equal(others + 1, PhotonNetwork.player.ID);
		Assert.Equal(PhotonNetwork.player.ID, mine.PlayerConnected);
		Near(new Vector3(0, 0.5f, mine.transform.position.z), rig.GlobalSpace.position);

		Assert.Same(rig.LocalSpace, game.MyNetworkedPlayer.transform.parent);
		var hands = Object.FindObjectsOfType<NetworkedController>();
		// Exactly two controllers exist, the first for the left hand and the second for the right.
		Assert.Equal(new[] { true, false }, hands.Select(h => h.leftHand));
		Assert.All(hands, h => Assert.Same(h.leftHand ? rig.LeftHand : rig.RightHand, h.transform.parent));

		var weapon = mine.weaponStart.position;
		// The base item sits above the weapon start at height 2, and the other three are half a
		// unit from it.
		Near(new Vector3(weapon.x, 2, weapon.z), Item("NetworkedItem").transform.position);
		Near(weapon + new Vector3(.5f, .5f, 0), Item("NetworkedNade").transform.position);
		Near(weapon + new Vector3(-.5f, .5f, 0), Item("NetworkedSword").transform.position);
		Near(weapon + new Vector3(0, .5f, 0), Item("NetworkedUzi").transform.position);
	}

	[Fact]
	public void OtherPlayersAreLoggedAndTheStartLocationOfOneWhoLeavesIsFreed() {
		var log = CaptureLog();
		Spawned();
		var game = GameManager.Instance;
		PhotonNetwork.PlayerJoins(2);
		// Receiving ID 2 on location2's view marks it as taken by player 2.
		game.location2.photonView.Receive(2);
		Assert.Equal(2, game.location2.PlayerConnected);

		Run(10);
		// After ten frames location1 streams its occupant, player 1.
		Assert.Equal(1, game.location1.photonView.sent.ReceiveNext());

		// The departure clears only location2 and leaves location1 taken.
		PhotonNetwork.PlayerLeaves(2);
		Assert.Equal(0, game.location2.PlayerConnected);
		Assert.Equal(1, game.location1.PlayerConnected);
		Assert.Contains("PLAYer :#2 connected..", log.ToString());
		Assert.Contains("PLAYer :#2 disconnected..", log.ToString());
	}
}

/*
 * Spawns networked objects into a started game and checks how they behave each frame: a copy this
 * client owns follows the rig and streams its pose, while another player's copy shows its avatar
 * and eases toward received poses. It also checks that only the newest ball remains, that its
 * speed is capped and that ownership passes between halves, that the kill volume destroys items,
 * that the ball's sound restarts on a collision and that DebugPosition logs each frame.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class WorldTests {
	[Theory]
	[InlineData("NetworkedPlayer")]
	[InlineData("NetworkedController")]
	[InlineData("NetworkedBall")]
	public void OwnAvatarsFollowTheRigAndStreamItWhileOthersSmoothTowardWhatTheyReceive( string prefab ) {
		var rig = Spawned();
		// The ball prefab is replaced by a factory that builds a PhotonView, a NetworkedBall and a
		// child named Avatar.
		if ( prefab == "NetworkedBall" )
			Engine.prefabs[prefab] = () => {
				var go = new GameObject(prefab);
				go.AddComponent<PhotonView>();
				var avatar = new GameObject("Avatar");
				avatar.transform.SetParent(go.transform);
				go.AddComponent<NetworkedBall>().avatar = avatar;
				return go;
			};
		var own = PhotonNetwork.Instantiate(prefab, Vector3.zero, Quaternion.identity, 0);
		var theirs = PhotonNetwork.Instantiate(prefab, Vector3.zero, Quaternion.identity, 0);
		// Giving the second copy owner 2 makes it another player's copy.
		theirs.GetComponent<PhotonView>().ownerId = 2;
		Engine.Frame();
		// A controller follows the right hand, and the other prefabs follow LocalSpace.
		var followed = prefab == "NetworkedController" ? rig.RightHand : rig.LocalSpace;
		Assert.Same(followed, own.transform.parent);
		// The avatar of this client's own copy is hidden.
		Assert.False(Child(own.transform, "Avatar").activeSelf);
		followed.position = new Vector3(1, 2, 3);
		Run(10);
		Near(followed.position, (Vector3)own.GetComponent<PhotonView>().sent.ReceiveNext());

		var avatar = Child(theirs.transform, "Avatar");
		Assert.True(avatar.activeSelf);
		theirs.GetComponent<PhotonView>().Receive(new Vector3(0, 0, 9), Quaternion.identity);
		Engine.Frame();
		// One frame covers 16/90 of the distance to the received pose, so z goes from 0 to 9 * 16
		// / 90 = 1.6.
		Near(new Vector3(0, 0, 9 * 16f / 90), avatar.transform.position);

		// A copy handed to this client streams before any Start of its own has found the rig.
		theirs.GetComponent<PhotonView>().TransferOwnership(PhotonNetwork.player.ID);
		Run(10);
		Near(theirs.transform.position, (Vector3)theirs.GetComponent<PhotonView>().sent.ReceiveNext());
	}

	[Fact]
	public void TheBallIsCappedByItsOwnerAndHandedToThePlayerOfTheHalfItEnters() {
		Spawned();
		var game = GameManager.Instance;
		var first = game.SpawnBall();
		Engine.Frame();
		var ball = game.SpawnBall();
		Engine.Frame();
		// Spawning a second ball destroys the first by the next frame.
		Assert.False(first);

		var body = ball.GetComponent<Rigidbody>();
		var view = ball.GetComponent<PhotonView>();
		body.velocity = new Vector3(0, 0, 100);
		Engine.Frame();
		// While player 1 owns the ball, a speed of 100 is cut to 50.
		Assert.Equal(50, body.velocity.magnitude, 3);

		body.velocity = Vector3.zero;
		// Player 2 has joined but holds no location yet, so crossing from z -1 to z 1 keeps owner
		// 1.
		PhotonNetwork.PlayerJoins(2);
		ball.transform.position = new Vector3(0, 0, -1);
		Engine.Frame();
		ball.transform.position = new Vector3(0, 0, 1);
		Engine.Frame();
		Assert.Equal(1, view.ownerId);

		// Once player 2 holds location2, the ball is handed to player 2 on entering positive z.
		game.location2.photonView.Receive(2);
		foreach ( var z in new[] { -1, 1 } ) {
			ball.transform.position = new Vector3(0, 0, z);
			Engine.Frame();
		}
		Assert.Equal(2, view.ownerId);
		body.velocity = new Vector3(0, 0, 100);
		Engine.Frame();
		// This client no longer owns the ball, so its speed of 100 is left uncapped.
		Assert.Equal(100, body.velocity.magnitude, 3);
	}

	[Fact]
	public void WhatEntersTheKillVolumeIsDestroyed() {
		Spawned();
		var sword = Item("NetworkedSword");
		sword.transform.position = Object.FindObjectOfType<KillVolume>().transform.position;
		// A single frame inside the kill volume destroys the sword.
		Engine.Frame();
		Assert.False(sword);
	}

	[Fact]
	public void ACollisionRestartsTheBallsSound() {
		Spawned();
		var ball = GameManager.Instance.SpawnBall();
		var audio = ball.GetComponent<AudioSource>();
		var wall = new GameObject("Wall");
		wall.AddComponent<Collider>();
		wall.transform.position = new Vector3(0, 0, 3);
		// The ball is moved onto the wall at z 3, away to z 0, and back to z 3, with ten frames
		// before each move, so the last contact falls on the final frame.
		foreach ( var z in new[] { 3, 0, 3 } ) {
			Run(10);
			ball.transform.position = new Vector3(0, 0, z);
		}
		Engine.Frame();
		Assert.True(audio.isPlaying);
		// An audio time of one frame's delta shows the sound restarted on that last contact.
		Assert.Equal(Time.deltaTime, audio.time, 4);
	}

	[Fact]
	public void DebugPositionLogsTheHeightEveryFrame() {
		var log = CaptureLog();
		Program.Start();
		Engine.Frame();
		var marker = new GameObject("Marker");
		marker.transform.position = new Vector3(0, 2.25f, 0);
		marker.AddComponent<DebugPosition>();
		Run(3);
		// Three frames give three lines reading 2.25, one for each frame.
		Assert.Equal(3, log.ToString().Split('\n').Count(line => line.Trim() == "2.25"));
	}
}

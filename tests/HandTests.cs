/*
 * Tests the spawned example by setting controller state on SteamVR_Controller devices and checking
 * what the scripts do over the following frames. The tests cover input edges and rumble, grabbing,
 * carrying and throwing, leaving items that cannot be taken, the return of a dropped item, and the
 * laser. Each test calls Spawned, which resets the engine, so no test depends on another. Device 2
 * is the right hand because Program.Hand gives it tracked index 2. Device 1, the left hand, should
 * stay untouched.
 */
using UnityEngine;
using Xunit;
using static Game;

public class HandTests {
	/// <summary>
	/// The tests hold the trigger through a device's touched mask and the touchpad through its
	/// pressed mask.
	/// </summary>
	const ulong Trigger = SteamVR_Controller.ButtonMask.Axis1, Touchpad = SteamVR_Controller.ButtonMask.Touchpad;

	[Fact]
	public void TheMappedControllerGivesPressAndReleaseEdgesAndRumblesForTheDuration() {
		Spawned();
		var right = SteamVR_Controller.Input(2);
		right.touched = Trigger;
		right.pressed = Touchpad;
		Engine.Frame();
		Assert.True(InputManager.TriggerState.WasPressed(false) && InputManager.ActionButton.WasPressed(false));
		// Only device 2 changed, so the left hand, queried with true, sees neither button.
		Assert.False(InputManager.TriggerState.IsPressed(true) || InputManager.ActionButton.IsPressed(true));
		Engine.Frame();
		Assert.True(InputManager.TriggerState.IsPressed(false) && InputManager.ActionButton.IsPressed(false));
		Assert.False(InputManager.TriggerState.WasPressed(false) || InputManager.ActionButton.WasPressed(false));
		right.touched = right.pressed = 0;
		Engine.Frame();
		Assert.True(InputManager.TriggerState.WasReleased(false) && InputManager.ActionButton.WasReleased(false));

		InputManager.StartLightRumble(0, 0.1f);
		Run(5);
		// At the 0.02 s step, a 0.1 s rumble lasts five frames and gives one pulse per frame, so
		// there are five pulses; after that the count stops growing.
		Assert.Equal(5, right.pulses.Count);
		Run(5);
		int pulses = right.pulses.Count;
		Run(5);
		Assert.Equal(pulses, right.pulses.Count);
		Assert.Empty(SteamVR_Controller.Input(1).pulses);
	}

	[Fact]
	public void AHandGrabsAnItemCarriesItAndThrowsItWithTheControllerVelocityTurnedByTheRig() {
		var rig = Spawned();
		var item = Item("NetworkedSword");
		var hand = rig.RightHand;
		var mesh = Child(hand, "HandModel").GetComponent<HandModel>().modelRoot;
		var right = SteamVR_Controller.Input(2);
		hand.position = item.transform.position;
		right.touched = Trigger;
		Run(2);
		var body = item.GetComponent<Rigidbody>();
		Assert.NotNull(item.GetComponent<FixedJoint>());
		Assert.False(body.isKinematic);
		// While an item is held, the hand mesh is hidden by scaling it to zero.
		Near(Vector3.zero, mesh.localScale);

		hand.position += Vector3.up;
		Engine.Frame();
		// Physics.Step snaps a body with a FixedJoint to its connected body, so the held item
		// follows the hand.
		Near(hand.position, item.transform.position);

		rig.GlobalSpace.rotation = Quaternion.AngleAxis(90, Vector3.up);
		right.velocity = new Vector3(0, 0, 1);
		right.angularVelocity = new Vector3(0, 10, 0);
		right.touched = 0;
		Run(2);
		Assert.Null(item.GetComponent<FixedJoint>());
		// AngleAxis(90, up) turns the controller's (0, 0, 1) into (1, 0, 0), which shows the throw
		// velocity is taken into the rig's space.
		Near(new Vector3(1, 0, 0), body.velocity);
		// The spin cap is raised to the controller's angular speed, which is 10.
		Assert.Equal(10, body.maxAngularVelocity, 3);
		Near(Vector3.one, mesh.localScale);
	}

	[Fact]
	public void HandsLeaveOthersItemsAndSolidCollidersAndRumbleOnATriggerEnteredWhileHolding() {
		var rig = Spawned();
		var right = SteamVR_Controller.Input(2);
		var theirs = Item("NetworkedNade");
		// Owner 2 makes the item another player's, and Receive gives it that player's pose.
		theirs.photonView.ownerId = 2;
		theirs.photonView.Receive(theirs.transform.position, Quaternion.identity);
		var solid = Item("NetworkedUzi");
		solid.GetComponent<Collider>().isTrigger = false;
		solid.transform.position = new Vector3(2, 1.5f, -4);
		foreach ( var item in new[] { theirs, solid } ) {
			rig.RightHand.position = item.transform.position;
			right.touched = Trigger;
			Run(2);
			Assert.Null(item.GetComponent<FixedJoint>());
			right.touched = 0;
			Run(2);
		}

		var sword = Item("NetworkedSword");
		rig.RightHand.position = sword.transform.position;
		right.touched = Trigger;
		Run(2);
		Assert.Empty(right.pulses);
		rig.RightHand.position = theirs.transform.position;
		Run(2);
		Assert.NotEmpty(right.pulses);
	}

	[Fact]
	public void ADroppedItemReturnsToTheWeaponStartAfterThreeSecondsUnlessPickedUpAgain() {
		var rig = Spawned();
		var right = SteamVR_Controller.Input(2);
		var sword = Item("NetworkedSword");
		rig.RightHand.position = sword.transform.position;
		right.touched = Trigger;
		Run(2);
		right.touched = 0;
		// 180 frames at 0.02 s is 3.6 s.
		Run(180);
		// Dropped without spin, it keeps the spin cap it had.
		Assert.Equal(7, sword.GetComponent<Rigidbody>().maxAngularVelocity);
		right.touched = Trigger;
		Run(180);
		Assert.True(sword);

		right.touched = 0;
		// After 275 more frames, or 5.5 s, the dropped sword has been destroyed and a new one
		// stands at this player's weapon start; Item finds that new one.
		Run(275);
		Assert.False(sword);
		Near(GameManager.Instance.MyStartLocation.weaponStart.position, Item("NetworkedSword").transform.position);

		var theirs = PhotonNetwork.Instantiate("NetworkedItem", Vector3.zero, Quaternion.identity, 0);
		theirs.GetComponent<PhotonView>().ownerId = 2;
		theirs.GetComponent<PhotonView>().Receive(new Vector3(0, 0, 9), Quaternion.identity);
		Engine.Frame();
		// In one frame the remote item covers 16/90 of the way to the received z of 9, which is
		// 1.6, rather than jumping there.
		Near(new Vector3(0, 0, 9 * 16f / 90), theirs.transform.position);
	}

	[Fact]
	public void TheLaserShowsWhileTheTouchpadIsHeldAndEndsAtTheNearestColliderAhead() {
		var rig = Spawned();
		var right = SteamVR_Controller.Input(2);
		var laser = Child(rig.RightHand, "LaserPointer");
		var line = laser.GetComponent<LineRenderer>();
		right.pressed = Touchpad;
		Run(2);
		Assert.True(laser.activeSelf);
		// With no collider ahead, the line's far end lies 100 along z.
		Near(new Vector3(0, 0, 100), line.GetPosition(1));

		var wall = new GameObject("Wall");
		wall.AddComponent<Collider>().size = new Vector3(4, 4, 1);
		wall.transform.position = laser.transform.position + new Vector3(0, 0, 3);
		Engine.Frame();
		// The wall's centre is 3 ahead and it is 1 deep, so its near face is at 2.5.
		Near(new Vector3(0, 0, 2.5f), line.GetPosition(1));

		right.pressed = 0;
		Run(2);
		Assert.False(laser.activeSelf);
	}
}

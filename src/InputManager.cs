/*
 * Polls the SteamVR trigger and touchpad for both hands, keeping per-hand edge flags and timed
 * haptic rumble. InputManager.Update refreshes both button states and then each hand's rumble, so
 * it must run once per frame. Slot 0 is the right controller and slot 1 the left, so a 'secondary'
 * argument of true reads the left hand. Hands register through MapController, and a slot with no
 * tracker reads as unpressed.
 */
using UnityEngine;

public abstract class HandButtonState {
	protected bool[] _isPressed = new bool[2];
	protected bool[] _wasPressed = new bool[2];
	protected bool[] _wasReleased = new bool[2];

	public abstract void Update();

	public bool IsPressed( bool secondary ) {
		return _isPressed[secondary ? 1 : 0];
	}

	public bool WasPressed( bool secondary ) {
		return _wasPressed[secondary ? 1 : 0];
	}

	public bool WasReleased( bool secondary ) {
		return _wasReleased[secondary ? 1 : 0];
	}

	/// <summary>
	/// Edges come from comparing with the previous poll: false then true sets wasPressed for this
	/// poll only, true then true clears it, and true then false sets wasReleased.
	/// </summary>
	protected void UpdateState( int p, bool pressed ) {
		bool lastPress = _isPressed[p];
		_isPressed[p] = pressed;
		_wasPressed[p] = false;
		_wasReleased[p] = false;
		if ( _isPressed[p] && !lastPress ) {
			_wasPressed[p] = true;
		}
		else if ( !_isPressed[p] && lastPress ) {
			_wasReleased[p] = true;
		}
	}
}

public class FaceButtonState : HandButtonState {

	private int _buttonIndex;

	public FaceButtonState(int index) {
		_buttonIndex = index;
	}

	public override void Update() {
		UpdateButton(0);
		UpdateButton(1);
	}

	void UpdateButton( int p ) {
		bool press = false;
		SteamVR_TrackedObject tracked = (p == 1 ? InputManager._leftTracker : InputManager._rightTracker);
		if ( tracked != null ) {
			SteamVR_Controller.Device device = SteamVR_Controller.Input((int)tracked.index);
			press = device.GetPress( SteamVR_Controller.ButtonMask.Touchpad );
		}
		UpdateState(p, press);
	}
}

public class TriggerButtonState : HandButtonState{
	// Update the state of the button polling.
	public override void Update () {
		UpdateTrigger(0);
		UpdateTrigger(1);
	}

	void UpdateTrigger( int p ) {
		bool press = false;
		SteamVR_TrackedObject tracked = (p == 1 ? InputManager._leftTracker : InputManager._rightTracker);
		if ( tracked != null ) {
			SteamVR_Controller.Device device = SteamVR_Controller.Input((int)tracked.index);
			// Touching the trigger, not fully pulling it, counts as a press.
			press = device.GetTouch( SteamVR_Controller.ButtonMask.Axis1 );
		}
		UpdateState(p, press);
	}
}

public static class InputManager {

	public static SteamVR_TrackedObject _rightTracker;
	public static SteamVR_TrackedObject _leftTracker;
	private static HandButtonState _triggerState = new TriggerButtonState();
	public static HandButtonState TriggerState{get{return _triggerState;}}

	private static HandButtonState _actionButtonState = new FaceButtonState(0);
	public static HandButtonState ActionButton { get{return _actionButtonState;} }

	private static float[] _rumbleStop = new float[2];

	private static bool[] _rumbling = new bool[2];

	public static void Update() {
		_triggerState.Update();
		_actionButtonState.Update();
		CheckRumble(0);
		CheckRumble(1);
	}

	static void CheckRumble( int p ) {
		// Example: StartLightRumble(1, 0.1f) at time 10 keeps pulsing the left controller until
		// the first update after time 10.1.
		if ( _rumbling[p] && Time.time > _rumbleStop[p] ) {
			_rumbling[p] = false;
		}
		// While rumbling, the hand's mapped controller gets a light pulse on every update.
		SteamVR_TrackedObject tracked = (p == 1 ? _leftTracker : _rightTracker);
		if ( _rumbling[p] && tracked != null ) {
			SteamVR_Controller.Input((int)tracked.index).TriggerHapticPulse(500);
		}
	}

	/// <summary>
	/// Calling again while rumbling replaces the stop time, so the rumble ends duration seconds
	/// after the latest call.
	/// </summary>
	public static void StartLightRumble( int index, float duration = 5f) {
		_rumbling[index] = true;
		_rumbleStop[index] = Time.time + duration;
	}

	public static void MapController( bool leftHand, SteamVR_TrackedObject tracked ) {
		if ( leftHand ) {
			_leftTracker = tracked;
		} else {
			_rightTracker = tracked;
		}
	}
}

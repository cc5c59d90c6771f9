// Stand-in for the VR runtime's plugin and its tracked controllers: each device's buttons,
// velocities and received haptic pulses are plain state that a test sets or reads.
using System.Collections.Generic;
using UnityEngine;

public class SteamVR_TrackedObject : MonoBehaviour {
	public int index;
	public Transform origin;
}

public class SteamVR_RenderModel : MonoBehaviour {
}

public static class SteamVR_Controller {
	internal static readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();

	public static class ButtonMask {
		public const ulong Touchpad = 1, Axis1 = 2;
	}

	public static Device Input( int index ) {
		if ( !devices.TryGetValue(index, out var device) )
			devices[index] = device = new Device();
		return device;
	}

	public class Device {
		// The buttons held down and those touched, as masks.
		public ulong pressed, touched;
		public Vector3 velocity, angularVelocity;
		// Each pulse received, in microseconds.
		public readonly List<ushort> pulses = new List<ushort>();

		public bool GetPress( ulong mask ) {
			return (pressed & mask) != 0;
		}

		public bool GetTouch( ulong mask ) {
			return (touched & mask) != 0;
		}

		public void TriggerHapticPulse( ushort durationMicroSec ) {
			pulses.Add(durationMicroSec);
		}
	}
}

using UnityEngine;

/// <summary>
/// The player's rig: GlobalSpace is the play-area root that moves to a start location, LocalSpace
/// the tracked head, and the hands the tracked controllers.
/// </summary>
public class VRCamera : MonoBehaviour {
	public Transform GlobalSpace;
	public Transform LocalSpace;
	public Transform LeftHand;
	public Transform RightHand;
}

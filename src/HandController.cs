/*
 * Turns one SteamVR controller into a grabbing hand. Start registers the controller with
 * InputManager, and later reads of the trigger and touchpad come from there. While this hand's
 * trigger volume overlaps a trigger collider, a new trigger press snaps that object to the attach
 * point and joins it with a FixedJoint. Releasing the trigger in FixedUpdate removes the joint and
 * throws the object with the controller's velocity. The hand mesh is hidden while something is
 * held.
 */
using UnityEngine;

public class HandController : MonoBehaviour {

	[SerializeField]
	private GameObject _handModel;
	[SerializeField]
	private LaserPointer _laserPointer;

	[SerializeField]
	private bool _leftHand;
	private SteamVR_TrackedObject _trackedObj;
	private SteamVR_RenderModel _renderModel;
	private MeshRenderer _renderer;
	private Rigidbody _ball;
	private FixedJoint _joint;
	[SerializeField]
	private Rigidbody _attachPoint;
	private Vector3 _lastBallPos = Vector3.zero;
	private Quaternion _lastBallRotation = Quaternion.identity;
	private Vector3 _lastHandPos = Vector3.zero;
	private Quaternion _lastHandRotation = Quaternion.identity;

	private GameObject _item;

	// The pickup that is currently being held;
	private GameObject _activePickup;
	// The number of triggers the hand controller is currently inside.
	private int _triggerCount;
	private Collider[] _testResult;

	void Start () {
		_trackedObj = GetComponent<SteamVR_TrackedObject>();
		// InputManager treats slot 1 as the left hand, so _leftHand decides which slot this
		// tracker fills and which button state this hand reads.
		InputManager.MapController(_leftHand, _trackedObj);
		_renderModel = GetComponent<SteamVR_RenderModel>();
		ShowMesh(true);
	}

	private void ShowMesh( bool val ) {
		_handModel.gameObject.SetActive(val);
	}

	Vector3 AngularDisplacement( Quaternion rot ) {
		float angle;
		Vector3 axis;
		rot.ToAngleAxis(out angle, out axis);
		return axis*(angle * Mathf.Deg2Rad);
	}

	void OnTriggerEnter( Collider other ) {
		_triggerCount++;
		if ( other.gameObject.CompareTag( "ball" ) || _ball != null )
			return;
		if ( _activePickup != null ) {
			// Rumbles this hand's controller for 0.1 s when it enters another trigger while
			// already holding a pickup.
			InputManager.StartLightRumble(_leftHand ? 1 : 0, 0.1f);
		}
	}

	void PickupItem( GameObject obj ) {
		Debug.Log("PICKUP : " + obj.gameObject);
		_activePickup = obj;
		_attachPoint.gameObject.SetActive(true);
		_activePickup.SendMessage("OnPickedUp");
		// Snapping before the joint is added makes the joint hold the item at exactly the attach
		// point's pose.
		_activePickup.transform.position = _attachPoint.transform.position;
		_activePickup.transform.rotation = _attachPoint.transform.rotation;
		_joint = _activePickup.gameObject.AddComponent<FixedJoint>();
		_joint.connectedBody = _attachPoint;
		Rigidbody body = _activePickup.GetComponent<Rigidbody>();
		if ( body != null ) {
			// A kinematic body would not be moved by the joint, so it is made dynamic to follow
			// the attach point through physics.
			body.isKinematic = false;
		}
		ShowMesh(false);
	}

	private void DropItem() {
		_activePickup.SendMessage("OnDropped");
		Debug.Log("DROP : " + _activePickup);
		// Drop it
		if ( _joint != null ) {
			// The joint is destroyed at once rather than at frame end, so the velocities set below
			// act on a free body.
			DestroyImmediate(_joint);
			_joint = null;
		}
		Rigidbody body = _activePickup.GetComponent<Rigidbody>();
		SteamVR_Controller.Device controller = SteamVR_Controller.Input((int)_trackedObj.index);
		// Controller velocities are in tracking space; TransformVector maps them to world space
		// through the rig origin, or through the parent when no origin is set.
		Transform origin = _trackedObj.origin ? _trackedObj.origin : _trackedObj.transform.parent;
		if ( origin != null ) {
			body.velocity = origin.TransformVector(controller.velocity);
			body.angularVelocity = origin.TransformVector(controller.angularVelocity);
		} else {
			body.velocity = controller.velocity;
			body.angularVelocity = controller.angularVelocity;
		}
		
		// Raises the spin cap to the thrown spin so the physics engine does not clamp it; a throw
		// never lowers it.
		body.maxAngularVelocity = Mathf.Max(body.maxAngularVelocity, body.angularVelocity.magnitude);
		_activePickup = null;
		ShowMesh(true);
	}

	void OnTriggerStay( Collider other ) {
		// skip the ball for now..
		if ( other.gameObject.CompareTag( "ball" ) || _ball != null )
			return;
		// if we're not holding something
		if ( _activePickup == null 
		    && InputManager.TriggerState.WasPressed(_leftHand)) {
			// Objects owned by another client are skipped, so only their owner moves them.
			PhotonView view = other.gameObject.GetComponent<PhotonView>();
			if ( view != null && !view.isMine )
				return;
			// Only trigger colliders count as pickups; solid colliders are logged and ignored.
			if ( other.isTrigger ) {
					PickupItem(other.gameObject);
			} else {
				Debug.Log ("REJECTED NON-TRIGGER: "+other.gameObject);
			}
		}
	}

	void OnTriggerExit( Collider other ) {
		_triggerCount--;
	}

	void FixedUpdate() {

		// The laser shows only while this hand's touchpad is held down.
		if ( _leftHand ) {
			_laserPointer.gameObject.SetActive( InputManager.ActionButton.IsPressed(true) );
		} else {
			_laserPointer.gameObject.SetActive( InputManager.ActionButton.IsPressed(false) );
		}

		// WasPressed and WasReleased are single-poll edges, so each trigger release is handled
		// once.
		if ( InputManager.TriggerState.WasPressed(_leftHand) ) {
		} else if ( InputManager.TriggerState.WasReleased(_leftHand) ) {
			if ( _activePickup != null ) {
				DropItem();
			} else {
				if ( _ball != null ) {
					if ( _joint != null ) {
						DestroyImmediate(_joint);
						_joint = null;
					}
					SteamVR_Controller.Device controller = SteamVR_Controller.Input((int)_trackedObj.index);
					Transform origin = _trackedObj.origin ? _trackedObj.origin : _trackedObj.transform.parent;
					if ( origin != null ) {
						_ball.velocity = origin.TransformVector(controller.velocity);
						_ball.angularVelocity = origin.TransformVector(controller.angularVelocity);
					} else {
						_ball.velocity = controller.velocity;
						_ball.angularVelocity = controller.angularVelocity;
					}
					
					_ball.maxAngularVelocity = Mathf.Max(_ball.maxAngularVelocity, _ball.angularVelocity.magnitude);
					_ball = null;
				}
				ShowMesh(true);
			}
		}

		if ( _ball != null ) {
			_lastBallPos = _ball.transform.position;
			_lastBallRotation = _ball.transform.rotation;
		}
		_lastHandPos = transform.position;
		_lastHandRotation = transform.rotation;
	}
}

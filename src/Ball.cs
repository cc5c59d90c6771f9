/*
 * Limits a networked ball's speed on the client that owns it. On the master client it also hands
 * ownership to the player at the start location on the ball's side of z = 0. A static list tracks
 * live balls, and each new ball, on Start, destroys every listed ball this client owns before
 * adding itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ball : MonoBehaviour
{
    private static int _maxBallCount = 1;

    [SerializeField]
    private PhotonView _myView;

    [SerializeField]
    private float _maxSpeed = 50.0f;
    /// <summary>
    /// Filled in Awake so FixedUpdate can compare against sqrMagnitude without a square root.
    /// </summary>
    private float _maxSpeedSquared;

    static List<Ball> _activeBalls = new List<Ball>();
    private Rigidbody _rigidBody;
    
    // Use this for initialization
    void Awake () 
    {
        _maxSpeedSquared = _maxSpeed * _maxSpeed;

        _rigidBody = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        // Only the owning client clamps the velocity, since its physics is the one being sent to
        // others.
        if (!_myView.isMine) 
        {
            return;
        }

        if (_rigidBody.velocity.sqrMagnitude > _maxSpeedSquared)
        {
            var vel = _rigidBody.velocity;
            // Keeps the direction and rescales to the cap: velocity (60, 0, 80) has magnitude 100
            // and becomes (30, 0, 40), magnitude 50.
            vel.Normalize ();
            _rigidBody.velocity = vel * _maxSpeed;
        }
    }

    PlayerStartLocation _loc;
    // Update is called once per frame
    void Update () 
    {
        if (_myView == null || _myView.owner == null) 
        {
            return;
        }

        if (!PhotonNetwork.isMasterClient) 
        {
            return;
        }

        // Negative z picks location1, so z of exactly 0 counts as location2's side.
        var loc = transform.position.z < 0 ? GameManager.Instance.location1 : GameManager.Instance.location2;

        // Caching the side means a transfer is tried only when the ball crosses z = 0, not every
        // frame.
        if (_loc != loc) 
        {
            _loc = loc;

            Debug.Log ("CHANGED LOCATION TO :" + _loc + " player = " + _loc.PlayerConnected);

            // Skips a side with PlayerConnected of 0 and skips when that player already owns the
            // ball.
            if (_loc.PlayerConnected != 0 && _myView.ownerId != _loc.PlayerConnected) 
            {
                Debug.Log ("TRANSFER BALL TO " + _loc.PlayerConnected);
                _myView.TransferOwnership (_loc.PlayerConnected);
            }
        }
    }

    // Use this for initialization
    void Start () 
    {
        // destroy the balls this client owns

        var destroyThem = new List<Ball>();

        foreach (var ball in _activeBalls) 
        {
            if (ball == null) 
            {
                continue;
            }

            if (ball._myView.isMine)
            {
                destroyThem.Add (ball);
                PhotonNetwork.Destroy (ball.gameObject);
            }
        }

        // Removal waits for a second loop because changing _activeBalls inside the first foreach
        // would throw.
        foreach (var ball in destroyThem) 
        {
            _activeBalls.Remove (ball);
        }

        _activeBalls.Add (this);
    }
}

/*
 * Scene-persistent manager reached through the static Instance. It drives InputManager each frame
 * and sets physics and rendering to 90 Hz. SpawnStartingItems creates the local networked player
 * and both hand controllers and picks a start location from how many other players are present. It
 * then moves the camera rig there and spawns the starting items. The grenade, sword and uzi
 * spawners and RespawnItem place items at _myStartLocation.weaponStart, so they need
 * SpawnStartingItems to have set that location first.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    NetworkManager _networkManager;

    PlayerStartLocation[] _locations;
    GameObject _item;
    PlayerStartLocation _myStartLocation;

    public VRCamera CameraRig { get; private set; }

    List<GameObject> _items = new List<GameObject>();

    /// <summary>
    /// Set in Awake, so it stays null until then and the last instance to wake replaces any earlier
    /// one.
    /// </summary>
    public static GameManager Instance = null;

    public PlayerStartLocation location1;
    public PlayerStartLocation location2;

    // Use this for initialization
    void Awake()
    {
        CameraRig = FindObjectOfType<VRCamera>();
        DontDestroyOnLoad(gameObject);

        Instance = this;
        
        // A fixed step of 1/90 s (about 0.0111 s) matches the 90 fps target, giving roughly one
        // physics step per rendered frame.
        Time.fixedDeltaTime = 1.0f / 90.0f;
        Application.targetFrameRate = 90;
    }
    
    // Update is called once per frame
    void Update() 
    {
        // InputManager is updated from here once per frame rather than by its own Update.
        InputManager.Update();
    }

    public GameObject SpawnBall()
    {
        return _networkManager.CreateNetworkBall();
    }

    public GameObject SpawnItem()
    {
        Debug.Log("Spawn ITEM!!!!!!!!!!!");
        return _networkManager.CreateNetworkItem("NetworkedItem");
    }

    public GameObject SpawnGrenade()
    {
        Debug.Log("Spawn ITEM!!!!!!!!!!!");
        var item = _networkManager.CreateNetworkItem("NetworkedNade");
        // Weapons are offset around weaponStart: grenade 0.5 to +x, sword 0.5 to -x, uzi centered,
        // all 0.5 up.
        item.transform.position = _myStartLocation.weaponStart.transform.position + new Vector3(.5f, .5f, 0);
        item.transform.rotation = _myStartLocation.weaponStart.transform.rotation;
        return item;
    }

    public GameObject SpawnSword()
    {
        Debug.Log("Spawn ITEM!!!!!!!!!!!");
        var item = _networkManager.CreateNetworkItem("NetworkedSword");
        item.transform.position = _myStartLocation.weaponStart.transform.position + new Vector3(-.5f, .5f, 0);
        item.transform.rotation = _myStartLocation.weaponStart.transform.rotation;
        return item;
    }

    public GameObject SpawnUzi()
    {
        Debug.Log("Spawn ITEM!!!!!!!!!!!");
        var item = _networkManager.CreateNetworkItem("NetworkedUzi");
        item.transform.position = _myStartLocation.weaponStart.transform.position + new Vector3(0, .5f, 0);
        item.transform.rotation = _myStartLocation.weaponStart.transform.rotation;
        return item;
    }

    public GameObject MyNetworkedPlayer { get; private set; }

    public PlayerStartLocation MyStartLocation
    {
        get
        {
            return _myStartLocation;
        }
    }

    public void RespawnItem(NetworkedItem orig)
    {
        // The original is destroyed before a replacement is made from the same itemName and reset
        // to the weaponStart pose.
        PhotonNetwork.Destroy(orig.gameObject);

        var go = _networkManager.CreateNetworkItem(orig.itemName);
        var item = go.GetComponent<NetworkedItem>();
        item.Reset(_myStartLocation.weaponStart.transform.position, _myStartLocation.weaponStart.transform.rotation);
    }

    private void SpawnItems()
    {
        SpawnGrenade();
        SpawnSword();
        SpawnUzi();
    }

    public void SpawnStartingItems()
    {
        _locations = FindObjectsOfType<PlayerStartLocation>();

        MyNetworkedPlayer = PhotonNetwork.Instantiate("NetworkedPlayer", Vector3.zero, Quaternion.identity, 0);

        var leftController = PhotonNetwork.Instantiate("NetworkedController", Vector3.zero, Quaternion.identity, 0);
        var leftHand = leftController.GetComponent<NetworkedController>();
        leftHand.leftHand = true;

        var rightController = PhotonNetwork.Instantiate("NetworkedController", Vector3.zero, Quaternion.identity, 0);
        var rightHand = rightController.GetComponent<NetworkedController>();
        rightHand.leftHand = false;

        PlayerStartLocation loc = null;

        Debug.Log("FOUND " + _locations.Length + "     LOCATSION!!!!");

        Debug.Log("THERE ARE CURRENTLY: " + PhotonNetwork.otherPlayers.Length + " connected");

        // Parity of the other-player count picks the slot: 0 others gives index 0, 1 gives index
        // 1, 2 gives index 0 again. An odd count needs at least two locations in the array.
        int index = PhotonNetwork.otherPlayers.Length % 2;
        loc = _locations[index];

        Debug.Log("SPAWNING PLAYER AT" + loc.transform.position);
        _item = Instance.SpawnItem();

        if (loc != null)
        {
            _myStartLocation = loc;
            _myStartLocation.SetPlayer(PhotonNetwork.player.ID);
            // Ball.Update reads PlayerConnected to decide which player gets ownership of a ball on
            // this side.
            _myStartLocation.PlayerConnected = PhotonNetwork.player.ID;

            var y = CameraRig.GlobalSpace.transform.position.y;
            var pos = loc.transform.position;
            // The rig keeps its current height and takes only the location's x and z, plus its
            // rotation.
            pos.y = y;

            CameraRig.GlobalSpace.transform.position = pos;
            CameraRig.GlobalSpace.transform.rotation = loc.transform.rotation;

            var itemPos = loc.weaponStart.transform.position;
            // The first item goes to weaponStart's x and z, 1.5 above the rig's height.
            itemPos.y = y + 1.5f;

            Debug.Log("SPAWNING ITEM AT" + itemPos);
            var item = _item.GetComponent<NetworkedItem>();
            item.Reset(itemPos, Quaternion.identity);
        }
        else
        {
            _myStartLocation = _locations[0];
            Debug.Log("UNKNOWN PLAYER!!!");
            _item.transform.position = new Vector3(0, 1.5f, 0f);
        }

        // Runs last because the grenade, sword and uzi spawners read _myStartLocation.weaponStart,
        // set just above.
        SpawnItems();
    }
}

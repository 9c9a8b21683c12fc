using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PhotonLobbyManager : MonoBehaviourPunCallbacks
{
    public static PhotonLobbyManager instance; //create an instance so it can be called in other scripts

    PhotonView pv;  //get photonview

    [Header("Scene Indexes")]
    public int menuSceneIndex;
    public int playSceneIndex = 1;  //set to 1 b/c game scene is 1 

    [Header("UI")]
    public TMP_InputField inputField;
    public Button createButton;
    public Button joinButton;

    int currentSceneIndex;
    bool connectedToMaster = false;

    private void Awake()
    {
        // Keeps one lobby manager; a duplicate from reloading the menu destroys itself.
        if (instance != null && instance != this)  //check to see if you already have instance
        {
            Destroy(this.gameObject);  //if you do, destroy this gameobject
            return;
        }
        instance = this;     //if not, set yourself equal to the instance
    }

    // Start is called before the first frame update
    void Start()
    {
        // Creating or joining before the master connection would fail, so both buttons wait for
        // OnConnectedToMaster.
        createButton.interactable = false;  //these buttons will not work until we are connected to master
        joinButton.interactable = false;

        // Returning from a game leaves the connection open, so the buttons are not re-enabled
        // here; OnConnectedToMaster fires again once leaving the room brings us back to the master.
        if (!PhotonNetwork.IsConnected)            //if were not connected to a netwrok already:
        {
            PhotonNetwork.ConnectUsingSettings();  //telling photon to "connect using settings" that we assigned in the settings tab
            connectedToMaster = false;
        }
        else
        {
            connectedToMaster = true;
        }
    }

    public override void OnConnectedToMaster()  //triggers when we are connected to the master server
    {
        // Lets the master's LoadLevel carry every client in the room to the same scene.
        PhotonNetwork.AutomaticallySyncScene = true;  // can be able to change scenes after joining the room
        connectedToMaster = true;
        createButton.interactable = true;  //asigns as true when we are able to create/join a game
        joinButton.interactable = true;    //asigns as true when we are able to create/join a game
        Debug.Log("Connected to master!");
    }

    public void Connect()
    {
        // The room name is whatever was typed; an empty field is passed as it is.
        PhotonNetwork.JoinRoom(inputField.text); //allowing us to connect to a room after room is created
    }

    public void CreateRoom()
    {
        PhotonNetwork.CreateRoom(inputField.text);
    }

}

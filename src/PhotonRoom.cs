using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;

public class PhotonRoom : MonoBehaviourPunCallbacks, IInRoomCallbacks
{
    public static PhotonRoom room;  //global instance of room
    PhotonView pv;  //get photon view

    public int menuSceneIndex;
    public int playSceneIndex = 1;  //set to 1 b/c game scene is 1 

    int currentSceneIndex;

    private void Awake()
    {
        //set global room instance
        if(PhotonRoom.room == null)  //if thers has not been a room instantiated T (TRUE)
        {
            PhotonRoom.room = this;   //assign this as the instance of the photon room
        }
        else                                   // if not T:
        {
            if(PhotonRoom.room != this)        //if its not this instance:
            {
                Destroy(PhotonRoom.room.gameObject);   //destroy the instance
                PhotonRoom.room = this;              //and replace it with this
            }
        }

        pv = GetComponent<PhotonView>();  //get photon view

        // Survives scene loads so its sceneLoaded hook can create the controller in the game
        // scene.
        DontDestroyOnLoad(this.gameObject); //This gameobject remains active in between scenes
    }

    #region MonoBehaviourPunCallbacks Callbacks
    public override void OnEnable()
    {
        //called when script is enabled
        base.OnEnable();
        // Registered in OnEnable and removed in OnDisable so the scene callback is never left
        // attached to a destroyed object.
        PhotonNetwork.AddCallbackTarget(this);
        SceneManager.sceneLoaded += OnSceneFinishedLoading;
    }

    public override void OnDisable()
    {
        //called when the script gets disabled
        base.OnDisable();
        PhotonNetwork.RemoveCallbackTarget(this);
        SceneManager.sceneLoaded -= OnSceneFinishedLoading;
    }

    public override void OnJoinedRoom()
    {
        TryToStartGame();
    }

    private void TryToStartGame()  //Loads the next scene when the room is joined
    {
        // Only the master loads; with AutomaticallySyncScene the other clients follow.
        if(PhotonNetwork.IsMasterClient)  //if the client is the one who created the room
        PhotonNetwork.LoadLevel(playSceneIndex);
    }

    private void OnSceneFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        currentSceneIndex = scene.buildIndex;
        // Every non-menu scene gets one networked InGameController per client, owned by that
        // client.
        if (currentSceneIndex != menuSceneIndex)
            CreateInGameController();
        
    }

    void CreateInGameController()
    {
        PhotonNetwork.Instantiate("InGameController", Vector3.zero, Quaternion.identity);
    }
    #endregion

    #region Room Callbacks
    public override void OnLeftRoom()
    {
        // Returns to scene 0 after leaving the room.
        SceneManager.LoadScene(0);
    }
    #endregion
}

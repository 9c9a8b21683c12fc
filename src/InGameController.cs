/*
 * One networked instance exists per client. The owner spawns its farmer at the origin, and other
 * clients hide their copy's UI. SpawnPlayer delays the spawn so a knocked-out farmer can respawn
 * after a pause.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InGameController : MonoBehaviour
{
    PhotonView pv;
    public GameObject UI;
    public bool isMine;

    // Start is called before the first frame update
    void Start()
    {
        pv = GetComponent<PhotonView>();
        isMine = pv.IsMine;
        if (isMine)
        {
            SpawnPlayer(0);
        }
        else
        {
            UI.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SpawnPlayer(float delay)
    {
        StartCoroutine(InstantiatePlayer(delay));
    }

    /// <summary>
    /// The coroutine runs on this controller rather than the farmer, so it keeps going after the
    /// farmer is destroyed.
    /// </summary>
    IEnumerator InstantiatePlayer(float delay)
    {
        yield return new WaitForSeconds(delay);
        PhotonNetwork.Instantiate("Farmer", Vector3.zero, Quaternion.identity);
    }
}

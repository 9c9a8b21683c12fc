/*
 * Networks the plots and the shared wheelbarrow. Plot stage changes and harvested crops go out as
 * all-buffered RPCs, so every client applies them in the same order. Selling hands the crop counts
 * to GameLoopManager. Plots are referenced by index into the children found in Awake, so the
 * hierarchy order must match on every client.
 */
using UnityEngine;
using Photon.Pun;

public class PlotManager : MonoBehaviour
{

    InGameController controller;

    public PickupManager pm;
    public GameLoopManager gm;

    public AudioSource aus;
    public AudioClip seeded;
    public AudioClip harvested;

    PhotonView pv;

    public Plot[] plots;

    /// <summary>
    /// Crop counts stored as floats: x is carrots, y is beets and z is sweet potatoes, matching
    /// seed types 1 to 3.
    /// </summary>
    public Vector3 wheelbarrowInventory;

    private void Awake()
    {
        plots = GetComponentsInChildren<Plot>();
    }

    // Start is called before the first frame update
    void Start()
    {
        //Gets the photon view.
        pv = GetComponent<PhotonView>();
        //Goes through all the in-game controllers in the scene
        foreach (InGameController g in FindObjectsOfType<InGameController>())
        {
            //Check if the ingame controller is yours, then stop.
            if(g.isMine)
            {
                controller = g;
                break;
            }
        }

        //Assign the plot indexes.
        for (int i = 0; i < plots.Length; i++)
        {
            // The index follows the child order returned by GetComponentsInChildren.
            plots[i].plotIndex = i;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlaySeededSound()
    {
        aus.PlayOneShot(seeded, 0.5f);
    }

    public void PlayHarvestSound()
    {
        aus.PlayOneShot(harvested);
    }

    public void SaveCrop(int seedType)
    {
        pv.RPC("RPC_SaveCrop", RpcTarget.AllBuffered, seedType);
    }

    public void SellCrop()
    {
        gm.SellCrops((int)wheelbarrowInventory.x, (int)wheelbarrowInventory.y, (int)wheelbarrowInventory.z);
        // Clears this client's copy once the sale has been sent.
        wheelbarrowInventory = Vector3.zero;
    }

    public void ChangePlotStage(int plotIndex, int nextStage, int seedType)
    {
        pv.RPC("RPC_ChangePlotStage", RpcTarget.AllBuffered, plotIndex, nextStage, seedType);
    }

    [PunRPC]
    private void RPC_ChangePlotStage(int plotIndex, int nextStage, int seedType)
    {
        // Out-of-range indices are ignored.
        if (plots == null || plotIndex < 0 || plotIndex >= plots.Length)
            return;

        // Seed type 5 means keep the plot's current seed, so ChangePlotStage(3, 3, 5) waters plot
        // 3 without changing its crop.
        if (seedType == 5)
        {
            plots[plotIndex].SetPlot(nextStage, plots[plotIndex].seedType);
        }
        else
            plots[plotIndex].SetPlot(nextStage, seedType);
    }

    [PunRPC]
    private void RPC_SaveCrop(int seedType)
    {
        // Seed types other than 1 to 3 add nothing.
        if(seedType == 1)
        {
            wheelbarrowInventory.x += 1;
        }
        else if(seedType == 2)
        {
            wheelbarrowInventory.y += 1;
        }
        else if(seedType == 3)
        {
            wheelbarrowInventory.z += 1;
        }
    }
}

/*
 * Runs the shared harvest round. The master client rolls a round length and a crop quota, and an
 * all-buffered RPC applies the same numbers on every client. Sales arrive through SellCrops, are
 * broadcast, and subtract from the quota on each client. Once the master sees every quota at or
 * below zero, it rolls the next round.
 */
using Photon.Pun;
using System;
using UnityEngine;

public class GameLoopManager : MonoBehaviour
{
    public static GameLoopManager instance;
    PhotonView pv;
    public int minRoundTimer = 60;
    public int maxRoundTimer = 120;
    public int potatoAmount = 0;
    public int beetAmount = 0;
    public int carrotAmount = 0;
    public float totaltime;
    public float roundTime;
    public bool loopStarted = false;
    public Animator truckAnimation;

    private void Awake()
    {
        // A second copy destroys its own GameObject, so the first instance stays the one reached
        // through the static field.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        pv = GetComponent<PhotonView>();
        if (PhotonNetwork.IsMasterClient)
        {
            NewGameLoop();
        }
    }

    // Update is called once per frame
    void Update()
    {
        totaltime += Time.deltaTime;
        if (loopStarted)
        {
            // Counts down only after the first round RPC has set loopStarted.
            roundTime -= Time.deltaTime;
        }
    }

    private void NewGameLoop()
    {
        // Randomize veggies amounts based on timer and then set amounts by RPC
        int randomRoundTime = UnityEngine.Random.Range(minRoundTimer, maxRoundTimer);
        // Range's int maximum is exclusive, so the round lasts 60 to 119 seconds. Potatoes are 0
        // to 23, carrots 0 to 23 minus potatoes, and beets 0 to whatever is left, so the sum stays
        // at most 23. For example, 10 potatoes and then 5 carrots leave beets in 0 to 8.
        int randomPotatoAmount = UnityEngine.Random.Range(0, 24);
        int randomCarrotAmount = UnityEngine.Random.Range(0, 24 - randomPotatoAmount);
        int randomBeetAmount = UnityEngine.Random.Range(0, 24 - randomPotatoAmount - randomCarrotAmount);
        // AllBuffered makes clients who join later replay the round setup too.
        pv.RPC("RPC_NewGameLoop", RpcTarget.AllBuffered, randomRoundTime, randomPotatoAmount, randomCarrotAmount, randomBeetAmount);
    }

    public void SellCrops(int carrots, int beets, int sweetpotatoes)
    {
        pv.RPC("RPC_SellCrops", RpcTarget.AllBuffered, carrots, beets, sweetpotatoes);
    }

    #region PunRPCs

    [PunRPC]
    void RPC_SellCrops(int carrots, int beets, int sweetpotatoes)
    {
        // Amounts can go below zero when more is sold than the quota holds.
        carrotAmount -= carrots;
        beetAmount -= beets;
        potatoAmount -= sweetpotatoes;

        if(SoldItemSpawner.instance != null)
        {
            SoldItemSpawner.instance.SpawnSoldItems(carrots, beets, sweetpotatoes);
        }

        CompletedCheck();
    }


    [PunRPC]
    void RPC_NewGameLoop(int randomRoundTime, int randomPotatoAmount, int randomCarrotAmount, int randomBeetAmount)
    {
        roundTime = randomRoundTime;
        potatoAmount = randomPotatoAmount;
        carrotAmount = randomCarrotAmount;
        beetAmount = randomBeetAmount;
        // The truck animation is skipped for the first round and plays for each later one.
        if (loopStarted)
            truckAnimation.Play("Base_Layer.Truck_Animation");
         loopStarted = true;
    }
    #endregion

    void CompletedCheck()
    {
        // Only the master starts a new round, so a single client rolls the numbers. This runs only
        // after a sale, so even an all-zero quota waits for one.
        if( PhotonNetwork.IsMasterClient && potatoAmount <= 0 && carrotAmount <= 0 && beetAmount <= 0)
        {
            NewGameLoop();
        }
    }

}

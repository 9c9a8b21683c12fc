using UnityEngine;

public class SoldItemSpawner : MonoBehaviour
{
    public static SoldItemSpawner instance;

    public GameObject carrotPrefab;
    public GameObject beetPrefab;
    public GameObject sweetpotatoPrefab;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Local only: every client runs the sale's RPC and spawns its own copies.
    /// </summary>
    public void SpawnSoldItems(int carrots, int beets, int sweetpotatoes)
    {
        Spawn(carrotPrefab, carrots);
        Spawn(beetPrefab, beets);
        Spawn(sweetpotatoPrefab, sweetpotatoes);
    }

    void Spawn(GameObject prefab, int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            Instantiate(prefab, transform.position, Quaternion.identity);
        }
    }
}

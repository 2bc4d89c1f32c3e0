/*
 * Turns a coin value into a burst of pooled coin sprites at a world position. The value is split
 * greedily into gold, silver and copper counts. Coins are taken in that order from the Spawner
 * pool, each thrown at a random velocity, up to twenty per call. The static SpawnCoins uses the
 * instance stored in Start, so it works only after a spawner has started.
 */
using UnityEngine;

public class CoinSpawner : Spawner {
    public const int COPPER_VALUE = 1;
    public const int SILVER_VALUE = 10;
    public const int GOLD_VALUE = 100;

    public Sprite m_copperSprite;
    public Sprite m_silverSprite;
    public Sprite m_goldSprite;
    public Transform m_spawnTransform;

    private static CoinSpawner s_instance;
    
    private void Start()
    {
        s_instance = this;
    }

    /// <summary>
    /// Left empty so this spawner does nothing in the physics step; coins appear only through
    /// SpawnCoins.
    /// </summary>
    protected override void FixedUpdate()
    {
    }

    protected void SpawnCoinsInstance(int value, Vector3 worldPos)
    {
        // Example: 237 gives 2 gold, leaving 37, which gives 3 silver and then 7 copper; a
        // negative value gives no positive counts, so no coins appear.
        int gold = (int)Mathf.Floor(value / GOLD_VALUE);
        value = value - (gold * GOLD_VALUE);
        int silver = (int)Mathf.Floor(value / SILVER_VALUE);
        value = value - (silver * SILVER_VALUE);
        int copper = (int)Mathf.Floor(value / COPPER_VALUE);
        value = value - (copper * COPPER_VALUE);

        // Higher coins are used first, so value past the cap is left out of the burst; for
        // example, 2500 gives 25 gold, of which 20 appear.
        const int maxCoins = 20;
        int coinCount = 0;
        
        while (coinCount < maxCoins)
        {
            Sprite spriteType = null;
            if (gold > 0)
            {
                gold--;
                spriteType = m_goldSprite;
            }
            else if (silver > 0)
            {
                silver--;
                spriteType = m_silverSprite;
            }
            else if (copper > 0)
            {
                copper--;
                spriteType = m_copperSprite;
            }
            else
            {
                break;
            }

            coinCount++;
            
            // The pool works as a ring: m_nextSpawn wraps at m_maxSpawns, so a large burst can
            // reuse coins that are still flying.
            GameObject spawnedObj = m_spawns[m_nextSpawn];
            Spawn(spawnedObj, m_spawnTransform);
            spawnedObj.transform.parent = transform;
            spawnedObj.rigidbody2D.velocity = Random.insideUnitCircle * m_spawnSpeed;
            spawnedObj.GetComponent<SpriteRenderer>().sprite = spriteType;
            // Z is kept from the spawned object so its sorting depth does not change.
            spawnedObj.transform.position = new Vector3(worldPos.x, worldPos.y, spawnedObj.transform.position.z);

            m_nextSpawn++;
            if (m_nextSpawn >= m_maxSpawns)
            {
                m_nextSpawn = 0;
            }
        }
    }

    public static void SpawnCoins(int value, Vector3 worldPos)
    {
        s_instance.SpawnCoinsInstance(value, worldPos);
    }
}

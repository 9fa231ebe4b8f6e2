/*
 * Keeps up to maxItems asteroids alive at once. Each is launched from a random point on a circle
 * around the spawner toward a random point on a smaller inner circle. Every spawn increments
 * itemCounter, and the spawner subscribes to each object's out-of-range and death events so that
 * either event frees a slot.
 */
using UnityEngine;

public class AsteroidSpawnerBehavior : MonoBehaviour {

    public float radius = 100f;
    public float targetRadius = 0.5f; // the closer to the sphere origin, the lower this value should be
    public GameObject[] lootPrefabs;
    public GameObject[] prefabList;
    public float minSpawnTime = 1f;
    public float maxSpawnTime = 5f;
    public float minTorque = 10f;
    public float maxTorque = 30f;
    public float torqueToSpeed = 4f;
    public int maxItems = 3;
    public float lootChance = 0.25f;

    /// <summary>
    /// Parent object that groups the spawned objects; it is created in Start, so Start must run
    /// before the first spawn.
    /// </summary>
    GameObject spawnList;
    float spawnCounter;
    /// <summary>
    /// Number of spawned objects still counted as alive; it rises on each spawn and falls on each
    /// out-of-range or death event.
    /// </summary>
    float itemCounter;

    void SpawnObject()
    {
        if (itemCounter >= maxItems) { return; } // limit the amount of objects in the scene

        itemCounter++;

        int selection = Random.Range(0, prefabList.Length);
        GameObject go = Instantiate(prefabList[selection]) as GameObject;

        //calc default position/velocity
        float angle1 = Random.Range(0, 2 * Mathf.PI);
        float spawnX = radius * Mathf.Cos(angle1);
        float spawnY = radius * Mathf.Sin(angle1);

        float angle2 = Random.Range(0, 2 * Mathf.PI);
        // The target lies on an inner circle of radius × targetRadius; with 100 and 0.5 that is a
        // circle of radius 50.
        float targetX = radius * targetRadius * Mathf.Cos(angle2);
        float targetY = radius * targetRadius * Mathf.Sin(angle2);

        float torque = Random.Range(minTorque, maxTorque);
        // The force magnitude is torque × torqueToSpeed, so a torque of 20 gives a force of 80,
        // pointed from the spawn point toward the target.
        Vector2 velocity = new Vector2(targetX - spawnX, targetY - spawnY).normalized * torque * torqueToSpeed;

        AsteroidBehavior ast = go.GetComponent<AsteroidBehavior>();
        if (ast != null)
        {
            ast.OnOutOfRange += ExternalRange;
            if (lootPrefabs.Length > 0)
            {
                // With the default lootChance of 0.25, about one in four spawned asteroids carries
                // loot.
                if ( Random.Range(0f, 1f) <= lootChance )
                {
                    int lootSelection = Random.Range(0, lootPrefabs.Length);
                    ast.lootPrefab = lootPrefabs[lootSelection];
                }
            }

            // The scale jitter adds a value in ±0.25 to x and y, and adds 1 to z.
            go.transform.localScale += new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(-0.25f, 0.25f), 1);
            go.rigidbody2D.AddTorque(torque);
        }

        go.transform.position = transform.position + new Vector3(spawnX, spawnY);
        go.transform.parent = spawnList.transform;
        go.rigidbody2D.AddForce(velocity);

        DamageInteractor dmg = go.GetComponent<DamageInteractor>();
        if ( dmg != null )
        {
            dmg.OnDeath += ExternalDie;
        }
    }

    void ExternalRange()
    {
        itemCounter--;
    }

    void ExternalDie(GameObject victim, DamageInteractor killedBy)
    {
        itemCounter--;
    }

    void Start()
    {
        spawnList = new GameObject();
        spawnList.name = "Spawn List";
    }

    void Update()
    {
        // spawnCounter starts at 0, so the first spawn happens on the first Update.
        spawnCounter -= Time.deltaTime;       
        if (spawnCounter <= 0f)
        {
            SpawnObject();
            spawnCounter = Random.Range(minSpawnTime, maxSpawnTime);
        }
    }

    void OnDrawGizmosSelected()
    {
          Gizmos.DrawWireSphere(transform.position, radius);  
    }

}

/*
 * Gives an object two ways to leave the scene. When its DamageInteractor reports death, it spawns
 * the optional explosion and loot prefabs and destroys itself. When it drifts past deathRadius
 * from the world origin, it raises OnOutOfRange and then destroys itself.
 */
using UnityEngine;

public class AsteroidBehavior : MonoBehaviour {

    public GameObject explosionPrefab;
    public GameObject lootPrefab;
    DamageInteractor dmg;

    public float deathRadius = 300f;

    public delegate void OutOfRangeEvent();
    public event OutOfRangeEvent OnOutOfRange;

    void Start ()
    {
        dmg = GetComponent<DamageInteractor>();
        // Die is hooked up here, so the object must carry a DamageInteractor or this line throws.
        dmg.OnDeath += Die;
	}

    void Die(GameObject victim, DamageInteractor killedBy)
    {
        if (explosionPrefab != null)
        {
            GameObject explosion = Instantiate(explosionPrefab) as GameObject;
            explosion.transform.position = transform.position;
        }

        if ( lootPrefab != null )
        {
            GameObject loot = Instantiate(lootPrefab) as GameObject;
            loot.transform.position = transform.position;
        }

        Destroy(gameObject);
    }

    void Despawn()
    {
        Destroy(gameObject);
    }

    void FireOutOfRange()
    {
        if (OnOutOfRange != null) { OnOutOfRange(); }
    }

    void CheckDistance()
    {
        // The distance is measured from the world origin, not from whatever spawned the object.
        if (transform.position.magnitude > deathRadius)
        {
            // Listeners are told before the object is destroyed, so they can still react to it.
            FireOutOfRange();
            Despawn();
        }
           
    }

    void Update () {
        CheckDistance();
	}
}

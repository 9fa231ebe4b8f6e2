/*
 * Sends out a circle that starts at zero radius and grows at speed units per second. Each frame it
 * damages the nearest Player-tagged object inside the circle, and each object is hit at most once.
 * It ends after duration seconds. An optional particle emitter lasts just as long and follows the
 * hardpoint when attachToShip is set.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This attack will shoot out a radial expanding "radius" that does damage 
/// as it fires out, to the ship with the closest center of transform.position
/// </summary>
[RequireComponent (typeof(DamageInteractor))]
public class TerrorBehavior : BaseProjectileBehavior
{
    public GameObject ExplosionEmitter;
    public bool attachToShip = false;

    private float currentRadius;
    private DamageInteractor damageInteractor;
    /// <summary>
    /// Objects already damaged by this wave are added here, and the search skips them.
    /// </summary>
    private List<GameObject> ignoredObjects;
    private GameObject emitter;

    void Start() 
	{
        if (ExplosionEmitter != null)
        {
            emitter = Instantiate(ExplosionEmitter, transform.position, Quaternion.identity) as GameObject;
            // The particles' lifetime is matched to the wave's duration. The emitter is destroyed
            // on its own timer, not along with this object.
            emitter.particleSystem.startLifetime = duration;
            Destroy(emitter, duration);
        }

        currentRadius = 0.0f;
        
        if (attachToShip)
        {
            transform.parent = hardpoint.transform;
        }

        damageInteractor = GetComponent<DamageInteractor>();
        ignoredObjects = new List<GameObject>();
    }

    void Update() 
	{
        CheckDuration();

        // The radius grows in a straight line: with speed 4, it reaches 2 after half a second.
        currentRadius += speed * Time.deltaTime;
        if (attachToShip && emitter != null)
        {
            emitter.transform.position = hardpoint.transform.position;
        }
        // At most one target is damaged per frame. Other targets inside the circle are picked on
        // later frames.
        Transform closest = FindClosestTransformWithTag("Player", currentRadius, ignoredObjects);
        if (closest != null)
        {
            DamageInteractor dealOutDamageTo = closest.GetComponent<DamageInteractor>();
            if (dealOutDamageTo != null)
            {
                ignoredObjects.Add(closest.gameObject);
                damageInteractor.DealDamage(dealOutDamageTo);
            }
        }
    }

    // Generic
    private Transform FindClosestTransformWithTag(string targetTag, float radius, List<GameObject> ignoredObjects)
    {
        Transform closest = null;
        float minDist = Mathf.Infinity;
        GameObject[] targets = GameObject.FindGameObjectsWithTag(targetTag);

        foreach (GameObject target in targets)
        {
            float dist = Vector2.Distance(transform.position, target.transform.position);
            // The owner is excluded by matching its transform name, so any Player object with the
            // owner's name is skipped too.
            if (target != null
                && !ignoredObjects.Contains(target)
                && dist < minDist
                && target.transform.name != damageInteractor.owner.transform.name
                && dist <= radius)
            {
                minDist = dist;
                closest = target.transform;
            }
        }
        return closest;
    }

    void CheckDuration()
    {
        durationCnt += Time.deltaTime;

        // when duration has expired, kill
        if (durationCnt >= duration)
        {
            Destroy(gameObject);
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        // Draws the current radius in the editor.
        Gizmos.DrawWireSphere(transform.position, currentRadius);
    }
}

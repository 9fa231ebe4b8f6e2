/*
 * Lays mines while pushing the owner ship forward for the projectile's duration. Start parents
 * this object to the hardpoint and applies an optional modifier to the owner. Each frame, while
 * sweeping, the owner's engine is driven and a mine is dropped whenever the counter passes
 * mineTick. When the duration is reached, emission stops and the object is destroyed three seconds
 * later.
 */
using UnityEngine;

public class SweepBehavior : BaseProjectileBehavior {
    public float mineTick;
    public GameObject minePrefab;
    public GameObject modifierPrefab;

    private ShipMovement engine;
    private GameObject owner;
    private float mineCnt;
    private bool isSweeping;

    void CheckDuration()
    {
        durationCnt += Time.deltaTime;

        // when duration has expired, kill
        if (durationCnt >= duration)
        {
            StopSweep();

            // Destruct after 3s
            Destroy(gameObject, 3f);
        }
    }

    void StopSweep()
    {
        isSweeping = false;
        particleSystem.enableEmission = false;
    }

    void DoSweep()
    {
        if (!isSweeping)
        {
            return;
        }

        if (engine != null)
        {
            engine.Propulsion (1f);
        }

        mineCnt += Time.deltaTime;
        // The counter is reset to zero rather than reduced, so mines come at least mineTick apart,
        // e.g. about 0.52 s for a tick of 0.5 at 60 frames per second.
        if (mineCnt > mineTick)
        {
            GameObject projectile = Instantiate(minePrefab, hardpoint.transform.position, Quaternion.identity) as GameObject;
            // The mines carry the ship as owner, not this sweep object.
            projectile.GetComponent<DamageInteractor>().owner = this.owner;
            mineCnt = 0f;
        }
    }

    // Use this for initialization
    void Start()
    {
        owner = GetComponent<DamageInteractor>().owner;
        // Parenting to the hardpoint makes the sweep and its particles travel with the ship.
        transform.parent = hardpoint.transform;

        if (owner != null)
        {
            engine = owner.GetComponent<ShipMovement>();
        }

        if (modifierPrefab != null)
        {
            ModifierReceiver modRec = owner.GetComponent<ModifierReceiver>();
            if (modRec != null)
            {
                modRec.ApplyModifier(modifierPrefab);
            }
        }

        isSweeping = true;
    }

    void Update()
    {
        DoSweep();
        CheckDuration();
    }
}

using UnityEngine;

/// <summary>
/// Define how a bullet GameObject will interact with the world.
/// Be wary of different bullets all using this class: might be better to derive classes from this later in order to define explode/don't explode behavior etc.
/// </summary>
[RequireComponent(typeof(DamageInteractor))]
[RequireComponent(typeof(Rigidbody2D))]
public class BulletBehavior : BaseProjectileBehavior {

	public GameObject ExplosionEmitter;

	// Reference to the smoke trail child
	Transform trail;

	// Use this for initialization
	public virtual void Start()
    {
		GetComponent<DamageInteractor>().OnDeath += this.Die;
		rigidbody2D.AddForce(transform.up * speed);
		this.trail = transform.FindChild("SmokeTrail");
	}
	
	void Destruct(bool explode)
    {
		if (explode && ExplosionEmitter != null)
        {
            Instantiate(ExplosionEmitter, transform.position, transform.rotation);
        }

        /* Despawn the trail first, but let it go on for another second so the implosion looks better */
        if (trail != null)
        {
            /* Release the particle hierarchy now */
            trail.parent = null;
            Destroy(trail.gameObject, 1f);
        }
        
		/* Despawn the projectile */
		Destroy(this.gameObject);
	}

    /* Explode when we die */
    void Die(GameObject victim, DamageInteractor killedBy)
    {
        Destruct(true);
    }

    /* Periodically check if we've passed our lifespan */
	void CheckDuration()
    {
        durationCnt += Time.deltaTime;
        if (durationCnt >= duration)
        {
            Destruct(false);
        }
    }

    // Update is called once per frame
    // virtual because we derive from this class and have to override Update()
    public virtual void Update ()
    {
		CheckDuration();
	}
		
	// FixedUpdate is called once per physics update
	void FixedUpdate()
    {

	}
}

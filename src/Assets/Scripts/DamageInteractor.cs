using UnityEngine;

/// <summary>
/// Marks an object as destructible.
/// Provides handling for when a victim is struck by another DamageInteractor.
/// - Provides callback `OnDeath(GameObject victim, DamageInteractor killedBy)` for the destructee.
/// - Plays audio clip `takeDamageSound` when damage is taken.
/// </summary>
public class DamageInteractor : MonoBehaviour {

	public int maxHitpoints;
	public int hitpoints;
	public bool scaleCollisionDamageWithPhysics;
	public bool invincible;
	
	/* Damage from objects with this tag is ignored */
	public string ignoreDamageFromTag;

	public bool instaDeathOnImpact;

	/* Damage sent from this GameObject to attached DamageInteractor components */
	public int damage;
	/* Tag to ignore for damage purposes -- for now, trying not to get visual hit-check collisions */
	public string ignoreDamageToTag;
	
	public float bounceForce;

	public float damageGraceTime;
	public string ignoreGraceTimeFromTag;

	/* A bullet object with various modifiers attached to it */
	public GameObject applyModifierPrefab;
	
	/* Owner of this object; damage from objects it owns is ignored */
	[HideInInspector]
	public GameObject owner;

	public AudioClip takeDamageSound;

	float damageGraceCounter;

    /* Reference to the ModifierReceiver component, if it's defined. */
    ModifierReceiver modifierList;

    public event DeathEvent OnDeath;

    /* Event fires whenver some damage is taken */
    public event TakeDamageEvent OnDamage;

    public float dealDamageScale = 1f;
    public float takeDamageScale = 1f;

    public void ResetDamageGraceCounter()
    {
        damageGraceCounter = 0f;
    }

    public void TakeDamage(DamageInteractor source, int dmg)
    {
        // OnDamage is raised before the grace and ignore checks, with the unscaled amount.
        // Listeners therefore also see hits that are then dropped.
        FireOnDamage(source, dmg);

        // An active grace period blocks every source, including those tagged
        // ignoreGraceTimeFromTag.
        if (damageGraceCounter > 0)
        {
            /* We're in a period of invincibility. Ignore this hit. */
            return;
        }

        /* Check if we are invincible or we ignore attacks from that type of projectile or last owner of the projectile */
        if (invincible || source.owner == gameObject || source.CompareTag(ignoreDamageFromTag))
        {
            Debug.Log(name + " ignores damage from " + source.name);
            return;
        }

        /* The invincibility check only applies for a small window of time (say, < 0.5 seconds), but this avoids complicated occlusion checks. */
        if (source.gameObject.tag != ignoreGraceTimeFromTag)
        {
            // The grace period starts before scaling, so it starts even when the scaled damage
            // rounds to 0.
            damageGraceCounter = damageGraceTime;
        }

        // For example, 10 damage with takeDamageScale 1.5 becomes 15.
        dmg = Mathf.RoundToInt(dmg * takeDamageScale);

        Debug.Log(name + " takes " + dmg + " damage from " + source.name);

        if (audio != null && audio.enabled && takeDamageSound != null)
        {
            audio.PlayOneShot(takeDamageSound);
        }

        if (modifierList != null && source.applyModifierPrefab != null)
        {
            modifierList.ApplyModifier(source.applyModifierPrefab);
        }

        hitpoints -= dmg;
        // Hitpoints are clamped at 0. Any later hit that gets through raises OnDeath again.
        if (hitpoints <= 0)
        {
            hitpoints = 0;
            FireOnDeath(source);
        }
    }

    void FireOnDamage(DamageInteractor source, int dmg)
    {
        if (OnDamage != null)
        {
            OnDamage(source, dmg);
        }
    }

    void FireOnDeath(DamageInteractor killedBy)
    {
        if (OnDeath != null)
        {
            OnDeath(gameObject, killedBy);
        }
    }

    public void DealDamage(DamageInteractor target)
    {
        // Both colliding objects run Collide, so each deals its own damage to the other.
        if (ignoreDamageToTag == target.tag)
        {
            return;
        }

        int effectiveDamage = damage;

        /* This is how people will probably remember being destroyed by falling debris in the future */
        if (scaleCollisionDamageWithPhysics && target.rigidbody2D != null)
        {
            // The scaling uses the target's speed and mass, not this object's. A speed below 1
            // counts as 1: damage 5, speed 3, mass 2 gives 30.
            effectiveDamage = Mathf.RoundToInt(effectiveDamage * Mathf.Max(target.rigidbody2D.velocity.magnitude, 1f) * target.rigidbody2D.mass);
        }

        effectiveDamage = Mathf.RoundToInt(effectiveDamage * dealDamageScale);

        /* Tell the target defender something has successfully hit it */
        target.TakeDamage(this, effectiveDamage);

        if (bounceForce > 0 && target.rigidbody2D != null)
        {
            /* Apply bounce force */
            Vector3 forceVector = (target.transform.position - transform.position).normalized;
            target.rigidbody2D.AddForce(new Vector2(forceVector.x, forceVector.y) * bounceForce);
        }

        if (instaDeathOnImpact)
        {
            /* This is a low-hp, kamikaze projectile.
             * Make sure bullet doesn't insta-kill its owner or objects with the ignored tag
             */
            if (owner != target.gameObject && ignoreDamageFromTag != target.tag)
            {
                // This raises this object's own OnDeath, with this object as victim and the struck
                // target as killedBy.
                FireOnDeath(target);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        /* For non-trigger collisions */
        Collide(collision.gameObject);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        /* If there are any triggers (such as defensive forcefield objects), we'll detect them here, and
         * if they give us damage, we'll take it.
         */
        Collide(collision.gameObject);
    }

    void Collide(GameObject other)
    {
        DamageInteractor target = other.GetComponent<DamageInteractor>();
        if (target != null)
        {
            /* We have the collision object's DI and our DI now. Apply damage and bounce. */
            DealDamage(target);
        }
    }

	// Use this for initialization
	void Start ()
    {
        modifierList = gameObject.GetComponent<ModifierReceiver>();
	}

	// Update is called once per frame
	void Update () {
	
		/* Handle grace period */
		if (damageGraceCounter > 0f)
        {
			damageGraceCounter -= Time.deltaTime;
			// Clamped so the counter never goes below zero.
			if (damageGraceCounter < 0f)
            {
				damageGraceCounter = 0f;
			}
		}
	}

    public delegate void DeathEvent(GameObject victim, DamageInteractor killedBy);
    public delegate void TakeDamageEvent(DamageInteractor source, int dmg);
}

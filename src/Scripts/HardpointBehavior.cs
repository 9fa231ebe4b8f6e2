/*
 * Spawns projectiles at this object's position and rotation when Fire is called, gated by a
 * cooldown counter that Update drains every frame. Fire can do one of three things: return a
 * freshly spawned projectile, keep an existing held projectile alive, or start a timed burst. Each
 * spawned projectile gets the owner, the damage, speed and duration scaled by this hardpoint's
 * modifiers, and the owner's velocity. An optional child light found in Start flashes on each shot
 * and then fades out.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This class controls the firing pattern of each hardpoint object.
/// </summary>
public class HardpointBehavior : MonoBehaviour
{
    public HardpointType hardpointType;
    public GameObject projectilePrefab;
    public AudioClip WeaponNotReady;
    public float rateOfFire = 1.0f;
    public float burstRate;
    [HideInInspector]
    public float fireCounter;
    public float speedModifier = 1.0f;
    public float damageModifier = 1.0f;
    public float rateofFireModifier = 1.0f;
    public float durationModifier = 1.0f;
    public int burst = 1;

    private float nextErrorSound;
    private Light fireLight;

    [System.NonSerialized]
    private BaseProjectileBehavior activeBulletInstance;

    public BaseProjectileBehavior Fire(GameObject owner)
    {
        if (!enabled)
        {
            return null;
        }
        // While cooling down, Fire returns null, and secondary hardpoints play the not-ready clip
        // at most once per second.
        if (fireCounter > 0)
        {
            if (hardpointType == HardpointType.Secondary &&
                WeaponNotReady != null &&
                Time.time > nextErrorSound)
            {
                audio.PlayOneShot(WeaponNotReady, 0.5f);
                nextErrorSound = Time.time + 1;
            }

            return null;
        }
        // The modifier multiplies the delay, so a larger value fires slower: rateOfFire 0.5 with
        // modifier 2 gives one shot per second.
        fireCounter = rateOfFire * rateofFireModifier;

        // Hold down button to spawn only one bullet that sticks to the ship.
        bool holdWeapon = projectilePrefab.GetComponent<BaseProjectileBehavior>().holdWeapon;
        // For hold weapons, resetting durationCnt keeps the existing projectile alive instead of
        // spawning another, and the cooldown above still restarts.
        if (holdWeapon &&
            activeBulletInstance != null)
        {
            activeBulletInstance.durationCnt = 0.0f;
            return activeBulletInstance;
        }

        BaseProjectileBehavior instance = null;

        // The burst path returns null because its projectiles are spawned later by the coroutine.
        if (burst > 1)
        {
            StartCoroutine(FireBurst(owner));
            // Pushing nextErrorSound a second ahead keeps the not-ready clip silent right after a
            // successful shot.
            nextErrorSound = Time.time + 1;
        }
        else
        {
            instance = FireBullet(owner);
            nextErrorSound = Time.time + 1;
        }

        if (holdWeapon)
        {
            activeBulletInstance = instance;
        }

        LightOn();

        return instance;
    }

    IEnumerator FireBurst(GameObject owner)
    {
        // With burst 3 and burstRate 0.1, shots leave at about 0, 0.1 and 0.2 seconds.
        for (int i = 0; i < burst; i++)
        {
            FireBullet(owner);
            yield return new WaitForSeconds(burstRate);
        }

        yield return null;
    }

    private BaseProjectileBehavior FireBullet(GameObject owner)
    {
        GameObject newProjectile = Instantiate(projectilePrefab, transform.position, transform.rotation) as GameObject;

        DamageInteractor damageInt = newProjectile.GetComponent<DamageInteractor>();
        damageInt.owner = owner;
        // The damage is rounded after scaling, so 10 with modifier 1.26 becomes 13.
        damageInt.damage = Mathf.RoundToInt(damageInt.damage * damageModifier);
        Rigidbody2D shipRigid = owner.GetComponent<Rigidbody2D>();
        BaseProjectileBehavior projectile = newProjectile.GetComponent<BaseProjectileBehavior>();
        projectile.speed *= speedModifier;
        projectile.duration *= durationModifier;
        projectile.hardpoint = this;
        if (shipRigid != null)
        {
            Rigidbody2D rigid = projectile.GetComponent<Rigidbody2D>();
            // Only projectiles with positive speed inherit the ship's velocity, so stationary ones
            // stay where they spawned.
            if (rigid != null && projectile.speed > 0)
            {
                rigid.velocity = shipRigid.velocity;
            }
        }
        return projectile;
    }

    private void LightOn()
    {
        if (fireLight != null)
        {
            fireLight.intensity = 3;
            StartCoroutine(LightFade());
        }
    }

    IEnumerator LightFade()
    {
        // The light drops 6 units per second, so from 3 it goes out in about half a second.
        while (fireLight.intensity > 0)
        {
            fireLight.intensity -= Time.deltaTime * 6;
            yield return 0;
        }
        yield return 0;
    }

    public void UpdateTimer()
    {
        // The counter is clamped at zero so that the check in Fire reopens exactly when the
        // cooldown ends.
        if (fireCounter > 0.0f)
        {
            fireCounter -= Time.deltaTime;
            if (fireCounter < 0.0f)
            {
                fireCounter = 0.0f;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Transform lite = transform.FindChild("Light");
        if (lite != null)
        {
            fireLight = lite.GetComponent<Light>();
        }
    }

    void Update()
    {
        UpdateTimer();
    }
}

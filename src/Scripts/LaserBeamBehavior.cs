using UnityEngine;
using System.Collections;

[RequireComponent(typeof(LineRenderer))]
public class LaserBeamBehavior : BaseProjectileBehavior {
    public float range;
    public float beamDuration;
    public GameObject ExplosionEmitter;
    public AudioClip fireSound;

    private LineRenderer lineRenderer;
    private DamageInteractor damageInteractor;
    private bool laserEnabled = true;

    void Start()
    {
        damageInteractor = GetComponent<DamageInteractor>();
        renderer.enabled = false;

        lineRenderer = GetComponent<LineRenderer>();
        StartCoroutine(FireLaserBursts());
    }

    private void CheckDuration()
    {
        durationCnt += Time.deltaTime;

        // when duration has expired, kill
        if (durationCnt >= duration)
        {
            laserEnabled = false;
            Destroy(gameObject);
        }
    }

    IEnumerator FireLaserBursts()
    {
        DamageInteractor enemyDamageInteractor = null;

        while (laserEnabled)
        {
            // play sound
            audio.PlayOneShot(fireSound);

            // Do a raycast from the ships weapon to see what's in front of it
            Vector3 endPoint;
            lineRenderer.SetPosition(0, hardpoint.transform.position);
            lineRenderer.SetWidth (0.05f, 0.05f);

            RaycastHit2D hit = Physics2D.Raycast(hardpoint.transform.position, hardpoint.transform.up, range);
            // If something hit, enable the laser rendering and explosion effects and set the endPoint
            // of the beam to the hit position
            if (hit.transform != null)
            {
                if (enemyDamageInteractor == null)
                {
                    enemyDamageInteractor = hit.transform.gameObject.GetComponent<DamageInteractor>();
                    damageInteractor.DealDamage(enemyDamageInteractor);
                }
                if (ExplosionEmitter != null)
                {
                    Instantiate(ExplosionEmitter, hit.point, Quaternion.identity);
                }
                endPoint = hit.point;
            }
            // If nothing was hit, render the whole laser out to the max range
            else
            {
                endPoint = hardpoint.transform.position + hardpoint.transform.up * range;
            }

            // Set the laser position
            lineRenderer.SetPosition(1, endPoint);

            lineRenderer.enabled = true;
            yield return new WaitForSeconds(beamDuration / 2f);
            lineRenderer.enabled = false;
            yield return new WaitForSeconds(beamDuration / 2f);
        }
    }

    public virtual void Update()
    {
        CheckDuration();
    }
}

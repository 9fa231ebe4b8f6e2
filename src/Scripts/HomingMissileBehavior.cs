/*
 * Drives a missile that is pushed forward once on Start and, if seeking, locks onto the first
 * Player-tagged object whose name differs from its owner's. Each frame it steers toward that
 * target and adds to its lifetime counter. Dying through its DamageInteractor spawns the explosion
 * effect, while expiry spawns the end-of-life effect; either way the smoke trail is detached to
 * linger.
 */
using UnityEngine;

[RequireComponent (typeof(DamageInteractor))]
[RequireComponent (typeof(Rigidbody2D))]
public class HomingMissileBehavior : BaseProjectileBehavior 
{
	public float TurnRateFactor;
	public bool isSeeking = true;
	public GameObject ExplosionEmitter;
	public GameObject EndOfLifeEmitter;

	public Transform targetTransform;
	
	private Transform trail;
	private DamageInteractor _damageInteractor;
	
	// Use this for initialization
	public virtual void Start () 
	{
		_damageInteractor = GetComponent<DamageInteractor>();
		// Subscribing here routes a kill through Destruct(true), which spawns the explosion.
		_damageInteractor.OnDeath += Die;
		rigidbody2D.AddForce(transform.up * speed);
		
		trail = transform.FindChild("SmokeTrail");
		
		if (isSeeking)
		{
			FindTarget ();
		}
	}
	
	void FindTarget()
	{
		// Only the first non-owner match is used, and owners are recognised by name, not by
		// reference.
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		
		foreach (GameObject t in targets)
		{
			// find a target that isn't me (the owner)
			if (t.transform.name != _damageInteractor.owner.transform.name)
			{
				Debug.Log ("Homing Missile found target: " + t.transform.name);
				targetTransform = t.transform;
				break;
			}
		}
	}
	
	void SeekTarget()
	{
		if (targetTransform == null)
			return;
		
		// The local x of the target is its sideways offset, and the negated rotation turns toward
		// it: x 2 with TurnRateFactor 3 rotates by -6 degrees this frame, regardless of frame
		// time.
		transform.Rotate(0, 0, transform.InverseTransformPoint(targetTransform.position).x * -1f * TurnRateFactor);
        // Velocity is overwritten every frame, so the missile keeps a constant speed along its new
        // heading.
        rigidbody2D.velocity = transform.up * speed;
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{	
		// determine kill = no collisions, out of range
		CheckDuration ();
		
		// seek target
		SeekTarget();
	}
	
	private void Destruct (bool explode)
	{
		if (explode && ExplosionEmitter != null)
		{
			Instantiate (ExplosionEmitter, transform.position, transform.rotation);
		}
		else if (!explode && EndOfLifeEmitter != null)
		{
			Instantiate (EndOfLifeEmitter, transform.position, transform.rotation);
		}
		if (trail != null)
		{
			// Unparenting lets the trail outlive the missile for one second.
			trail.parent = null;
			Destroy(trail.gameObject, 1.0f);
		}
		Destroy (gameObject);
	}
	
	void Die(GameObject victim, DamageInteractor killedBy)
	{
		Destruct (true);
	}
	
	void CheckDuration()
	{
		durationCnt += Time.deltaTime;

		// when duration has expired, kill
		if (durationCnt >= duration)
			Destruct (false);
	}
}

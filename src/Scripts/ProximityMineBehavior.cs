using UnityEngine;

[RequireComponent (typeof(Rigidbody2D))]
[RequireComponent (typeof(DamageInteractor))]
public class ProximityMineBehavior : BaseProjectileBehavior {
	public GameObject ExplosionEmitter;
	
	private DamageInteractor damageInteractor;

	// Use this for initialization
	public virtual void Start () 
	{
		damageInteractor = GetComponent<DamageInteractor>();
		damageInteractor.OnDeath += Die;
        // Zeroing velocity keeps the mine where it spawned, whatever speed it was launched with.
        rigidbody2D.velocity = Vector2.zero;
	}
	
	void CheckDuration ()
	{
		durationCnt += Time.deltaTime;
		
		// when duration has expired, kill
		if (durationCnt >= duration)
			Die (gameObject, null);
	}
	
	// Update is called once per frame
	public virtual void Update () 
	{	
		// determine kill = no collisions, out of range
		CheckDuration ();
	}
	
	/// <summary>
	/// Runs on the death event and on expiry; the explosion appears only if an emitter is assigned.
	/// </summary>
	void Die(GameObject victim, DamageInteractor killedBy)
	{
		if (ExplosionEmitter != null)
		{
			Instantiate (ExplosionEmitter, transform.position, transform.rotation);
		}
		Destroy (gameObject);
	}
}

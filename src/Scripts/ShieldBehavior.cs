using UnityEngine;

public class ShieldBehavior : BaseProjectileBehavior 
{
	private DamageInteractor ownerDmgInteractor;
	private PlayerShipBehavior ship;
	private bool origOwnerInvincible;
	// Use this for initialization
	public void Start () 
	{
		DamageInteractor myDamageInteractor = GetComponent<DamageInteractor>();
		ownerDmgInteractor = myDamageInteractor.owner.GetComponent<DamageInteractor>();
		ship = myDamageInteractor.owner.GetComponent<PlayerShipBehavior>();
		ship.EnableHardpoints(HardpointType.Primary, false);
		transform.parent = hardpoint.transform;
		
		// turn off owner collider
		ownerDmgInteractor.collider2D.enabled = false;
		
		// Shield ignores receiving damage too
		origOwnerInvincible = ownerDmgInteractor.invincible;
		ownerDmgInteractor.invincible = true;
	}
	
	void CheckDuration ()
	{
		durationCnt += Time.deltaTime;

		// when duration has expired, kill
		if (durationCnt >= duration)
			Destroy (gameObject);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// determine kill = no collisions, out of range
		CheckDuration ();
	}

	void OnDestroy()
	{
		// restore collider to owner
		ownerDmgInteractor.collider2D.enabled = true;
		
		// enable damage back on
		ownerDmgInteractor.invincible = origOwnerInvincible;
		
		// enable hardpoint
		ship.EnableHardpoints(HardpointType.Primary, true);
	}
}

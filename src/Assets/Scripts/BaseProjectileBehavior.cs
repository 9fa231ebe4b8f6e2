using UnityEngine;

/// <summary>
/// Basic behavior for all projectile-like game objects.
/// 
/// Base for more complicated weapons like homing and sheep firing.
/// </summary>
public class BaseProjectileBehavior : MonoBehaviour {

    /* Velocity scalar to apply when object is fired */
	public float speed;

    /* How long we have before the object should despawn */
	public float duration;

    /* Whether the weapon fires after the parent stops sudden movement with only one fire command */
    public bool holdWeapon = false;

    /* Counts how long we've lived */
	[HideInInspector]
	public float durationCnt;

    [HideInInspector]
    /* Reference to the HardpointBehavior that we came from. */
    public HardpointBehavior hardpoint;

}

/*
 * Each physics step, pulls nearby 2D rigidbodies toward this object's position. Colliders on the
 * chosen layers within gravitySphere are gathered into a buffer sized in Start, and each gets a
 * force that falls off either linearly or with inverse-square distance.
 */
using UnityEngine;

public class GravityObject : MonoBehaviour {
	public GravityForceType 	gravityForceType;
	public LayerMask			gravityLayers;
	public float				gravitySphere = 4;
	public float 				gravityForce = 1;

	/// <summary>
	/// Caps how many colliders one check can see.
	/// </summary>
	public int		attractionObjectAlloc = 10;
	
	private	Collider2D[] attractionObjects;
	
	// Use this for initialization
	void Start () {
		attractionObjects = new Collider2D[attractionObjectAlloc];
	}

	// Update is called once per frame
	void Update () {

	}

	private void CheckGravity() {
		int	res = Physics2D.OverlapCircleNonAlloc(transform.position, gravitySphere, attractionObjects, gravityLayers.value);

		for(int i = 0; i < res; i ++) {
			GameObject	hitObject = attractionObjects[i].gameObject;

			if (hitObject.rigidbody2D == null)
				continue;

			Vector3		dist = (hitObject.transform.position - transform.position);
			float		dMag = dist.magnitude;

			if (dMag < gravitySphere) {
				float	totalForce = gravityForce;

				switch(gravityForceType) {
				case GravityForceType.Linear:
				default:
					// Linear force
					totalForce = (1 - (dMag / gravitySphere)) * gravityForce;
					break;
				case GravityForceType.Squared:
					// Squared force
					totalForce = gravityForce / (dMag * dMag);
					break;
				}

				// dist points from this object to the hit object, so negating it aims the force
				// back toward this object.
				hitObject.rigidbody2D.AddForce(-(dist.normalized * totalForce));
			}
		}
	}

	void FixedUpdate() {
		CheckGravity();
	}

	void OnDrawGizmos() {
		Gizmos.DrawWireSphere(transform.position, gravitySphere);
	}
}

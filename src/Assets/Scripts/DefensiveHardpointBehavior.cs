/*
 * Each frame, checks a circle around the object for colliders on the chosen layers. When any are
 * found, it calls Fire on the attached hardpoint, and if that returns a homing missile, it aims
 * the missile at the first collider found.
 */
using UnityEngine;

[RequireComponent(typeof(HardpointBehavior))]
public class DefensiveHardpointBehavior : MonoBehaviour
{
    public float detectionRadius = 6f;
    public LayerMask detectionLayers;

    public int allocArray = 10;

    HardpointBehavior hardpoint;
    Collider2D[] objectArray;

    // Use this for initialization
    void Start() {
        // The buffer size caps how many colliders one check can report, and extra hits are
        // dropped.
        objectArray = new Collider2D[allocArray];
        hardpoint = GetComponent<HardpointBehavior>();
    }

    // Update is called once per frame
    void Update() {
        int cnt = Physics2D.OverlapCircleNonAlloc(transform.position, detectionRadius, objectArray, detectionLayers);
        if (cnt > 0)
        {
            BaseProjectileBehavior bpb = hardpoint.Fire(gameObject);
            if (bpb != null)
            {
                HomingMissileBehavior hmb = bpb.GetComponent<HomingMissileBehavior>();
                if (hmb != null)
                {
                    // The non-allocating query fills from index 0, so this entry is always a
                    // current hit.
                    hmb.targetTransform = objectArray[0].transform;
                }
            }
        }
    }

	// Show the detection radius in the editor
	void OnDrawGizmos() {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, detectionRadius);
	}
}

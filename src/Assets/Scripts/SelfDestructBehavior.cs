using UnityEngine;

/// <summary>
/// Destroy the game object `timeout` seconds after it's instantiated.
/// Also moves the object to depth `displaceZ`.
/// </summary>
public class SelfDestructBehavior : MonoBehaviour {

    public float timeout = 2.5f;
    public float displaceZ = -5f;

	// Use this for initialization
	void Start ()
    {
        transform.position = new Vector3(transform.position.x, transform.position.y, displaceZ);
        Destroy(gameObject, timeout);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}

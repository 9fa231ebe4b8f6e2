/*
 * When something with a Rigidbody2D collides with this object, the same fixed bounceForce vector
 * is pushed into it.
 */
using UnityEngine;

public class ForceFieldBehavior : MonoBehaviour {

    public Vector2 bounceForce;

	void Start () {
	
	}

	void Update () {
	
	}

    void OnCollisionEnter2D(Collision2D other)
    {
        if (other.gameObject.rigidbody2D != null)
        {
            other.gameObject.rigidbody2D.AddForce(bounceForce);
        }
    }
}

using UnityEngine;

/// <summary>
/// Center of our ship physics model.
/// Allows for arbitrary (controlled) movement of a ship.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class ShipMovement : MonoBehaviour {

    public AudioClip engineThrusterSound;

    public float rotationSpeed = 1;
    private float toTurn;

    public float propulsionForce = 1;
    private float toPropel;

    public float maxVelocity = 10;
    [Range(0, 1)]
    public float damping = 0;

    Transform trail;

    AudioSource _engineAudioSource;

    // Use this for initialization
    void Start()
    {
        AudioSource[] srcs = GetComponents<AudioSource>();
        _engineAudioSource = srcs[1];
        _engineAudioSource.loop = true;
        _engineAudioSource.clip = engineThrusterSound;
        trail = transform.FindChild("Trail");
    }

    // Update is called once per frame
    void Update()
    {
        CheckPropulsionEffects();
    }

    // FixedUpdate is called once per physics update
    void FixedUpdate()
    {
        CheckTurn();
        CheckPropulsion();
        ClampVelocity();
    }

    // Enable effects if ship is propelling itself
    void CheckPropulsionEffects()
    {
        if(toPropel != 0)
        {
            if (!_engineAudioSource.isPlaying)
                _engineAudioSource.Play();
            
			if(trail != null)
				trail.particleSystem.Emit(1);
        }
        else
        {
            _engineAudioSource.Stop();
        }
    }

    // Clamp the ship velocity to maxVelocity (and apply any damping if specified)
    void ClampVelocity()
    {
        // clamp velocity
        if (rigidbody2D.velocity.magnitude > maxVelocity)
        {    
            rigidbody2D.velocity = Vector2.ClampMagnitude(rigidbody2D.velocity, maxVelocity);
        }

        // clamp damping
        if(damping > 0)
        {
            rigidbody2D.velocity = Vector2.ClampMagnitude(rigidbody2D.velocity, rigidbody2D.velocity.magnitude * (1 - damping));
        }
    }

    // Rotate the ship to match our direction per Turn()
    void CheckTurn()
    {
        if(toTurn != 0)
        {
            transform.Rotate(new Vector3(0, 0, toTurn * -rotationSpeed));
            toTurn = 0;
        }
    }

    // Accelerate ship according to velocity per Propulsion()
    void CheckPropulsion()
    {
        if(toPropel != 0)
        {
            rigidbody2D.AddForce(new Vector2(transform.up.x, transform.up.y) * toPropel * propulsionForce);
        }
    }


    ///// PUBLIC INTERFACE ///////

    public void Stop()
    {
        toTurn = 0f;
        toPropel = 0f;
    }

    // Instruct the ship to rotate.
    public void Turn(float turnAmount)
    {
        toTurn = turnAmount;
    }

    // Instruct the ship to accelerate forward.
    public void Propulsion(float propulsionAmount)
    {
        toPropel = propulsionAmount;
    }
}

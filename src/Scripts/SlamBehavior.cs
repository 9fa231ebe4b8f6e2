using UnityEngine;

/// <summary>
/// The behavior of a Ship ramming into another ship: pushes the ramming ship forward,
/// and on impact deals damage to the ship hit, cancels the push and changes the
/// ramming ship's damping until this object is destroyed.
/// </summary>
public class SlamBehavior : MonoBehaviour {
    public float damping = 0.9995f;
    public float impactWearOffTime = .5f;
    public bool disableInput;
    public GameObject speedModifier;

    private ShipMovement ownerMovement;
    private PlayerShipBehavior ownerShip;
    private Animator ownerAnimator;
    private ModifierReceiver ownerModifierList;
    private DamageInteractor dmgInteractor;

    private float speedScale;
    private float origDamping;
    private bool shouldMove;

    // Use this for initialization
    void Start () {
        dmgInteractor = GetComponent<DamageInteractor>();
        dmgInteractor.OnDeath += Impact;

        GameObject objOwner = dmgInteractor.owner;
        ownerMovement = objOwner.GetComponent<ShipMovement>();
        ownerModifierList = objOwner.GetComponent<ModifierReceiver>();
        ModifierApplier modApp = speedModifier.GetComponent<ModifierApplier>();
        ownerModifierList.ApplyModifier(speedModifier);
        speedScale = modApp.modifier.fieldValue;
        ownerShip = objOwner.GetComponent<PlayerShipBehavior>();
        if (disableInput)
        {
            ownerShip.disableInput = true;
        }
        ownerAnimator = objOwner.GetComponent<Animator>();
        origDamping = ownerMovement.damping;
        shouldMove = true;
    }

    void RestoreVelocities()
    {

    }

    void RestoreDamping()
    {
        if (ownerMovement != null)
        {
            ownerMovement.damping = origDamping;
        }
    }

    void RestoreInput()
    {
        ownerShip.disableInput = false;
    }

    // Impact - things happen
    void Impact(GameObject victim, DamageInteractor killedBy)
    {
        shouldMove = false;

        // stop owner from moving
        RestoreVelocities();
        ownerMovement.Propulsion(ownerMovement.propulsionForce * -speedScale);
        ownerMovement.damping = damping;

        // shake owner
        ownerAnimator.Play("Ship-Shake");

        // deal this object's damage to the one that was hit
        killedBy.ResetDamageGraceCounter();
        killedBy.TakeDamage(dmgInteractor, Mathf.RoundToInt(dmgInteractor.damage * dmgInteractor.dealDamageScale));

        // kill collision - so two objects dont fight
        Destroy(gameObject, impactWearOffTime);
    }

    void Update()
    {
        if (shouldMove)
        {
            ownerMovement.Propulsion(ownerMovement.propulsionForce * speedScale);
        }
    }

    void OnDestroy()
    {
        RestoreDamping();
        RestoreInput();
    }
}

using UnityEngine;

[RequireComponent(typeof(PlayerShipBehavior))]
[RequireComponent(typeof(ShipMovement))]
public class AIShipBehavior : MonoBehaviour {

    HardpointBehavior[] hardpoints;
    public float brainUpdateTick = 0.5f;
    private float brainCnt;

    private ShipMovement shipEngine;

    /* Dumb AI can use just propulsion and not worry about complications with turning while moving */
    public float propulsionDistance = 5f;

    /* Take a 20 degree shot */
    public float minimumAngle = 20f;

    /* Minimum change of the target's relative direction before we turn */
    public float turnDeadband = .3f;

    /* Object-relative predictive scale factor. Ships with more agility will lead targets more effectively. */
    public float predictiveScale = .4f;

    private BaseProjectileBehavior primaryProjectile;

    private float prevPosition;

    public bool useSecondary = true;
    public float secondaryDistance = 12f;
    public float secondaryChance = 0.75f;

    private GameObject currentTarget;
    public LayerMask fixedLayers = 1 << LayerMask.NameToLayer("Fixed");
    public float collisionDetectRadius = 8f;
    public float collisionAvoidanceAngle = 80f;

    PlayerShipBehavior playerBehavior;

    // Use this for initialization
    void Start () {
        hardpoints = GetComponentsInChildren<HardpointBehavior>();
        // Start assumes at least one child hardpoint, and that the first one's projectilePrefab
        // has a BaseProjectileBehavior. Its speed and duration set the firing range.
        primaryProjectile = hardpoints[0].projectilePrefab.GetComponent<BaseProjectileBehavior>();
        shipEngine = GetComponent<ShipMovement>();

        playerBehavior = GetComponent<PlayerShipBehavior>();
    }

    private void SelectAndShoot()
    {
        GameObject[] otherPlayers = GameObject.FindGameObjectsWithTag("Player");

        /* Select a target and shoot it */
        currentTarget = null;
        foreach (GameObject go in otherPlayers)
        {
            // The last tagged object that passes wins. Objects without a rigidbody2D are skipped
            // because DoTurn reads the target's velocity.
            if (go != gameObject && go.rigidbody2D != null)
            {
                /* Auto-select the last player in the array as the target for now */
                currentTarget = go;
            }
            
        }

        if (currentTarget == null)
        {
            /* No targets, so don't fire */
            return;
        }

        float angle = Vector2.Angle(currentTarget.transform.position - transform.position, transform.up);
        float distance = Vector2.Distance(transform.position, currentTarget.transform.position);

        /* Figure out how far our bullets will travel */
        float bulletDist = (new Vector3(rigidbody2D.velocity.x, rigidbody2D.velocity.y) + (transform.up * primaryProjectile.speed)).magnitude * primaryProjectile.duration * 1.1f;

        // bulletDist is the length of (own velocity + projectile speed along the nose) times
        // duration, plus 10%. At rest with speed 20 and duration 1 this gives 22.
        if (angle <= minimumAngle)
        {
            /* Fire secondary weapon if available */
            if (useSecondary)
            {
                HardpointBehavior secondaryHardpoint = playerBehavior.secondaryHardpoint;
                if (secondaryHardpoint != null)
                {
                    if (distance <= secondaryDistance)
                    {
                        // The roll happens once per brain tick, so secondaryChance applies per
                        // tick, not per shot.
                        if (Random.Range(0.0f, 1.0f) < secondaryChance)
                        {
                            // The secondary fires only when its fireCounter is exactly 0.
                            if (secondaryHardpoint.fireCounter == 0)
                            {
                                secondaryHardpoint.Fire(this.gameObject);
                            }
                        }
                    }
                }
            }

            if (distance <= bulletDist)
            {
                DoShoot(currentTarget);
            }
        }
    }

    private void DoShoot(GameObject target)
    {
        foreach (HardpointBehavior hb in hardpoints)
        {
            if (hb.hardpointType == HardpointType.Primary)
            {
                hb.Fire(this.gameObject);
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, collisionDetectRadius);
    }

    private bool DoTurn(GameObject target)
    {
        /* Check for collisions */
        Collider2D col = Physics2D.OverlapCircle(transform.position, collisionDetectRadius, fixedLayers);
        if (col != null)
        {
            float angle = Vector2.Angle(col.transform.position - transform.position, transform.up);
            if (angle < collisionAvoidanceAngle)
            {
                /* Try to turn away from the obstacle */
                shipEngine.Turn(Mathf.Sign(Utils.AngleDir(col.transform.position - transform.position, transform.up)));
            }
            // This returns true whenever a fixed collider is inside the radius, even if it lies
            // behind the ship and no turn is made. DoMove then keeps thrusting.
            return true;
        }
        
        if (target != null)
        {
            /* Predict where the target will go */
            Vector3 newPosition = new Vector3(target.rigidbody2D.velocity.x * predictiveScale, target.rigidbody2D.velocity.y * predictiveScale, 0);

            float playerPos = Utils.AngleDir(target.transform.position + newPosition - transform.position, transform.up);
            // prevPosition changes only when a turn is issued. Drift inside the deadband is
            // measured against the last value that caused a turn.
            if (Mathf.Abs(playerPos - prevPosition) > turnDeadband)
            {
                float turnAmt = -Mathf.Sign(playerPos);
                shipEngine.Turn(turnAmt);
                prevPosition = playerPos;
            }
        }

        return false;
    }

    private void DoMove(GameObject target, bool isAvoiding)
    {
        /* Move toward the target, or away from obstacles */
        if ((target != null && Vector3.Distance(target.transform.position, transform.position) >= propulsionDistance) || isAvoiding)
        {
            shipEngine.Propulsion(1);
        }
        else
        {
            shipEngine.Propulsion(0);
        }
    }

    // Update is called once per frame
    void Update ()
    {
        // While input is disabled the brain timer is paused too, so no targeting or firing
        // happens.
        if (playerBehavior.disableInput)
        {
            return;
        }

        /* Think every so often instead of every frame */
        brainCnt -= Time.deltaTime;

        // Steering and thrust run every frame on the target chosen at the last tick. brainCnt
        // starts at 0, so the first frame moves with no target and then picks one.
        bool isAvoiding = DoTurn(currentTarget);

        DoMove(currentTarget, isAvoiding);
        
        if (brainCnt <= 0)
        {
            SelectAndShoot();
            brainCnt = brainUpdateTick;
        }
	}
}

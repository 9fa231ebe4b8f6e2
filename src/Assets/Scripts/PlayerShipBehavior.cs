/*
 * Turns per-player button and axis input into ShipMovement commands and hardpoint fire calls, and
 * keeps the ship GUI and cooldown HUD in step with hitpoints and secondary cooldown. Start finds
 * the hardpoints, subscribes to the DamageInteractor's OnDamage and OnDeath events and spawns the
 * HUD and reticule. Update reads input only while the ship is not disabled, dying or AI-driven,
 * but refreshes the GUI every frame. Death disables control, hides the ship and spawns an
 * explosion, then a 2.5 second coroutine raises OnShipExploded and destroys the object. SetAI
 * swaps control by adding or destroying an AIShipBehavior component.
 */
using UnityEngine;
using System.Collections;

/* Manage input, interface with airframe (ship) phys behavior script */
[RequireComponent(typeof(ShipGUI))]
[RequireComponent(typeof(ShipMovement))]
[RequireComponent(typeof(DamageInteractor))]
public class PlayerShipBehavior : MonoBehaviour {

    /// <summary>
    /// OnShipExploding is raised as soon as the ship dies; OnShipExploded is raised 2.5 seconds
    /// later, just before the object is destroyed. Both pass playerNumber.
    /// </summary>
    public delegate void ShipExploded(int playerNumber);
    public event ShipExploded OnShipExploded;

    public delegate void ShipExploding(int playerNumber);
    public event ShipExploding OnShipExploding;

    #region "Public Members"
    public string playerName;

    public int playerNumber;

    public string propulsionInput;
    public string horizontalInput;

    public ShipGUI shipGui;

    public string primaryFireInput;
    public string secondaryFireInput;

    public GameObject playerReticule;
    public GameObject cooldownHud;
    public GameObject explosionEmitter;

    public Color playerTint = Color.white;

    /// <summary>
    /// Also read by AIShipBehavior.Update, so setting it freezes both human and AI control; Die
    /// sets it to true.
    /// </summary>
    public bool disableInput = false;

    #endregion


    #region "GameObject Components"

    DamageInteractor dmgInteractor;
    ShipMovement shipEngine;
    HardpointBehavior[] hardpoints;
    float origMotorVolume;

    #endregion

    /// <summary>
    /// Left null when the ship has no Secondary hardpoint; AIShipBehavior reads it to decide
    /// whether it can fire a secondary.
    /// </summary>
    [HideInInspector]
    public HardpointBehavior secondaryHardpoint;

    private Animator anim;
    private ModifierReceiver modifierList;

    private Transform trail;
    private SpriteRenderer sprite;

    private GameObject reticule;
    
    private GUIBarBehavior hud;

    /* Used to flag whether the player is currently exploding or not. */
    private bool isDying = false;

    /* Flag whether the ship is controlled by a player or not. */
    private bool isAi = false;

    /* Cache the main camera */
    private CameraController cam;

    void Awake()
    {
        // Index 1 assumes a second AudioSource holding the motor sound, the same one ShipMovement
        // uses as its engine source. The volume is cached here so DisableMotorSound(false) can
        // restore it after zeroing it.
        origMotorVolume = GetComponents<AudioSource>()[1].volume;
    }

    /* Use this for initialization */
    void Start ()
    {
        /* Find our secondary hardpoint */
        hardpoints = GetComponentsInChildren<HardpointBehavior>();

        // If several Secondary hardpoints exist, the last one found wins.
        foreach (HardpointBehavior hpb in hardpoints)
        {
            if (hpb.hardpointType == HardpointType.Secondary)
            {
                secondaryHardpoint = hpb;
            }
        }

        dmgInteractor = GetComponent<DamageInteractor>();
        // DamageInteractor.TakeDamage raises OnDamage before its grace-time and invincibility
        // checks, so Damage runs even for hits that are then ignored.
        dmgInteractor.OnDamage += this.Damage;
        dmgInteractor.OnDeath += Die;

        shipEngine = GetComponent<ShipMovement>();
        anim = GetComponent<Animator>();

        modifierList = GetComponent<ModifierReceiver>();

		// The HUD is a separate object that follows the ship rather than a child of it, so Die has
		// to destroy it explicitly.
		if (cooldownHud)
        {
			GameObject cdhud = (GameObject)Instantiate(cooldownHud, Vector3.zero, Quaternion.identity);
			this.hud = cdhud.GetComponent<GUIBarBehavior>();
			cdhud.GetComponent<FollowBehavior>().followObject = transform;
		}

        if (this.shipGui != null)
        {
            shipGui.SetMaxHitpoints(this.dmgInteractor.maxHitpoints);
           
            // The bar's maximum is rateOfFire truncated to an int, matching the rateOfFire minus
            // fireCounter value UpdateGui writes into it.
            if (secondaryHardpoint != null && hud != null)
            {
                hud.SetMaxValue((int)secondaryHardpoint.rateOfFire);
            }

            modifierList.modifierLayout = shipGui.GetModifierLayout();
            shipGui.SetPlayerName(playerName, playerTint);
        }

        if (playerReticule != null)
        {
            reticule = (GameObject)Instantiate(playerReticule, Vector3.zero, transform.localRotation);
            reticule.transform.parent = transform;
            reticule.transform.localPosition = Vector3.zero;
            reticule.gameObject.layer = gameObject.layer;

            SpriteRenderer reticuleSprite = reticule.GetComponent<SpriteRenderer>();
            // Alpha 0 makes the tinted reticule start invisible.
            reticuleSprite.color = new Color(playerTint.r, playerTint.g, playerTint.b, 0f);
        }

        trail = transform.FindChild("Trail");
        sprite = transform.FindChild("ShipSprite").GetComponent<SpriteRenderer>();

        cam = Camera.main.GetComponent<CameraController>();
    }

    public void EnableHardpoints(HardpointType type, bool enable)
    {
        foreach (HardpointBehavior hpb in hardpoints)
        {
            if (hpb.hardpointType == type)
            {
                hpb.enabled = enable;
            }
        }
    }

    public void SetAI(bool enable)
    {
        // Returning early on an unchanged state keeps repeated calls from adding a second
        // AIShipBehavior or destroying a missing one.
        if (isAi == enable)
        {
            return;
        }

        if (enable)
        {
            gameObject.AddComponent<AIShipBehavior>();
        }
        else
        {
            Destroy(GetComponent<AIShipBehavior>());
        }

        if (shipGui != null)
        {
            shipGui.SetPlayerName(playerName, playerTint);
        }
        
        isAi = enable;
    }

    /* Remove all modifiers and projectile components from the ship. */
    void ClearModifierComponents()
    {
        // Every BaseProjectileBehavior on the ship or any of its children is destroyed as well,
        // not only modifiers.
        modifierList.ClearModifiers();

        CustomModifierBehavior[] allMods = gameObject.GetComponents<CustomModifierBehavior>();
        foreach (CustomModifierBehavior cmb in allMods)
        {
            Destroy(cmb);
        }

        BaseProjectileBehavior[] allProj = gameObject.GetComponentsInChildren<BaseProjectileBehavior>();
        foreach (BaseProjectileBehavior bpb in allProj)
        {
            Destroy(bpb);
        }
    }

    /* Do something when the ship dies */
    public void Die(GameObject victim, DamageInteractor killedBy)
    {
        // These flags stop CheckInput, and UpdateGui pushes the final hitpoints (0 after death) to
        // the GUI before control is torn down.
        disableInput = true;
        isDying = true;
        ClearModifierComponents();
        UpdateGui();

        /* Hide the trail */
        trail.gameObject.SetActive(false);

        // Clearing pending turn and propulsion keeps the last command from being applied in the
        // next physics step.
        shipEngine.Stop();

        rigidbody2D.velocity = new Vector2(0.0f, 0.0f);
        // With the collider off, the wreck takes no further hits during the 2.5 second delay.
        collider2D.enabled = false;
        sprite.gameObject.SetActive(false);

        /* Disable our hardpoints */
        foreach (HardpointBehavior hpb in hardpoints)
        {
            hpb.enabled = false;
            Debug.Log("Disabled hardpoint");
        }

        if (secondaryHardpoint != null)
        {
            secondaryHardpoint.enabled = false;
        }

        /* Kill our reticule and cooldown HUD. */
        if (reticule != null)
        {
            Destroy(reticule.gameObject);
        }

        if (hud != null)
        {
            Destroy(hud.gameObject);
        }

        if (explosionEmitter != null)
        {
            GameObject obj = (GameObject)Instantiate(this.explosionEmitter, transform.position, transform.rotation);
            // The shake length and the explosion's lifetime match the DestructionTimer delay.
            cam.StartShake(2.5f);
            Destroy(obj, 2.5f);
        }

        if (OnShipExploding != null)
        {
            OnShipExploding(this.playerNumber);
        }
        
        // The coroutine keeps running because only child objects are deactivated, not this object.
        StartCoroutine(DestructionTimer(2.5f));
    }

    IEnumerator DestructionTimer(float timer)
    {
        yield return new WaitForSeconds(timer);

        if (OnShipExploded != null)
        {
            OnShipExploded(this.playerNumber);
        }

        Destroy(this.gameObject);
    }

    /* Do something when the ship takes damage */
    private void Damage(DamageInteractor source, int dmg)
    {
        // The threshold uses the raw hit before takeDamageScale: with maxHitpoints 100, a hit of
        // 10 or more plays the shake and a hit of 9 does not.
        if (dmg >= dmgInteractor.maxHitpoints * 0.1f)
        {
            anim.Play("Ship-Shake");
        }
    }

    void UpdateGui()
    {
        if (this.shipGui != null)
        {
            this.shipGui.SetHitpoints(dmgInteractor.hitpoints);

            HardpointBehavior sec = this.secondaryHardpoint;
            if (sec != null)
            {
                // For example rateOfFire 3 and fireCounter 1 give a bar value of 2; the cast
                // truncates any fraction.
                int diff = (int)(sec.rateOfFire - sec.fireCounter);
                
                if (hud != null)
                {
                    hud.SetValue(diff);
                }
            }
        }
    }
	
    void CheckInput()
    {
        /* Check input for each hardpoint */
        foreach (HardpointBehavior hpb in hardpoints)
        {
            if (!hpb.enabled)
            {
                continue;
            }

            if (hpb.hardpointType == HardpointType.Primary)
            {
                // Fire is called every frame the button is held for this playerNumber; a null
                // input name disables that weapon.
                if (primaryFireInput != null && InputManager.GetButton(primaryFireInput, playerNumber))
                {
                    hpb.Fire(this.gameObject);
                }
            }
            else if (hpb.hardpointType == HardpointType.Secondary)
            {
                if (secondaryFireInput != null && InputManager.GetButton(secondaryFireInput, playerNumber))
                {
                    hpb.Fire(this.gameObject);
                }
            }
        }

        /* Ok, interface with the ship and tell it to allzoom */
        bool input = propulsionInput != null ? InputManager.GetButton(propulsionInput, playerNumber) : false;
        if (input)
        {
            shipEngine.Propulsion(1);
        }
        else
        {
            shipEngine.Propulsion(0);
        }

        // ShipMovement applies this at the next FixedUpdate, scaled by -rotationSpeed, then clears
        // it, so turning lasts only while the axis is held.
        float turnInput = horizontalInput != null ? InputManager.GetAxis(horizontalInput, playerNumber) : 0;
        shipEngine.Turn(turnInput);
    }

	// Update is called once per frame
	void Update ()
    {
        if (!disableInput && !isDying && !isAi)
        {
            CheckInput();
        }

        // The GUI refreshes even while input is disabled, dying or AI-controlled, so the displays
        // stay current.
        UpdateGui();
	}

    public void DisableMotorSound(bool disable)
    {
        if (disable)
        {
            // This is the same second AudioSource whose volume Awake cached.
            GetComponents<AudioSource>()[1].volume = 0f;
        }
        else
        {
            GetComponents<AudioSource>()[1].volume = origMotorVolume;
        }
    }
}

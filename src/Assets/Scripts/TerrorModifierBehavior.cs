/*
 * A modifier that takes control away from the player. Start turns off the ship's input and starts
 * an endless coroutine that steers at random with full propulsion. OnDestroy gives input back.
 */
using UnityEngine;
using System.Collections;

public class TerrorModifierBehavior : CustomModifierBehavior {

    public float maxTickDuration = 1f;   //max amount of time per random movement
    public bool clearCooldownOfEnemy = false;

    PlayerShipBehavior player;
    ShipMovement ship;

	void Start ()
    {
        player = GetComponent<PlayerShipBehavior>();
        ship = GetComponent<ShipMovement>();
        // This assumes a PlayerShipBehavior is on the same object; without one, this line throws.
        player.disableInput = true;

        StartCoroutine(RandomMove());
	}

    IEnumerator RandomMove()
    {
        while (true)
        {
            // When the flag is set, fireCounter on the secondary hardpoint is set to its
            // rateOfFire at the start of each random tick.
            if (clearCooldownOfEnemy && player.secondaryHardpoint != null) { player.secondaryHardpoint.fireCounter = player.secondaryHardpoint.rateOfFire; }

            float angle = Random.Range(-1f, 1f);
            // Each tick holds one random turn value in [-1, 1] for a random time of up to
            // maxTickDuration seconds, calling Turn and Propulsion every frame.
            float duration = Random.Range(0f, maxTickDuration);

            while (duration >= 0f)
            {
                ship.Turn(angle);
                ship.Propulsion(1.0f);
                duration -= Time.deltaTime;
                yield return null;
            }            
        }
    }

    //make sure to reset all stuff before going back to normal
    void OnDestroy()
    {
        if ( player != null )
        {
            player.disableInput = false;
        }
    }
}

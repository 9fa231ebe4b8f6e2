/*
 * A timed pickup. It disappears when its lifetime runs out, when its DamageInteractor reports
 * death, or when a Player-tagged object with a ModifierReceiver touches it; that last case first
 * passes modifierPrefab to the receiver.
 */
using UnityEngine;
using System.Collections;

public class PowerupBehavior : MonoBehaviour {

    public float powerupDuration = 8f;
    float duration;
    public GameObject modifierPrefab;

    /// <summary>
    /// Once set, this stops Update from counting down and calling Die a second time.
    /// </summary>
    bool isDying = false;

    void Start () 
    {
        DamageInteractor dmg = GetComponent<DamageInteractor>();
        if (dmg != null)
        {
            dmg.OnDeath += Die;
        }
        duration = powerupDuration;
    }

    void Die(GameObject victim, DamageInteractor killedBy)
    {
        isDying = true;
        // Fadeout destroys the object right away, before its first yield.
        StartCoroutine(Fadeout());
    }

    void Update () {

        if (isDying) { return; }

        duration -= Time.deltaTime;
        if ( duration <= 0f )
        {
            Die(gameObject, null);
        }

    }

    void ApplyModifier(ModifierReceiver receiver)
    {
        if ( receiver == null ) { return; }

        receiver.ApplyModifier(modifierPrefab);
    }

    IEnumerator Fadeout()
    {
        Destroy(gameObject);
        yield return null;
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        ModifierReceiver receiver = collision.gameObject.GetComponent<ModifierReceiver>();

        // Both the tag and the component are required; a ModifierReceiver on an object not tagged
        // Player gets nothing.
        if ( receiver != null && collision.gameObject.CompareTag("Player") )
        {
            ApplyModifier(receiver);
            Die(gameObject, null);
        }
    }


}

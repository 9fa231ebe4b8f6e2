/*
 * Checks each secondary weapon in two-player duels that are driven only by key and wait commands.
 * Each test first calls Duel, which leaves both ships and player 2's damage component in fields
 * for the asserts to read. RightControl is then pressed to fire, and time is advanced with wait
 * commands or Until polling.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/* Each secondary weapon fired by player 1's ship at player 2's, in the example's level */
public class WeaponTests : World
{
    /// <summary>
    /// Set by Duel, so a test must call Duel before using these fields.
    /// </summary>
    PlayerShipBehavior p1, p2;
    DamageInteractor hurt;

    /* Player 1 takes the ship with that index, player 2 the first; the round starts */
    void Duel(int ship, float distance)
    {
        ToLevel(false);
        // Each DownArrow moves player 1's selector down one entry, so the count of presses is the
        // ship index.
        for (int i = 0; i < ship; i++) Play("press DownArrow");
        Play("press Return", "press LeftShift", "wait 4");
        p1 = Ship(1);
        p2 = Ship(2);
        hurt = p2.GetComponent<DamageInteractor>();
        // Puts player 2 that far along player 1's up vector and sets both velocities to zero.
        InFront(p1, p2, distance);
    }

    [Fact]
    public void HomingMissileSeeksAndHitsTheOtherShip()
    {
        Duel(0, 0);
        // This overrides the InFront placement, so the target ends up 7 units along world x.
        p2.transform.position = p1.transform.position + new Vector3(7, 0);
        Play("press RightControl");
        HomingMissileBehavior missile = Object.FindObjectsOfType<HomingMissileBehavior>().Single();
        Assert.Same(p2.transform, missile.targetTransform);
        // Damage can arrive on any frame within 3 seconds, but it must total exactly 3.
        Assert.True(Until(() => hurt.hitpoints == hurt.maxHitpoints - 3, 3f));
    }

    [Fact]
    public void LaserBeamHitsWhatIsInFront()
    {
        Duel(1, 8);
        Play("press RightControl");
        // This is read without a wait, so the beam's damage must land in the same command as the
        // press.
        Assert.Equal(hurt.maxHitpoints - 3, hurt.hitpoints);
        LineRenderer beam = Object.FindObjectsOfType<LineRenderer>().Single();
        // The beam's second point must end within 0.6 units of the target.
        Assert.True(Vector2.Distance(beam.positions[1], p2.transform.position) < 0.6f);
    }

    [Fact]
    public void MineSweepDropsProximityMinesThatBlowUpTheOtherShip()
    {
        Duel(2, 20);
        Vector3 start = p1.transform.position;
        Play("press RightControl", "wait 1.5");
        // The sweep must carry the ship more than 2 units in 1.5 seconds.
        Assert.True(Vector3.Distance(start, p1.transform.position) > 2f);
        ProximityMineBehavior[] mines = Object.FindObjectsOfType<ProximityMineBehavior>();
        Assert.True(mines.Length >= 2);
        p2.transform.position = mines[0].transform.position + new Vector3(0.3f, 0);
        Play("wait 0.1");
        Assert.Equal(hurt.maxHitpoints - 3, hurt.hitpoints);
        // A destroyed Unity Object converts to false, so this checks that the mine removed itself
        // when it blew up.
        Assert.False(mines[0]);
    }

    [Fact]
    public void ShieldMakesTheShipInvincibleForItsDuration()
    {
        Duel(3, 5);
        DamageInteractor own = p1.GetComponent<DamageInteractor>();
        Play("press RightControl");
        Assert.True(own.invincible);
        Assert.False(own.collider2D.enabled);
        Assert.False(p1.GetComponentsInChildren<HardpointBehavior>()[0].enabled);
        // Whatever UpArrow does here, hitpoints must stay full while the ship is invincible.
        Play("press UpArrow");
        Assert.Equal(own.maxHitpoints, own.hitpoints);
        Play("wait 3");
        Assert.False(own.invincible);
        Assert.True(own.collider2D.enabled);
        Assert.True(p1.GetComponentsInChildren<HardpointBehavior>()[0].enabled);
    }

    [Fact]
    public void SlamRamsTheShipAheadAndShakesTheRammer()
    {
        Duel(4, 10);
        ShipMovement engine = p1.GetComponent<ShipMovement>();
        float max = engine.maxVelocity;
        Play("press RightControl");
        Assert.Equal(max * 2, engine.maxVelocity);
        Assert.True(Until(() => hurt.hitpoints <= hurt.maxHitpoints - 4, 2f));
        // The rammer's animator must be in the shake state once the hit has landed.
        Assert.Equal("Ship-Shake", p1.GetComponent<Animator>().state);
        Play("wait 0.5");
        Assert.InRange(Vector3.Distance(p1.transform.position, p2.transform.position), 1f, 3f);
        Play("wait 2");
        Assert.Equal(max, engine.maxVelocity);
    }

    [Fact]
    public void TerrorTakesTheTargetsControlsForAWhile()
    {
        Duel(5, 3);
        // A 10-second modifier is already running on the target, so the check at 107 shows that
        // Terror gives back input when its own effect ends.
        CustomModifierBehavior other = p2.gameObject.AddComponent<CustomModifierBehavior>();
        other.duration = 10f;
        other.StartEffect();
        Play("press RightControl", "wait 0.5");
        Assert.NotNull(p2.GetComponent<TerrorModifierBehavior>());
        Assert.True(p2.disableInput);
        Assert.Equal(hurt.maxHitpoints - 1, hurt.hitpoints);
        // The target keeps moving while its input is off.
        Assert.True(p2.rigidbody2D.velocity.magnitude > 0f);
        Play("wait 3");
        Assert.Null(p2.GetComponent<TerrorModifierBehavior>());
        Assert.False(p2.disableInput);
    }

    [Fact]
    public void CooldownHudFillsAndFiringTooSoonPlaysNotReady()
    {
        Duel(0, 30);
        AudioSource notReady = p1.secondaryHardpoint.audio;
        // The second press comes after 1 second, before the cooldown ends. It must play the
        // not-ready sound and fire no second missile.
        Play("press RightControl", "wait 1", "press RightControl");
        Assert.Equal(1, notReady.plays);
        Assert.Single(Object.FindObjectsOfType<HomingMissileBehavior>());
        // The cooldown HUD is the bar whose FollowBehavior follows player 1.
        GUIBarBehavior hud = Object.FindObjectsOfType<FollowBehavior>().Single(f => f.followObject == p1.transform).GetComponent<GUIBarBehavior>();
        Assert.Equal(1, hud.GetComponentsInChildren<Animator>().Count(a => a.GetBool("filled")));
        Play("wait 1.5");
        // After 2.5 seconds in all, three cells are filled.
        Assert.Equal(3, hud.GetComponentsInChildren<Animator>().Count(a => a.GetBool("filled")));
    }
}

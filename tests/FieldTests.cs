/*
 * Drives the running game through the shared World helpers to check field behaviour: loot from a
 * destroyed asteroid, the asteroid spawner's ring and cap, gravity and force-field pushes, star
 * scattering, title animations, explosions and the sprite animator. Each test sets up a scene with
 * Fight, ToLevel or Program.Start, moves objects or deals damage directly, advances time with Play
 * or Until, then asserts on positions, fields or whether objects still exist. A destroyed Unity
 * object converts to false, which is how Assert.False checks that something was removed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/* Power-ups and modifiers, asteroids, the environment, small parts */
public class FieldTests : World
{
    [Fact]
    public void PowerUpFromAnAsteroidModifiesTheShipAndItsIconFliesToTheGui()
    {
        Fight();
        PlayerShipBehavior p1 = Ship(1);
        AsteroidBehavior rock = null;
        // Waits up to 60 seconds for any asteroid that carries a loot prefab; the lambda stores it
        // in rock as a side effect so the test can use it afterwards.
        Assert.True(Until(() => (rock = Object.FindObjectsOfType<AsteroidBehavior>().FirstOrDefault(a => a.lootPrefab != null)) != null, 60f));
        Vector3 at = rock.transform.position;
        // Ten damage destroys it, and the next lines expect exactly one power-up at the asteroid's
        // former position.
        rock.GetComponent<DamageInteractor>().TakeDamage(p1.GetComponent<DamageInteractor>(), 10);
        Play("wait 0.1");
        PowerupBehavior loot = Object.FindObjectsOfType<PowerupBehavior>().Single(p => p.transform.position == at);
        ComponentModifier mod = loot.modifierPrefab.GetComponent<ModifierApplier>().modifier;
        Component target = p1.GetComponent(mod.component);
        // The field is read by reflection and unboxed as float, so the modifier must target a
        // float field; before is the baseline that both the multiply and the later restore are
        // compared with.
        float before = (float)target.GetType().GetField(mod.fieldName).GetValue(target);

        p1.GetComponent<DamageInteractor>().invincible = true;
        p1.transform.position = loot.transform.position;
        p1.rigidbody2D.velocity = Vector2.zero;
        Play("wait 0.1");
        Assert.False(loot);
        // The modifier multiplies: with before 2 and fieldValue 1.5 the field would read 3.
        Assert.Equal(before * mod.fieldValue, (float)target.GetType().GetField(mod.fieldName).GetValue(target));
        ModifierApplier icon = GameObject.FindGameObjectWithTag("Modifier").GetComponent<ModifierApplier>();
        Play("wait 0.3");
        // The icon first sits at the ship, then must reach the first slot under GUI-Modifiers
        // within two seconds.
        Assert.Equal(p1.transform.position, icon.transform.position);
        Transform slot = GameObject.Find("GUI-Player1").transform.FindChild("GUI-Modifiers").GetChild(0);
        Assert.True(Until(() => icon.transform.position == slot.position, 2f));
        // Killing ship 2 must not remove player 1's icon; only the modifier's duration running out
        // does, as the last two asserts show.
        Ship(2).GetComponent<DamageInteractor>().TakeDamage(p1.GetComponent<DamageInteractor>(), 100);
        Play("wait 0.1");
        Assert.True(icon);
        Play("wait " + mod.duration);
        Assert.Equal(before, (float)target.GetType().GetField(mod.fieldName).GetValue(target));
        Assert.False(icon);
    }

    [Fact]
    public void AsteroidsSpawnOnTheRingUpToTheMaximumDespawnAndExplode()
    {
        ToLevel(true);
        AsteroidSpawnerBehavior field = Object.FindObjectsOfType<AsteroidSpawnerBehavior>().Single();
        var old = GameObject.FindGameObjectsWithTag("Asteroid");
        GameObject first = null;
        // Asteroids already present are excluded so the ring check applies to a freshly spawned
        // one, which must lie within one unit of the spawner's radius.
        Assert.True(Until(() => (first = GameObject.FindGameObjectsWithTag("Asteroid").Except(old).FirstOrDefault()) != null, 10f));
        Assert.InRange(first.transform.position.magnitude, field.radius - 1f, field.radius + 1f);
        int most = 0;
        // The lambda always returns false, so Until runs the full 40 seconds and only samples the
        // peak asteroid count on each step.
        Until(() => { most = Mathf.RoundToInt(Mathf.Max(most, GameObject.FindGameObjectsWithTag("Asteroid").Length)); return false; }, 40f);
        Assert.Equal(field.maxItems, most);

        GameObject[] rocks = GameObject.FindGameObjectsWithTag("Asteroid");
        // One asteroid moved far out to x 100 must despawn, while a second is destroyed by damage
        // from a third and leaves an explosion.
        rocks[0].transform.position = new Vector3(100, 0);
        rocks[1].GetComponent<DamageInteractor>().TakeDamage(rocks[2].GetComponent<DamageInteractor>(), 10);
        Play("wait 0.1");
        Assert.False(rocks[0]);
        Assert.False(rocks[1]);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        // After the two removals the spawner must refill to its cap within 30 seconds.
        Assert.True(Until(() => GameObject.FindGameObjectsWithTag("Asteroid").Length == field.maxItems, 30f));
    }

    [Fact]
    public void GravityPullsForceFieldsPushAndStarsAreScattered()
    {
        ToLevel(true, true);
        GameObject[] stars = GameObject.FindGameObjectsWithTag("Star");
        // Forty stars with more than 30 distinct x positions and depths between 5 and 30 show that
        // they are scattered rather than stacked.
        Assert.Equal(40, stars.Length);
        Assert.True(stars.Select(s => s.transform.position.x).Distinct().Count() > 30);
        Assert.All(stars, s => Assert.InRange(s.transform.position.z, 5f, 30f));

        // Return and four seconds start the round; the AI component is removed so ship 2 stays
        // where the test places it.
        Play("press Return", "wait 4");
        Rigidbody2D ship = Ship(1).rigidbody2D, ai = Ship(2).rigidbody2D;
        Object.Destroy(ai.GetComponent<AIShipBehavior>());
        Transform well = GameObject.Find("Dead Star").transform;
        // Ship 1 starts at rest 6 units below the Dead Star, so the upward velocity half a second
        // later comes from its pull.
        ship.transform.position = well.position + new Vector3(0, -6);
        ship.velocity = Vector2.zero;
        Play("wait 0.5");
        Assert.True(ship.velocity.y > 0.5f);

        // Ship 2 is put 2.2 units below the Force Field and must gain more than 5 upward speed
        // within 0.1 seconds, a push away from it.
        ai.transform.position = GameObject.Find("Force Field").transform.position + new Vector3(0, -2.2f);
        ai.velocity = Vector2.zero;
        Play("wait 0.1");
        Assert.True(ai.velocity.y > 5f);
    }

    [Fact]
    public void TextBlinksArrowPulsesAndExplosionsDestroyThemselves()
    {
        Program.Start();
        TextMesh blink = GameObject.Find("Press Start").GetComponent<TextMesh>();
        Transform arrow = GameObject.Find("Arrow").transform;
        float alpha = blink.color.a, scale = arrow.localScale.x;
        Play("wait 0.2");
        // Both values must change within 0.2 seconds, so the text's alpha and the arrow's scale
        // are animated continuously.
        Assert.NotEqual(alpha, blink.color.a);
        Assert.NotEqual(scale, arrow.localScale.x);

        Fight();
        Ship(1).GetComponent<DamageInteractor>().TakeDamage(Ship(2).GetComponent<DamageInteractor>(), 100);
        Play("wait 0.1");
        GameObject explosion = GameObject.Find("Explosion(Clone)");
        // Explosions are placed at depth -5 and must be gone one second later.
        Assert.Equal(-5f, explosion.transform.position.z);
        Play("wait 1");
        Assert.False(explosion);
    }

    [Fact]
    public void SpriteAnimatorSetsTheSpriteOfTheNamedState()
    {
        GameObject g = new GameObject("Sprite");
        SpriteRenderer sprite = g.AddComponent<SpriteRenderer>();
        SimpleSpriteAnimator anim = g.AddComponent<SimpleSpriteAnimator>();
        Sprite boost = new Sprite();
        anim.sprites = new[] { new SimpleSpriteAnimationState { stateName = "idle" }, new SimpleSpriteAnimationState { stateName = "boost", sprite = boost } };
        // The state is set after one step; the renderer then holds the boost state's sprite, and
        // an unknown state name returns false.
        Host.Step();
        Assert.True(anim.SetAnimationState("boost"));
        Assert.Same(boost, sprite.sprite);
        Assert.False(anim.SetAnimationState("spin"));
    }
}

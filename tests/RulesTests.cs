/*
 * Checks the rules of DamageInteractor, ModifierReceiver, InputManager and CameraController on
 * bare GameObjects built in each test, without loading a level. Damage comes either from physics
 * contact advanced by Host.Run or directly from DealDamage, and each test follows hitpoints
 * through a chain of settings that switch one rule on or off at a time.
 */
using UnityEngine;
using Xunit;

public class RulesTests : World
{
    /// <summary>
    /// Builds a damage component on a new object with hitpoints equal to maxHitpoints and a fixed
    /// damage per hit.
    /// </summary>
    static DamageInteractor Make(string name, int hitpoints, int damage)
    {
        DamageInteractor d = new GameObject(name).AddComponent<DamageInteractor>();
        d.maxHitpoints = d.hitpoints = hitpoints;
        d.damage = damage;
        return d;
    }

    [Fact]
    public void ContactDealsDamageBothWaysAndDeathFires()
    {
        DamageInteractor ship = Make("Ship", 15, 1), rock = Make("Rock", 100, 10);
        foreach (DamageInteractor d in new[] { ship, rock })
        {
            d.gameObject.AddComponent<Rigidbody2D>();
            d.gameObject.AddComponent<CircleCollider2D>();
        }
        rock.transform.position = new Vector3(5, 0);
        // The rock is sent at 60 units a second toward the ship 5 units away, so they collide
        // within the 0.1 seconds run below.
        rock.rigidbody2D.velocity = new Vector2(-60, 0);
        GameObject victim = null;
        DamageInteractor killer = null;
        ship.OnDeath += (v, k) => { victim = v; killer = k; };

        Host.Run(0.1f);
        // Contact trades each side's damage: the ship goes 15 - 10 = 5 and the rock 100 - 1 = 99.
        Assert.Equal(5, ship.hitpoints);
        Assert.Equal(99, rock.hitpoints);

        // Zeroing the grace time lets a direct hit land straight after the collision; 5 - 10 reads
        // 0 rather than -5, and OnDeath passes the victim's object and the killer.
        ship.damageGraceTime = 0f;
        rock.DealDamage(ship);
        Assert.Equal(0, ship.hitpoints);
        Assert.Same(ship.gameObject, victim);
        Assert.Same(rock, killer);
    }

    [Fact]
    public void GraceTimeIgnoresHitsUntilItRunsOutExceptFromItsTag()
    {
        DamageInteractor ship = Make("Ship", 100, 0), gun = Make("Gun", 1, 10), laser = Make("Laser", 1, 10);
        ship.damageGraceTime = 0.5f;
        ship.ignoreGraceTimeFromTag = "Laser";
        laser.tag = "Laser";

        // Within the 0.5-second grace the second gun hit is ignored: 100 - 10 = 90.
        gun.DealDamage(ship);
        gun.DealDamage(ship);
        Assert.Equal(90, ship.hitpoints);
        Host.Run(0.6f);
        // With the grace run out, both laser hits land (90 - 20 = 70) because Laser is the exempt
        // tag, and the gun hit right after still lands (60), so exempt hits open no new grace
        // window.
        laser.DealDamage(ship);
        laser.DealDamage(ship);
        Assert.Equal(70, ship.hitpoints);
        gun.DealDamage(ship);
        Assert.Equal(60, ship.hitpoints);
    }

    [Fact]
    public void InvincibleOwnerAndIgnoredTagsTakeNoDamage()
    {
        DamageInteractor ship = Make("Ship", 100, 0), bullet = Make("Bullet", 1, 10);
        // Three blocked cases in turn: a bullet hitting its owner, a tag the ship ignores and an
        // invincible ship; hitpoints stay at 100.
        bullet.owner = ship.gameObject;
        bullet.DealDamage(ship);
        bullet.owner = null;
        bullet.tag = "Bullet";
        ship.ignoreDamageFromTag = "Bullet";
        bullet.DealDamage(ship);
        ship.ignoreDamageFromTag = null;
        ship.invincible = true;
        bullet.DealDamage(ship);
        Assert.Equal(100, ship.hitpoints);

        ship.invincible = false;
        ship.tag = "Player";
        // ignoreDamageToTag works from the dealer's side: the bullet skips targets tagged Player.
        bullet.ignoreDamageToTag = "Player";
        bullet.DealDamage(ship);
        Assert.Equal(100, ship.hitpoints);
    }

    [Fact]
    public void ScalesMultiplyDamageAndPhysicsScalesWithTheTargetsSpeedAndMass()
    {
        DamageInteractor ship = Make("Ship", 100, 0), rock = Make("Rock", 1, 10);
        // Both scales multiply: 10 × 2 × 0.5 = 10, so 100 becomes 90.
        rock.dealDamageScale = 2f;
        ship.takeDamageScale = 0.5f;
        rock.DealDamage(ship);
        Assert.Equal(90, ship.hitpoints);

        ship.takeDamageScale = 1f;
        rock.dealDamageScale = 1f;
        // With physics scaling the damage is also multiplied by the target's speed and mass: 10 ×
        // 3 × 2 = 60 takes 90 to 30, and at mass 0.5, 10 × 3 × 0.5 = 15 takes 30 to 15.
        rock.scaleCollisionDamageWithPhysics = true;
        Rigidbody2D body = ship.gameObject.AddComponent<Rigidbody2D>();
        body.velocity = new Vector2(3, 0);
        body.mass = 2;
        rock.DealDamage(ship);
        Assert.Equal(30, ship.hitpoints);
        body.mass = 0.5f;
        rock.DealDamage(ship);
        Assert.Equal(15, ship.hitpoints);
    }

    [Fact]
    public void InstaDeathKillsTheProjectileOnImpactButNotOnItsOwner()
    {
        DamageInteractor ship = Make("Ship", 100, 0), other = Make("Other", 100, 0), bullet = Make("Bullet", 100, 1);
        // An insta-death projectile dies on impact but not when it touches its own owner; its 1
        // damage still applies to the other target, 100 to 99.
        bullet.instaDeathOnImpact = true;
        bullet.owner = ship.gameObject;
        int deaths = 0;
        bullet.OnDeath += (v, k) => deaths++;
        bullet.DealDamage(ship);
        Assert.Equal(0, deaths);
        bullet.DealDamage(other);
        Assert.Equal(1, deaths);
        Assert.Equal(99, other.hitpoints);
    }

    [Fact]
    public void ModifiersStackToTheirLimitThenTheFieldReturns()
    {
        ModifierReceiver receiver = new GameObject("Ship").AddComponent<ModifierReceiver>();
        DamageInteractor armor = receiver.gameObject.AddComponent<DamageInteractor>();
        Host.Step();
        // Halves takeDamageScale for one second and stacks at most twice.
        ComponentModifier half = new ComponentModifier
        {
            effectName = "Armor", component = "DamageInteractor", fieldName = "takeDamageScale",
            fieldType = ModifierType.Multiply, fieldValue = 0.5f, duration = 1f, maxEffectStack = 2
        };
        // The third application is refused at the stack limit of 2; after a step the field is 1 ×
        // 0.5 × 0.5 = 0.25.
        Assert.True(receiver.ApplyModifier(half));
        Assert.True(receiver.ApplyModifier(half));
        Assert.False(receiver.ApplyModifier(half));
        Host.Step();
        Assert.Equal(0.25f, armor.takeDamageScale);

        // Once the one-second duration passes, both stacks expire and the field returns to 1.
        Host.Run(1.1f);
        Assert.Equal(1f, armor.takeDamageScale);

        // Switched to Add, the same value adds instead: 1 + 0.5 = 1.5.
        half.fieldType = ModifierType.Add;
        receiver.ApplyModifier(half);
        Host.Step();
        Assert.Equal(1.5f, armor.takeDamageScale);
    }

    [Fact]
    public void InputManagerReadsEachPlayersKeysAndController()
    {
        // A press lasts one step: Return sets player 1's FirePrimary and not player 2's, and on
        // the next step reads as released; holding A gives player 2 a Horizontal of -1 and leaves
        // player 1 at 0.
        Input.Press(KeyCode.Return);
        Input.Hold(KeyCode.A, true);
        Host.Step();
        Assert.True(InputManager.GetButton("FirePrimary", 1));
        Assert.False(InputManager.GetButton("FirePrimary", 2));
        Assert.Equal(-1f, InputManager.GetAxis("Horizontal", 2));
        Assert.Equal(0f, InputManager.GetAxis("Horizontal", 1));
        Host.Step();
        Assert.True(InputManager.GetButtonUp("FirePrimary", 1));
        Assert.False(InputManager.GetButton("FirePrimary", 1));

        // Keyboard and OUYA input feed the same queries: after this step player 2 reads Pause,
        // Back and FireSecondary, and player 1's raw Vertical reads 1.
        Input.Press(KeyCode.Backspace);
        OuyaExampleCommon.Press(1, OuyaSDK.KeyEnum.DPAD_UP);
        OuyaExampleCommon.Press(2, OuyaSDK.KeyEnum.BUTTON_U);
        Host.Step();
        Assert.True(InputManager.GetButton("Pause", 2));
        Assert.True(InputManager.GetButton("Back", 2));
        Assert.Equal(1f, InputManager.GetAxisRaw("Vertical", 1));
        Assert.True(InputManager.GetButton("FireSecondary", 2));
        Assert.False(InputManager.GetButton("FireSecondary", 1));
    }

    [Fact]
    public void CameraWithoutAStarCameraWrapsAndFollowsTheShips()
    {
        GameObject main = new GameObject("Main Camera") { tag = "MainCamera" };
        main.AddComponent<Camera>().orthographicSize = 5f;
        CameraController controller = main.AddComponent<CameraController>();
        controller.topLeft = new GameObject("TopLeft").transform;
        controller.topLeft.position = new Vector3(-10, 10);
        controller.bottomRight = new GameObject("BottomRight").transform;
        controller.bottomRight.position = new Vector3(10, -10);
        // Both bound checks are off and no star camera exists; after one step the ships at x -40,
        // outside the -10 to 10 bounds, must be wrapped inward and the camera's x must match ship
        // 1's.
        controller.checkCameraBounds = controller.checkLevelBounds = false;
        Transform[] ships = { new GameObject("Ship 1") { tag = "Player" }.transform, new GameObject("Ship 2") { tag = "Player" }.transform };
        foreach (Transform ship in ships)
        {
            ship.gameObject.AddComponent<Rigidbody2D>();
            ship.position = new Vector3(-40, 0);
        }
        Host.Step();
        Assert.True(ships[0].position.x > -40f);
        Assert.Equal(ships[0].position.x, main.transform.position.x);
    }
}

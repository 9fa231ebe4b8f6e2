/*
 * Builds the game's scenes and prefabs in code and registers them with Host. Register adds four
 * scenes by name, each as a delegate that creates its objects. Small helpers create named
 * GameObjects, attach and configure components in one call, and pass finished templates to
 * Host.MarkPrefab. The title scene holds the menus, a level selector and a Death Star whose
 * turrets fire at a passing asteroid field. Both levels share one builder, which sets up cameras,
 * a pause menu, per-player ship selectors and HUDs, scoring, spawn points and asteroids with
 * power-up loot, plus gravity hazards in the second level. Shared prefabs are built first and
 * passed down to the objects that use them.
 */
using System;
using UnityEngine;

/// <summary>
/// The scenes and prefabs that Unity's editor held, built in code: objects, names, tags and inspector values
/// only (no game logic). Art is blank; the numbers are this example's own, chosen so that the game plays.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Asteroids are put on this layer, and the Death Star turrets detect it through the mask 1
    /// &lt;&lt; 10 = 1024.
    /// </summary>
    public const int AsteroidLayer = 10;
    /// <summary>
    /// Looked up by name once, when Scenes is first used; GUI objects and the GUI camera are put on
    /// this layer.
    /// </summary>
    static readonly int GUI = LayerMask.NameToLayer("GUI");

    public static void Register()
    {
        // The Loader scene holds only a LevelLoader with levelNumber 1; Program.Start loads scene
        // 0 right after this registration.
        Host.AddScene("Loader", () => Add<LevelLoader>(Obj("Level Loader"), l => l.levelNumber = 1));
        Host.AddScene("Title Screen", Title);
        // Both levels use the same builder; the flag only adds the Gravity Well hazards.
        Host.AddScene("Asteroid Belt", () => Level(false));
        Host.AddScene("Gravity Well", () => Level(true));
    }

    #region Helpers

    /// <summary>
    /// The child takes its parent's layer when it is created, so a parent's layer must be set
    /// before its children are added. Question and the GUI objects in Level follow this order. The
    /// parent is assigned before the position, so x and y are relative to the parent.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, string tag = null)
    {
        GameObject g = new GameObject(name);
        if (tag != null) g.tag = tag;
        if (parent != null)
        {
            g.layer = parent.layer;
            g.transform.parent = parent.transform;
        }
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// The set callback runs right after AddComponent, and the component is returned so that a call
    /// can be chained, as Cam and Item do.
    /// </summary>
    static T Add<T>(GameObject g, Action<T> set = null) where T : Component
    {
        T c = g.AddComponent<T>();
        if (set != null) set(c);
        return c;
    }

    static GameObject Prefab(GameObject g) { return Host.MarkPrefab(g); }

    /// <summary>
    /// Hiding goes through the MeshRenderer's enabled flag, which Program.Show checks. The pause
    /// menu items are created with visible false, so they are not listed until something enables
    /// them.
    /// </summary>
    static TextMesh Text(string name, GameObject parent, string text, float x, float y, bool visible = true)
    {
        GameObject g = Obj(name, parent, x, y);
        Add<MeshRenderer>(g).enabled = visible;
        return Add<TextMesh>(g, t => t.text = text);
    }

    static MenuItemBehavior Item(GameObject menu, string name, string text, float y, GameObject spawn = null,
        SubmenuItemHiding hide = SubmenuItemHiding.None)
    {
        // Each menu item is a visible text that also carries the submenu prefab to spawn and what
        // to hide while that submenu is open.
        return Add<MenuItemBehavior>(Text(name, menu, text, 0, y).gameObject, m => { m.spawnPrefab = spawn; m.hideWhenOpening = hide; });
    }

    static GUIBarBehavior Bar(string name, GameObject parent, float x, float y, int points, GameObject point)
    {
        // All bars are a single row of numberOfPoints copies of the point prefab.
        return Add<GUIBarBehavior>(Obj(name, parent, x, y), b => { b.pointPrefab = point; b.numberOfPoints = points; b.numberOfRows = 1; });
    }

    /// <summary>
    /// The name carries all the picture's meaning, because Program.Show prints sprites as "picture
    /// " plus this name.
    /// </summary>
    static Sprite Picture(string name) { return new Sprite { name = name }; }

    static AudioClip Sound(string name) { return new AudioClip { name = name, length = 0.5f }; }

    /* Cameras at z -10 look at the plane z 0 */
    static Camera Cam(string name, GameObject parent, float x, float y, float size, string tag = null)
    {
        GameObject g = Obj(name, parent, x, y, tag);
        // A root camera sits at z -10, in front of the plane. A child camera gets local z 0, so
        // the Star Camera stays exactly where the Main Camera is.
        g.transform.localPosition = new Vector3(x, y, parent == null ? -10 : 0);
        return Add<Camera>(g, c => c.orthographicSize = size);
    }

    static GameObject BarPoint()
    {
        GameObject p = Obj("Bar Point");
        // The bool set here is kept by the stub Animator's Copy, so every copy of the point also
        // starts filled.
        Add<Animator>(p).SetBool("filled", true); // its controller starts filled
        Add<SpriteRenderer>(Obj("Fill", p));
        return Prefab(p);
    }

    static GameObject Explosion()
    {
        GameObject e = Obj("Explosion");
        Add<ParticleSystem>(e);
        // The explosion removes itself after 1 s.
        Add<SelfDestructBehavior>(e, s => s.timeout = 1f);
        return Prefab(e);
    }

    static GameObject Question(string name, string question, int player)
    {
        // Questions appear at y 95, near the GUI camera at y 100, and take input from the given
        // player only.
        GameObject q = Obj(name, null, 0, 95);
        // The layer is set before the texts are added, so all three children are on the GUI layer
        // too.
        q.layer = GUI;
        Add<MenuInputBehavior>(q, m => { m.autoCreateFromChildren = true; m.playerNumber = player; });
        Add<QuestionMenuBehavior>(q, b => b.isModal = true);
        Text("Question", q, question, 0, 1);
        // The items are built from the children, so the "0 - Yes" and "1 - No" names give the
        // options' order.
        Text("0 - Yes", q, "Yes", 0, 0);
        Text("1 - No", q, "No", 0, -1);
        return Prefab(q);
    }

    #endregion

    #region Title Screen

    static void Title()
    {
        // Built before the scene's other objects so that the turrets and the asteroids share one
        // explosion.
        GameObject point = BarPoint(), explosion = Explosion();
        Cam("Main Camera", null, 0, 0, 6, "MainCamera");

        GameObject jukebox = Obj("Jukebox - Menu", null, 0, 0, "Jukebox");
        // Music starts playing as soon as the title scene is built.
        Add<AudioSource>(jukebox).Play();
        Add<JukeboxBehavior>(jukebox);

        // One selector prefab serves both the 1 Player and the 2 Player item.
        GameObject levelSelector = LevelSelector(point);
        GameObject menu = Obj("Title Menu", null, 0, 0);
        Add<AudioSource>(menu);
        Add<MenuInputBehavior>(menu, m => m.autoCreateFromChildren = true);
        Add<TitleMenuBehavior>(menu);
        // An empty text, which Show skips until something fills it in.
        Text("Version", menu, "", 5, -5);
        // The items run from y 2 down to -3, one unit apart; the arrow at (-3, 2) starts beside
        // the first item. Quit has no submenu.
        Item(menu, "0 - 1Player", "1 Player", 2, levelSelector, SubmenuItemHiding.All);
        Item(menu, "1 - 2Player", "2 Player", 1, levelSelector, SubmenuItemHiding.All);
        Item(menu, "2 - Instructions", "Instructions", 0, Instructions(), SubmenuItemHiding.All);
        Item(menu, "3 - Settings", "Settings", -1, Settings(), SubmenuItemHiding.Items);
        // Credits has no menu behaviour of its own, so the item is told to return on any key.
        Item(menu, "4 - Credits", "Credits", -2, Credits()).returnOnAnyKey = true;
        Item(menu, "5 - Quit", "Quit", -3);

        Add<FontBlinkBehavior>(Text("Press Start", null, "Press Return or O", 0, 4).gameObject);
        GameObject arrow = Obj("Arrow", null, -3, 2);
        Add<SpriteRenderer>(arrow);
        Add<ArrowBehavior>(arrow);

        /* The Death Star guards the asteroid field that flies past it */
        GameObject missile = HomingMissile(explosion);
        // The turrets sit at local x -1.5 and 1.5, which is world x 10.5 and 13.5. The asteroid
        // field is centred on the same x 12 with a spawn radius of 15.
        GameObject deathStar = Obj("Death Star", null, 12, 0);
        for (int i = 0; i < 2; i++)
        {
            GameObject turret = Obj("Turret " + i, deathStar, i == 0 ? -1.5f : 1.5f, 0);
            Add<HardpointBehavior>(turret, h => { h.hardpointType = HardpointType.Primary; h.projectilePrefab = missile; h.rateOfFire = 1.5f; });
            // The turrets detect only layer 10 (mask 1024), so they aim at asteroids and not at
            // ships.
            Add<DefensiveHardpointBehavior>(turret, d => { d.detectionRadius = 7f; d.detectionLayers = 1 << AsteroidLayer; });
        }
        GameObject asteroid = Asteroid(explosion);
        Add<AsteroidSpawnerBehavior>(Obj("Asteroid Field", null, 12, 0), a =>
        {
            a.radius = 15f; a.targetRadius = 0.2f; a.prefabList = new[] { asteroid }; a.lootPrefabs = new GameObject[0];
            a.minSpawnTime = 1f; a.maxSpawnTime = 3f; a.torqueToSpeed = 8f;
        });
    }

    static GameObject LevelSelector(GameObject point)
    {
        GameObject list = Obj("Level List");
        // The level names match the names of the registered level scenes. Size 4 and 6 and
        // hostility 3 and 6 fill part of the 10-point bars below.
        Add<LevelListContainer>(list, l => l.levels = new[]
        {
            new LevelData { levelName = "Asteroid Belt", size = 4, hostility = 3, levelPrefab = Preview("Belt Preview"),
                description = "Rocks drift through the field.\nShoot them for power-ups." },
            new LevelData { levelName = "Gravity Well", size = 6, hostility = 6, levelPrefab = Preview("Well Preview"),
                description = "A dead star pulls at everything.\nMind the force field and the wreck." }
        });
        // The list is marked as a prefab in place; the selector below takes its LevelListContainer
        // directly.
        Prefab(list);

        GameObject sel = Obj("Level Selector");
        Add<MenuInputBehavior>(sel);
        Add<LevelSelectorBehavior>(sel, l => l.levelListPrefab = list.GetComponent<LevelListContainer>());
        // "!LevelName" and "Description" start empty and are meant to be filled per level, so Show
        // lists only "Best of: 3" until then.
        Text("!LevelName", sel, "", 0, 3);
        Text("Description", sel, "", 0, 2);
        Text("BestOf", sel, "Best of: 3", 0, -3);
        Bar("LevelSizeBar", sel, -3, -1, 10, point);
        Bar("LevelHostilityBar", sel, -3, -2, 10, point);
        Obj("SelectorSpot", sel, 4, 0);
        return Prefab(sel);
    }

    static GameObject Preview(string name)
    {
        GameObject p = Obj(name);
        Add<SpriteRenderer>(p);
        return Prefab(p);
    }

    static GameObject Settings()
    {
        GameObject s = Obj("Settings");
        Add<AudioSource>(s);
        Add<MenuInputBehavior>(s, m => m.autoCreateFromChildren = true);
        Add<SettingsMenuBehavior>(s);
        // These texts carry no MenuItemBehavior; with autoCreateFromChildren the menu builds its
        // items from these children.
        Text("1 - Music", s, "Music: On", 0, 1);
        Text("2 - Sfx", s, "Sfx: On", 0, 0);
        Text("3 - Return", s, "Return", 0, -1);
        return Prefab(s);
    }

    static GameObject Instructions()
    {
        GameObject ins = Obj("Instructions");
        Add<InstructionMenuBehavior>(ins, i =>
        {
            // Four pictures: two controller kinds and two keyboard layouts. The sprite names spell
            // out the keys for Show's text view.
            i.spriteForXBOX = Picture("XBOX controller");
            i.spriteForOUYA = Picture("OUYA controller");
            i.spriteForKey1 = Picture("Player 1 keys: arrows, Return, RightControl, Escape");
            i.spriteForKey2 = Picture("Player 2 keys: W A S D, LeftShift, LeftControl, Backspace");
        });
        // One picture slot and one "connect" text per player, left and right of centre.
        Add<SpriteRenderer>(Obj("1 - Controller", ins, -3, 0));
        Add<SpriteRenderer>(Obj("2 - Controller", ins, 3, 0));
        Text("1 - Connect", ins, "Connect controller 1", -3, -2);
        Text("2 - Connect", ins, "Connect controller 2", 3, -2);
        return Prefab(ins);
    }

    static GameObject Credits()
    {
        GameObject c = Obj("Credits");
        Text("Title", c, "Credits", 0, 2);
        Text("Team", c, "Made by the dogfight team", 0, 0);
        Text("Hint", c, "Press any key", 0, -2);
        return Prefab(c);
    }

    #endregion

    #region Levels

    static void Level(bool second)
    {
        // Each level builds its own bar point and explosion prefabs.
        GameObject point = BarPoint(), explosion = Explosion();

        /* Stars first: the camera gathers them when it starts */
        GameObject star = Obj("Star", null, 0, 0, "Star");
        Add<SpriteRenderer>(star);
        Add<StarfieldGenerator>(Obj("Starfield"), s =>
        {
            // The star bounds run from x -40 to 40 and y -25 to 25, the same area as the camera
            // limits TopLeft and BottomRight. The stars lie 5 to 30 units deep.
            s.numStars = 40; s.starPrefabs = new[] { Prefab(star) }; s.bounds = new Rect(-40, -25, 80, 50); s.minDepth = 5; s.maxDepth = 30;
        });

        GameObject topLeft = Obj("TopLeft", null, -40, 25), bottomRight = Obj("BottomRight", null, 40, -25);
        Camera main = Cam("Main Camera", null, 0, 0, 10, "MainCamera");
        Add<CameraController>(main.gameObject, c =>
        {
            // The camera zoom stays between sizes 6 and 25 and starts at size 10.
            c.topLeft = topLeft.transform; c.bottomRight = bottomRight.transform; c.minZoom = 6f; c.maxZoom = 25f; c.smoothZoom = 0.5f;
        });
        Camera stars = Cam("Star Camera", main.gameObject, 0, 0, 10);
        // The child star camera is perspective, so stars at different depths move at different
        // rates as it follows the main camera.
        stars.orthographic = false;
        Add<ZoomFollowBehavior>(stars.gameObject, z => z.zoomFactor = 1f);
        // GUI objects sit around y 95 to 108, far from play, and this camera at y 100 on the GUI
        // layer shows them.
        Cam("GUI-Camera", null, 0, 100, 10).gameObject.layer = GUI;

        GameObject pause = Obj("Pause Menu", null, 0, 100);
        pause.layer = GUI;
        // Pause opens this menu, but only while no object tagged Selector is active; the ship
        // selectors below carry that tag.
        Add<MenuInputBehavior>(pause, m => { m.autoCreateFromChildren = true; m.selectInput = "Pause"; m.disableWhenTagActive = "Selector"; });
        Add<PauseMenuBehavior>(pause);
        Add<AudioSource>(pause);
        string[] items = { "Resume", "Spawn P1", "Spawn P2", "Title", "Quit" };
        // Items "0 - Resume" to "4 - Quit" run from y 2 down to -2 and start hidden.
        for (int i = 0; i < items.Length; i++) Text(i + " - " + items[i], pause, items[i], 0, 2 - i, false);

        // Built once; both players' selectors share the same ship list and weapon prefabs.
        ShipListContainer ships = ShipList(explosion);
        GameObject reticule = Obj("Reticule");
        Add<SpriteRenderer>(reticule);
        Add<ReticuleBehavior>(reticule);
        GameObject hud = Obj("Cooldown HUD");
        // A curved 4-point bar that hides itself when full.
        Add<GUIBarBehavior>(hud, b => { b.pointPrefab = point; b.numberOfPoints = 4; b.curved = 1.2f; b.hideWhenFull = true; });
        Add<FollowBehavior>(hud);
        // The reticule and the HUD are marked as prefabs only after both are configured; each
        // selector takes them as templates for its player.
        Prefab(reticule);
        Prefab(hud);

        for (int p = 1; p <= 2; p++)
        {
            int player = p;
            // Player 1's selector sits at x -8 and player 2's at x 8, both at y 100 under the GUI
            // camera.
            GameObject sel = Obj("ShipSelector-Player" + p, null, p == 1 ? -8 : 8, 100, "Selector");
            sel.layer = GUI;
            Add<MenuInputBehavior>(sel, m => m.playerNumber = player);
            Add<ShipSelectorBehavior>(sel, s =>
            {
                // shipGUIName matches the name of the GUI object created at the end of this
                // iteration.
                s.shipListPrefab = ships; s.shipGUIName = "GUI-Player" + player; s.playerName = "Player " + player; s.playerNumber = player;
                s.verticalInput = "Vertical"; s.horizontalInput = "Horizontal"; s.propulsionInput = "Propulsion";
                s.primaryInput = "FirePrimary"; s.secondaryInput = "FireSecondary";
                s.playerTint = player == 1 ? new Color(0.4f, 0.7f, 1f) : new Color(1f, 0.5f, 0.3f);
                s.playerReticule = reticule; s.cooldownHud = hud;
                // Each player gets a separate Jump In question that reads only that player's
                // input.
                s.jumpInMenuPrefab = Question("Jump In", "Jump in?", player);
            });
            Add<AudioSource>(sel);
            Text("!ShipName", sel, "", 0, 4);
            Text("PlayerName", sel, "Player " + p, 0, 5);
            Text("ShipWPrimary", sel, "", 0, -2);
            Text("ShipWSecondary", sel, "", 0, -3);
            Bar("ShipDamageBar", sel, -2, -4, 6, point);
            Bar("ShipSpeedBar", sel, -2, -5, 6, point);
            Bar("ShipHitpointsBar", sel, -2, -6, 6, point);
            Obj("SelectorSpot", sel, 0, 1);

            // Player 1's HUD sits at x -14 and player 2's at x 6, at y 108.
            GameObject gui = Obj("GUI-Player" + p, null, p == 1 ? -14 : 6, 108);
            gui.layer = GUI;
            Add<ShipGUI>(gui);
            Bar("GUI-Health", gui, 0, 0, 10, point);
            Add<GUIModifierLayoutBehavior>(Obj("GUI-Modifiers", gui, 0, -1));
            Text("GUI-PlayerName", gui, "", 0, 1);
        }

        /* After the selectors: the score waits on them from its start */
        GameObject gm = Obj("GameManager", null, 0, 100);
        gm.layer = GUI;
        Add<ScoreController>(gm, s =>
        {
            // The Play Again question reads player 1's input only.
            s.endGamePrefab = Question("Play Again", "Play again?", 1);
            s.dieMessages = new[] { "Player {0} explodes!", "Player {0} is space dust!" };
        });
        Text("Score", gm, "0 - 0", 0, 9);
        // The message object starts inactive and is not shown until something turns it on.
        Text("Message", gm, "", 0, 4).gameObject.SetActive(false);

        GameObject spawnpoints = Obj("Spawnpoints");
        // Six points on a circle of radius 10, one every 60 degrees; i = 1 gives (5, 8.66).
        for (int i = 0; i < 6; i++)
            Obj("Spawnpoint " + i, spawnpoints, 10 * Mathf.Cos(i * Mathf.PI / 3), 10 * Mathf.Sin(i * Mathf.PI / 3));

        GameObject asteroid = Asteroid(explosion);
        // Speed Up multiplies maxVelocity by 1.5 for 8 s and stacks up to 2 times. Armor halves
        // takeDamageScale for 8 s.
        GameObject[] loot = { PowerUp("Speed Up", Modifier("Speed", "ShipMovement", "maxVelocity", 1.5f, 8f, 2)),
                              PowerUp("Armor", Modifier("Armor", "DamageInteractor", "takeDamageScale", 0.5f, 8f, 1)) };
        Add<AsteroidSpawnerBehavior>(Obj("Asteroid Field"), a =>
        {
            a.radius = 35f; a.targetRadius = 0.3f; a.prefabList = new[] { asteroid }; a.lootPrefabs = loot;
            // Half of the spawned asteroids are meant to carry loot, drawn from the two power-ups.
            a.lootChance = 0.5f; a.torqueToSpeed = 8f; a.minSpawnTime = 2f; a.maxSpawnTime = 6f;
        });

        if (second)
        {
            GameObject well = Obj("Dead Star", null, 18, 12);
            // gravityLayers = 1 is the mask of layer 0 only. The pull has linear falloff out to 10
            // units.
            Add<GravityObject>(well, g => { g.gravityForceType = GravityForceType.Linear; g.gravityLayers = 1; g.gravitySphere = 10f; g.gravityForce = 12f; });
            // The force field sits opposite the dead star, at (-18, -12), and pushes with (0,
            // 600).
            GameObject field = Obj("Force Field", null, -18, -12);
            Add<CircleCollider2D>(field, c => c.radius = 2f);
            Add<ForceFieldBehavior>(field, f => f.bounceForce = new Vector2(0, 600));
            GameObject wreck = Obj("Wreck", null, 0, -18);
            // The wreck is a solid circle on the "Fixed" layer, with no behaviour of its own.
            wreck.layer = LayerMask.NameToLayer("Fixed");
            Add<CircleCollider2D>(wreck, c => c.radius = 2f);
        }
    }

    static GameObject Asteroid(GameObject explosion)
    {
        GameObject a = Obj("Asteroid", null, 0, 0, "Asteroid");
        a.layer = AsteroidLayer;
        Add<Rigidbody2D>(a);
        Add<CircleCollider2D>(a, c => c.radius = 1f);
        // Three hit points; collision damage scales with the physics of the impact.
        Add<DamageInteractor>(a, d => { d.maxHitpoints = d.hitpoints = 3; d.damage = 1; d.scaleCollisionDamageWithPhysics = true; d.bounceForce = 200f; });
        // A deathRadius of 60 is well beyond both levels' spawn radius of 35.
        Add<AsteroidBehavior>(a, b => { b.explosionPrefab = explosion; b.deathRadius = 60f; });
        return Prefab(a);
    }

    /// <summary>
    /// The modifier multiplies the named field unless another type is given. The behavior string is
    /// passed on only as a name.
    /// </summary>
    static GameObject Modifier(string effect, string component, string field, float value, float duration, int stack,
        string behavior = null, ModifierType type = ModifierType.Multiply)
    {
        GameObject m = Obj(effect + " Modifier", null, 0, 0, "Modifier");
        Add<SpriteRenderer>(m);
        /* The icon fades in on its ship; the clip's event at its end sends it to the GUI slot */
        AnimationClip fadeIn = new AnimationClip
        {
            name = "Fade In", length = 0.5f, events = new[] { new AnimationEvent { time = 0.5f, functionName = "EndAnimation" } }
        };
        AnimationClip fadeOut = new AnimationClip { name = "Fade Out", length = 0.5f };
        // Both clips go into the stub Animator. Playing "Fade In" queues EndAnimation for 0.5 s
        // after the start, the clip's full length, and it fires only if that state is still
        // playing.
        Add<Animator>(m, a => a.clips = new[] { fadeIn, fadeOut });
        Add<ModifierApplier>(m, a =>
        {
            a.modifierBehavior = behavior;
            a.fadeInAnimation = fadeIn;
            a.fadeOutAnimation = fadeOut;
            a.modifier = new ComponentModifier
            {
                effectName = effect, component = component, fieldName = field, fieldType = type, fieldValue = value,
                duration = duration, maxEffectStack = stack
            };
        });
        return Prefab(m);
    }

    static GameObject PowerUp(string name, GameObject modifier)
    {
        GameObject p = Obj(name);
        // The trigger collider lets ships pass through the power-up. It is invincible, and the
        // modifier it hands out lasts 8 s while the power-up itself lasts 15 s.
        Add<CircleCollider2D>(p, c => { c.radius = 0.8f; c.isTrigger = true; });
        Add<DamageInteractor>(p, d => { d.maxHitpoints = d.hitpoints = 1; d.invincible = true; });
        Add<PowerupBehavior>(p, b => { b.modifierPrefab = modifier; b.powerupDuration = 15f; });
        return Prefab(p);
    }

    static GameObject Trail(GameObject parent, string name, float y)
    {
        // Trails are children of their parent and are not prefabs themselves.
        GameObject t = Obj(name, parent, 0, y);
        Add<ParticleSystem>(t);
        return t;
    }

    /* A projectile with its damage; owner is set by the hardpoint that fires it */
    static GameObject Projectile(string name, int damage, bool instaDeath, float radius = 0, bool trigger = false, bool body = true)
    {
        GameObject p = Obj(name);
        // A mass of 1/60, about 0.017, so hits push ships only a little. With body false there is
        // no Rigidbody2D; with radius 0 there is no collider.
        if (body) Add<Rigidbody2D>(p, r => r.mass = 1f / 60f);
        if (radius > 0) Add<CircleCollider2D>(p, c => { c.radius = radius; c.isTrigger = trigger; });
        // Projectiles get 100 hit points by default; the bullet lowers this to 1 afterwards.
        Add<DamageInteractor>(p, d => { d.maxHitpoints = d.hitpoints = 100; d.damage = damage; d.instaDeathOnImpact = instaDeath; });
        return p;
    }

    static GameObject HomingMissile(GameObject explosion)
    {
        // Damage 3, destroyed on impact, collider radius 0.2. Turrets and the Hornet ship each
        // build a separate missile prefab from this.
        GameObject m = Projectile("Homing Missile", 3, true, 0.2f);
        Add<HomingMissileBehavior>(m, h => { h.speed = 9f; h.duration = 4f; h.TurnRateFactor = 3f; h.ExplosionEmitter = explosion; });
        Trail(m, "SmokeTrail", -0.3f);
        return Prefab(m);
    }

    static ShipListContainer ShipList(GameObject explosion)
    {
        GameObject bullet = Projectile("Bullet", 1, true, 0.15f);
        // The Bullet tag makes bullets appear in Program.Show.
        bullet.tag = "Bullet";
        bullet.GetComponent<DamageInteractor>().hitpoints = 1;
        Add<BulletBehavior>(bullet, b => { b.speed = 20f; b.duration = 1.2f; b.ExplosionEmitter = explosion; });
        Trail(bullet, "SmokeTrail", -0.2f);
        Prefab(bullet);

        // The laser has no body and no collider; its line renderer draws a beam 15 units long.
        GameObject laser = Projectile("Laser", 3, false, 0, false, false);
        Add<LineRenderer>(laser);
        Add<AudioSource>(laser);
        Add<LaserBeamBehavior>(laser, l => { l.range = 15f; l.beamDuration = 0.2f; l.duration = 0.5f; l.fireSound = Sound("Laser"); l.ExplosionEmitter = explosion; });

        GameObject mine = Projectile("Proximity Mine", 3, true, 1f, true);
        Add<ProximityMineBehavior>(mine, b => { b.duration = 10f; b.ExplosionEmitter = explosion; });
        GameObject sweep = Projectile("Mine Sweep", 0, false, 0, false, false);
        Add<ParticleSystem>(sweep);
        // The sweep drops a copy of the mine prefab every 0.5 s over its 2 s life.
        Add<SweepBehavior>(sweep, s => { s.duration = 2f; s.mineTick = 0.5f; s.minePrefab = Prefab(mine); });

        GameObject shield = Projectile("Shield", 2, false, 1.6f, false, false);
        // Invincible, so the shield is not used up by what hits it, and it pushes away with force
        // 400.
        shield.GetComponent<DamageInteractor>().invincible = true;
        shield.GetComponent<DamageInteractor>().bounceForce = 400f;
        Add<ShieldBehavior>(shield, s => s.duration = 3f);

        GameObject slam = Projectile("Slam", 4, true, 0.8f);
        Add<BaseProjectileBehavior>(slam, b => { b.speed = 1f; b.duration = 1.5f; });
        // While the slam lasts, the ship's maxVelocity is doubled for 1.5 s, the same time as the
        // projectile's duration and self-destruct timeout.
        Add<SlamBehavior>(slam, s => { s.speedModifier = Modifier("Slam", "ShipMovement", "maxVelocity", 2f, 1.5f, 1); s.damping = 0.9f; });
        Add<SelfDestructBehavior>(slam, s => { s.timeout = 1.5f; s.displaceZ = 0f; });

        GameObject terror = Projectile("Terror", 1, false, 0, false, false);
        terror.GetComponent<DamageInteractor>().applyModifierPrefab =
            Modifier("Terror", "ShipMovement", "rotationSpeed", 1f, 3f, 1, "TerrorModifierBehavior");
        Add<TerrorBehavior>(terror, t => { t.speed = 8f; t.duration = 1.5f; t.attachToShip = true; t.ExplosionEmitter = explosion; });

        // Each cell is boxed, and unboxing needs the exact type: the int columns must be int
        // literals and the last column a float with f, or the casts below throw.
        object[,] list =
        {
            // name, secondary, description, damage, speed, hitpoints, primary burst, secondary at
            { "Hornet", HomingMissile(explosion), "Homing missile", 3, 4, 3, 1, 1f },
            { "Lancer", Prefab(laser), "Laser beam", 4, 3, 3, 1, 1f },
            { "Sower", Prefab(sweep), "Mine sweep", 2, 5, 3, 1, -0.9f },
            { "Turtle", Prefab(shield), "Shield", 2, 2, 6, 1, 1f },
            { "Ram", Prefab(slam), "Slam", 5, 5, 4, 1, 1f },
            { "Banshee", Prefab(terror), "Terror", 2, 4, 4, 3, 1f },
        };
        GameObject container = Obj("Ship List");
        ShipData[] ships = new ShipData[list.GetLength(0)];
        for (int i = 0; i < ships.Length; i++)
        {
            // Speed and hitpoints are read once because each is used twice, on the card and on the
            // ship.
            int speed = (int)list[i, 4], hitpoints = (int)list[i, 5];
            ships[i] = new ShipData
            {
                shipName = (string)list[i, 0], damage = (int)list[i, 3], agility = 3, speed = speed, hitpoints = hitpoints,
                primaryDesc = (int)list[i, 6] > 1 ? "Burst cannon" : "Cannon", secondaryDesc = (string)list[i, 2],
                shipPrefab = Ship((string)list[i, 0], bullet, (GameObject)list[i, 1], (float)list[i, 7], (int)list[i, 6],
                    explosion, hitpoints * 2, 4 + speed)
            };
        }
        return Add<ShipListContainer>(Prefab(container), c => c.ships = ships);
    }

    static GameObject Ship(string name, GameObject bullet, GameObject secondary, float secondaryAt, int burst,
        GameObject explosion, int hitpoints, float maxVelocity)
    {
        GameObject s = Obj(name, null, 0, 0, "Player");
        Add<Rigidbody2D>(s);
        Add<CircleCollider2D>(s, c => c.radius = 0.5f);
        // After a hit, the ship takes no further damage for 0.2 s.
        Add<DamageInteractor>(s, d => { d.maxHitpoints = d.hitpoints = hitpoints; d.damage = 1; d.damageGraceTime = 0.2f; });
        Add<ModifierReceiver>(s);
        Add<ShipMovement>(s, m => { m.rotationSpeed = 4f; m.propulsionForce = 12f; m.maxVelocity = maxVelocity; m.damping = 0.005f; });
        Add<PlayerShipBehavior>(s, p => p.explosionEmitter = explosion);
        Add<Animator>(s);
        // The ship gets two AudioSources.
        Add<AudioSource>(s);
        Add<AudioSource>(s);
        Trail(s, "Trail", -0.6f);
        Add<SpriteRenderer>(Obj("ShipSprite", s));

        GameObject primary = Obj("Primary Hardpoint", s, 0, 0.8f);
        Add<HardpointBehavior>(primary, h =>
        {
            // The primary fires every 0.3 s, in bursts of burst shots spaced 0.08 s apart.
            h.hardpointType = HardpointType.Primary; h.projectilePrefab = bullet; h.rateOfFire = 0.3f; h.burst = burst; h.burstRate = 0.08f;
        });
        // The muzzle light starts switched off, at intensity 0.
        Add<Light>(Obj("Light", primary), l => l.intensity = 0f);

        GameObject second = Obj("Secondary Hardpoint", s, 0, secondaryAt);
        Add<AudioSource>(second);
        Add<HardpointBehavior>(second, h =>
        {
            // The secondary fires every 4 s and plays "Not ready" when pressed too early.
            h.hardpointType = HardpointType.Secondary; h.projectilePrefab = secondary; h.rateOfFire = 4f; h.WeaponNotReady = Sound("Not ready");
        });
        return Prefab(s);
    }

    #endregion
}

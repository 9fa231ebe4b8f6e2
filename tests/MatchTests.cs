/*
 * Plays whole matches through keyboard and OUYA input: ship selection, the round countdown,
 * flight, firing, damage display, scoring, the pause menu, AI pilots and jumping in. Screen
 * renders the current view through Program.Show, and tests look for entries of the form text "..."
 * in it to tell which labels are visible. Most tests start from Fight or ToLevel, drive keys with
 * Play, then read ship components, Time.timeScale or the loaded scene. Time.timeScale reads 0
 * while the game is paused or counting down and 1 during play.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/* A match in the example's levels */
public class MatchTests : World
{
    /// <summary>
    /// Rebuilt on every read, so a check made after Play sees the screen as it is at that moment.
    /// </summary>
    static string Screen { get { return Program.Show(); } }

    [Fact]
    public void ShipSelectorBrowsesTogglesAiAndSpawnsBetweenTheDistances()
    {
        ToLevel(false);
        // DownArrow browses ship 1's selector to the Lancer with its laser beam; LeftArrow toggles
        // the slot to AI and RightArrow turns that off again, as the null AI check below expects,
        // before Return and LeftShift confirm both players.
        Play("press DownArrow");
        Assert.Contains("text \"Lancer\"", Screen);
        Assert.Contains("text \"Laser beam\"", Screen);
        Play("press LeftArrow");
        Assert.Contains("text \"AI\"", Screen);
        Play("press RightArrow", "press Return", "press LeftShift");
        PlayerShipBehavior p1 = Ship(1), p2 = Ship(2);
        Assert.Equal("Laser", p1.secondaryHardpoint.projectilePrefab.name);
        Assert.Null(p1.GetComponent<AIShipBehavior>());
        Transform spawns = GameObject.Find("Spawnpoints").transform;
        // Ship 1 must spawn on one of the Spawnpoints children, and the two ships must end up
        // between 8 and 15 units apart.
        Assert.Contains(spawns.Cast<Transform>(), t => t.position == p1.transform.position);
        float d = Vector3.Distance(p1.transform.position, p2.transform.position);
        Assert.InRange(d, 8f, 15f);
    }

    [Fact]
    public void OnePlayerGivesPlayerTwoARandomAiShipAtOnce()
    {
        ToLevel(true);
        // With one player, player 2 is an AI from the start with the "AI - Press Fire!" label,
        // while ship 1 does not exist yet.
        Assert.NotNull(Ship(2).GetComponent<AIShipBehavior>());
        Assert.Contains("text \"AI - Press Fire!\"", Screen);
        Assert.Null(Ship(1));
    }

    [Fact]
    public void RoundStartCountsDownPausedThenShipsTakeInput()
    {
        ToLevel(false);
        Play("press Return", "press LeftShift");
        // The countdown runs while timeScale is 0; the name label above ship 1 shows during
        // "Ready?" and is gone by "Set!", and play resumes after "Engage!" with input enabled on
        // both ships.
        Assert.True(Until(() => Screen.Contains("text \"Ready?\""), 2f));
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Ship(1).transform.FindChild("GUI-PlayerName"));
        Assert.True(Until(() => Screen.Contains("text \"Set!\""), 2f));
        Assert.Null(Ship(1).transform.FindChild("GUI-PlayerName"));
        Assert.True(Until(() => Screen.Contains("text \"Engage!\""), 2f));
        Assert.True(Until(() => Time.timeScale == 1f, 2f));
        Assert.False(Ship(1).disableInput);
        Assert.False(Ship(2).disableInput);
    }

    [Fact]
    public void FlightThrustsTurnsClampsAndTheCameraFollows()
    {
        Fight();
        PlayerShipBehavior p1 = Ship(1), p2 = Ship(2);
        p1.GetComponent<DamageInteractor>().invincible = true;
        // An extra Player-tagged body with no ship component; the camera assertion below still
        // expects the midpoint of the two real ships.
        new GameObject("Third") { tag = "Player" }.AddComponent<Rigidbody2D>();
        Vector3 start = p1.transform.position, up = p1.transform.up;
        // Holding UpArrow for a second must carry the ship more than a unit along its starting
        // heading, play its second audio source and emit trail particles.
        Play("down UpArrow", "wait 1");
        Assert.True(Vector2.Dot(p1.transform.position - start, up) > 1f);
        Assert.True(p1.GetComponents<AudioSource>()[1].isPlaying);
        Assert.True(p1.transform.FindChild("Trail").particleSystem.emitted > 0);
        Play("wait 2");
        // After three seconds of thrust the speed may exceed maxVelocity by at most 0.25.
        Assert.True(p1.rigidbody2D.velocity.magnitude <= p1.GetComponent<ShipMovement>().maxVelocity + 0.25f);
        // Releasing thrust and turning right for half a second must rotate the heading by more
        // than 30 degrees and silence the thrust sound.
        Play("up UpArrow", "down RightArrow", "wait 0.5", "up RightArrow", "wait 0.1");
        Assert.True(Vector2.Angle(up, p1.transform.up) > 30f);
        Assert.False(p1.GetComponents<AudioSource>()[1].isPlaying);

        Vector3 mid = (p1.transform.position + p2.transform.position) / 2;
        Assert.True(Vector2.Distance(Camera.main.transform.position, mid) < 1f);
        FollowBehavior hud = Object.FindObjectsOfType<FollowBehavior>().Single(f => f.followObject == p1.transform);
        Assert.Equal((Vector2)p1.transform.position, (Vector2)hud.transform.position);

        SpriteRenderer reticule = p1.GetComponentInChildren<ReticuleBehavior>().GetComponent<SpriteRenderer>();
        // The reticule starts fully transparent; after three seconds at the fade speed set below,
        // its alpha must settle between 0.59 and 0.61.
        Assert.Equal(0f, reticule.color.a);
        reticule.GetComponent<ReticuleBehavior>().fadeSpeed = 0.34f; // its steps don't land on the target
        // At 34 units apart the ships force the camera to zoom out past size 18.
        p1.transform.position = new Vector3(-17, 0);
        p2.transform.position = new Vector3(17, 0);
        p1.rigidbody2D.velocity = p2.rigidbody2D.velocity = Vector2.zero;
        Play("wait 3");
        Assert.True(Camera.main.orthographicSize > 18f);
        Assert.InRange(reticule.color.a, 0.59f, 0.61f);
        /* The star camera keeps its 60 degrees at the main camera's first size, 10 */
        Assert.InRange(GameObject.Find("Star Camera").camera.fieldOfView - Camera.main.orthographicSize, 49.5f, 50.5f);
    }

    [Fact]
    public void PrimaryFireShootsAtItsRateFlashesAndHits()
    {
        Fight();
        PlayerShipBehavior p1 = Ship(1), p2 = Ship(2);
        InFront(p1, p2, 6f);
        // One press plus one Step already flashes the ship's light above intensity 2 and spawns
        // exactly one bullet.
        Input.Press(KeyCode.Return);
        Host.Step();
        Assert.True(p1.GetComponentInChildren<Light>().intensity > 2f);
        Assert.Single(GameObject.FindGameObjectsWithTag("Bullet"));
        // Bullets are gathered into a set on each frame because they can leave or be destroyed
        // within the second; the set counts each distinct bullet once, and 4 to 5 over the hold
        // reflects the fire rate.
        var fired = new System.Collections.Generic.HashSet<GameObject>();
        Play("down Return");
        Until(() => { fired.UnionWith(GameObject.FindGameObjectsWithTag("Bullet")); return false; }, 1f);
        Play("up Return", "wait 0.5");
        Assert.InRange(fired.Count, 4, 5);
        // The shots from 6 units must bring ship 2 below 6 hitpoints and leave an explosion.
        Assert.True(p2.GetComponent<DamageInteractor>().hitpoints < 6);
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
    }

    [Fact]
    public void AHeavyHitShakesTheShipAndTheHealthBarFollowsHitpoints()
    {
        Fight();
        PlayerShipBehavior p1 = Ship(1), p2 = Ship(2);
        InFront(p2, p1, 4f);
        // The LeftShift shot must leave ship 1 with 5 hitpoints and the Ship-Shake state, with 5
        // of the 6 health cells filled.
        Play("press LeftShift", "wait 0.5");
        Assert.Equal(5, p1.GetComponent<DamageInteractor>().hitpoints);
        Assert.Equal("Ship-Shake", p1.GetComponent<Animator>().state);
        Animator[] health = GameObject.Find("GUI-Player1").transform.FindChild("GUI-Health").GetComponentsInChildren<Animator>();
        Assert.Equal(6, health.Length);
        Assert.Equal(5, health.Count(a => a.GetBool("filled")));

        /* Points that don't fill the last row */
        GUIBarBehavior bar = health[0].transform.parent.GetComponent<GUIBarBehavior>();
        // Two rows and a maximum of 5 rebuild the bar with 5 cells, so the second row is only
        // partly filled; 3 hitpoints must show as 3 filled cells.
        bar.numberOfRows = 2;
        GameObject.Find("GUI-Player1").GetComponent<ShipGUI>().SetMaxHitpoints(5);
        p1.GetComponent<DamageInteractor>().hitpoints = 3;
        Play("wait 0.1");
        health = bar.GetComponentsInChildren<Animator>();
        Assert.Equal(5, health.Length);
        Assert.Equal(3, health.Count(a => a.GetBool("filled")));
    }

    [Fact]
    public void DeathScoresRespawnsAndBestOfEndsWithPlayAgain()
    {
        Fight();
        DamageInteractor p2 = Ship(2).GetComponent<DamageInteractor>();
        // Killing ship 1 shows the kill announcement at once, then after 2.5 more seconds the
        // score 0 - 1 and the ship selector with the Hornet for the next round.
        Ship(1).GetComponent<DamageInteractor>().TakeDamage(p2, 100);
        Play("wait 0.5");
        Assert.Contains("text \"Player 1 ", Screen);
        Play("wait 2.5");
        Assert.Contains("text \"0 - 1\"", Screen);
        Assert.Contains("text \"Hornet\"", Screen);

        // Return and four seconds start the second round; a second kill of ship 1 ends the match
        // with the winner text and then the play-again prompt.
        Play("press Return", "wait 4");
        Ship(1).GetComponent<DamageInteractor>().TakeDamage(Ship(2).GetComponent<DamageInteractor>(), 100);
        Assert.True(Until(() => Screen.Contains("text \"Player 2 wins!\""), 5f));
        Assert.True(Until(() => Screen.Contains("text \"Play again?\""), 10f));
        // Accepting play-again reloads the same level with the score reset and time running.
        Play("wait 0.3", "press Return", "wait 0.5");
        Assert.Equal("Asteroid Belt", Host.SceneNames[Application.loadedLevel]);
        Assert.Contains("text \"0 - 0\"", Screen);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseMenuPausesOnlyInPlayAndItsItemsWork()
    {
        ToLevel(false);
        // Escape on the ship selector must not pause.
        Play("press Escape");
        Assert.Equal(1f, Time.timeScale);
        // The first Escape lands during the countdown; four seconds later the round is running,
        // and Escape opens the pause menu with Resume highlighted and time stopped.
        Play("press Return", "press LeftShift", "wait 0.5", "press Escape");
        Play("wait 4", "press Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("text \"> Resume <\"", Screen);
        Play("press Return");
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("Resume", Screen);

        // The third pause item must lead to the score 1 - 0 and back to the ship selector.
        Play("press Escape", "press DownArrow", "press DownArrow", "press Return", "wait 3");
        Assert.Contains("text \"1 - 0\"", Screen);
        Assert.Contains("text \"Hornet\"", Screen);
        // The OUYA menu button pauses like Escape; Return resumes, the OUYA pause event pauses
        // again, and the item four steps down sets Host.quit.
        Play("press LeftShift", "wait 4", "button 1 BUTTON_MENU");
        Assert.Equal(0f, Time.timeScale);
        Play("press Return", "ouya-pause");
        Assert.Equal(0f, Time.timeScale);
        Play("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return");
        Assert.True(Host.quit);
    }

    [Fact]
    public void PauseMenuTitleGoesBackToTheTitle()
    {
        Fight();
        // From a fight, the fourth pause item must load the Title Screen and leave time running.
        Play("press Escape", "press DownArrow", "press DownArrow", "press DownArrow", "press Return", "wait 0.3");
        Assert.Equal("Title Screen", Host.SceneNames[Application.loadedLevel]);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void AiPilotTurnsTowardItsTargetThrustsAndFires()
    {
        ToLevel(true);
        Play("press Return", "wait 4");
        PlayerShipBehavior p1 = Ship(1), ai = Ship(2);
        p1.GetComponent<DamageInteractor>().invincible = true;
        // Waits up to 10 seconds for any DamageInteractor owned by the AI ship, meaning it has
        // fired; ship 1 is made invincible first.
        Assert.True(Until(() => Object.FindObjectsOfType<DamageInteractor>().Any(d => d.owner == ai.gameObject), 10f));
        Assert.True(ai.rigidbody2D.velocity.magnitude > 0.5f);
        Host.Run(3f);
        // After three more seconds the AI must face within 60 degrees of ship 1, and once placed 3
        // units away it must slow below 0.5 within half a second.
        Assert.True(Vector2.Angle(p1.transform.position - ai.transform.position, ai.transform.up) < 60f);
        InFront(ai, p1, 3f);
        Host.Run(0.5f);
        Assert.True(ai.rigidbody2D.velocity.magnitude < 0.5f);
    }

    [Fact]
    public void AiPilotTurnsAwayFromFixedObstacles()
    {
        ToLevel(true, true);
        Play("press Return", "wait 4");
        PlayerShipBehavior ai = Ship(2);
        Transform wreck = GameObject.Find("Wreck").transform;
        // Six units above the Wreck and turned 170 degrees, the ship faces nearly toward it;
        // within half a second the angle between its heading and the wreck must grow by more than
        // 20 degrees.
        ai.transform.position = wreck.position + new Vector3(0, 6);
        ai.transform.rotation = Quaternion.Euler(0, 0, 170);
        ai.rigidbody2D.velocity = Vector2.zero;
        float before = Vector2.Angle(wreck.position - ai.transform.position, ai.transform.up);
        Host.Run(0.5f);
        Assert.True(Vector2.Angle(wreck.position - ai.transform.position, ai.transform.up) > before + 20f);
    }

    [Fact]
    public void JumpInGivesThePlayerTheAiShip()
    {
        ToLevel(true);
        Play("press Return", "wait 4", "press LeftShift");
        // LeftShift during an AI round pauses with "Jump in?"; a second LeftShift resumes with the
        // AI removed and the label Player 2, after which W moves ship 2.
        Assert.Contains("text \"Jump in?\"", Screen);
        Assert.Equal(0f, Time.timeScale);
        Play("press LeftShift", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Ship(2).GetComponent<AIShipBehavior>());
        Assert.Contains("text \"Player 2\"", Screen);
        Vector3 start = Ship(2).transform.position;
        Play("down W", "wait 0.5");
        Assert.True(Vector3.Distance(start, Ship(2).transform.position) > 0.2f);
    }

    [Fact]
    public void OuyaControllersDriveMenusAndShips()
    {
        Program.Start();
        // DPAD_DOWN and the left stick's Y axis move the title highlight down, and an axis value
        // of -1 moves it up.
        Play("button 1 DPAD_DOWN");
        Assert.Contains("text \"> 2 Player <\"", Screen);
        Play("button 1 AXIS_LS_Y");
        Assert.Contains("text \"> Instructions <\"", Screen);
        Play("button 1 AXIS_LS_Y -1");
        Assert.Contains("text \"> 2 Player <\"", Screen);
        // BUTTON_O on controller 1 walks through the title and selection screens, controller 2
        // confirms its ship, and four seconds later the round runs; R1 then moves ship 2 and O
        // fires.
        Play("button 1 BUTTON_O", "wait 0.3", "button 1 BUTTON_O", "wait 0.5", "button 1 BUTTON_O", "button 2 BUTTON_O", "wait 4");
        PlayerShipBehavior p2 = Ship(2);
        Assert.NotNull(p2);
        Play("button 2 BUTTON_R1", "button 2 BUTTON_O");
        Assert.True(p2.rigidbody2D.velocity.magnitude > 0f);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Bullet"));
    }
}

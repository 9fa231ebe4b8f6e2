/*
 * Starts the game at the title screen and walks its menu with keys and OUYA input, checking
 * highlight markers, sounds, the camera slide, stored PlayerPrefs and what each item opens: level
 * selection, settings, instructions, credits and quit. The highlighted item is shown as "> name <"
 * in the screen text. The settings test calls Program.Start twice, and settings made on the first
 * run must still hold on the second.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/* The start, the title menu and what it opens */
public class TitleTests : World
{
    /// <summary>
    /// Looked up anew on every read.
    /// </summary>
    static MenuInputBehavior Menu { get { return GameObject.Find("Title Menu").GetComponent<MenuInputBehavior>(); } }

    [Fact]
    public void StartLoadsTheTitleScreenWithTheVersion()
    {
        Program.Start();
        // Start ends on scene index 1, showing the version string with 1 Player highlighted.
        Assert.Equal(1, Application.loadedLevel);
        Assert.Contains("text \"" + Version.VERSION + "\"", Program.Show());
        Assert.Contains("text \"> 1 Player <\"", Program.Show());
    }

    [Fact]
    public void MenuMovesStopsAtTheEndsPlaysItsSoundAndSlidesTheCamera()
    {
        Program.Start();
        AudioSource sound = Menu.GetComponent<AudioSource>();
        // UpArrow on the first item moves nothing and plays no sound.
        Play("press UpArrow");
        Assert.Equal(0, sound.plays);

        // The camera starts sliding within 0.1 seconds of the move and is below -0.5 after 0.3
        // seconds more.
        Input.Press(KeyCode.DownArrow);
        Host.Run(0.1f);
        Assert.NotEqual(0f, Camera.main.transform.position.y);
        Play("wait 0.3");
        Assert.True(Camera.main.transform.position.y < -0.5f);
        Assert.Equal(1, sound.plays);
        Assert.Contains("text \"> 2 Player <\"", Program.Show());
        Assert.Contains("text \"1 Player\"", Program.Show());
        // Four of these five presses reach Quit; the fifth is at the end and silent, so the sound
        // count is 1 + 4 = 5.
        Play("press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow");
        Assert.Contains("text \"> Quit <\"", Program.Show());
        Assert.Equal(5, sound.plays);

        /* A menu child without a text is no item */
        GameObject menu = new GameObject("Menu");
        // Items are built from the children; the one without a TextMesh is skipped, giving 2
        // items, and two DownArrow presses leave B highlighted because the second stops at the
        // end.
        menu.AddComponent<MenuInputBehavior>().autoCreateFromChildren = true;
        foreach (string item in new[] { "0 - A", "1 - B", "2 - Icon" })
        {
            GameObject child = new GameObject(item);
            child.transform.parent = menu.transform;
            if (item != "2 - Icon") child.AddComponent<TextMesh>().text = item.Substring(4);
        }
        Play("wait 0.3", "press DownArrow", "press DownArrow");
        Assert.Equal(2, menu.GetComponent<MenuInputBehavior>().menuItems.Length);
        Assert.Equal("> B <", menu.transform.FindChild("1 - B").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void OnAnOuyaWithOneControllerTwoPlayerIsDimmedAndSkipped()
    {
        Program.Start();
        // With one OUYA controller, the reloaded title dims 2 Player to alpha 0.25 and DownArrow
        // skips from 1 Player straight to Instructions.
        Play("ouya 1");
        Application.LoadLevel("Title Screen");
        Play("wait 0.5", "press DownArrow");
        TextMesh twoPlayer = GameObject.Find("1 - 2Player").GetComponent<TextMesh>();
        Assert.Equal(0.25f, twoPlayer.color.a);
        Assert.Contains("text \"> Instructions <\"", Program.Show());
    }

    [Fact]
    public void OnePlayerSetsPlayerTwosAiKeysAndTwoPlayerClearsThem()
    {
        Program.Start();
        // 1 Player stores the AI and Random keys for player 2 and opens level selection; going
        // back and choosing 2 Player deletes them and shows the default Best of 3.
        Play("press Return");
        Assert.True(PlayerPrefs.HasKey("2..AI"));
        Assert.True(PlayerPrefs.HasKey("2..Random"));
        Assert.Contains("text \"Asteroid Belt\"", Program.Show());

        Play("press Escape", "press DownArrow", "press Return");
        Assert.False(PlayerPrefs.HasKey("2..AI"));
        Assert.False(PlayerPrefs.HasKey("2..Random"));
        Assert.Contains("text \"Best of: 3\"", Program.Show());
    }

    [Fact]
    public void LevelSelectorBrowsesTogglesBestOfAndLoadsTheLevel()
    {
        Program.Start();
        // The second level shows its name, its description, 6 filled hostility cells and a spawned
        // preview.
        Play("press Return", "wait 0.3", "press DownArrow");
        string screen = Program.Show();
        Assert.Contains("text \"Gravity Well\"", screen);
        Assert.Contains("A dead star", screen);
        Animator[] hostility = GameObject.Find("LevelHostilityBar").GetComponentsInChildren<Animator>();
        Assert.Equal(6, hostility.Count(a => a.GetBool("filled")));
        Assert.NotNull(GameObject.Find("Well Preview(Clone)"));

        // LeftArrow switches Best of from 3 to 5 and stores it under BESTOF; Return then loads the
        // shown level.
        Play("press LeftArrow");
        Assert.Contains("text \"Best of: 5\"", Program.Show());
        Assert.Equal(5, PlayerPrefs.GetInt("BESTOF"));
        Play("press Return", "wait 0.1");
        Assert.Equal("Gravity Well", Host.SceneNames[Application.loadedLevel]);
    }

    [Fact]
    public void SettingsToggleMusicAndSfxAndKeepThemAcrossRuns()
    {
        Program.Start();
        // Settings is the fourth item; its first entry turns music off by muting the menu jukebox,
        // and the second turns sound effects off through AudioListener.volume.
        Play("press DownArrow", "press DownArrow", "press DownArrow", "press Return", "wait 0.5", "press Return");
        Assert.Contains("text \"> Music: Off <\"", Program.Show());
        Assert.Equal(0f, GameObject.Find("Jukebox - Menu").GetComponent<AudioSource>().volume);
        Play("press DownArrow", "press Return");
        Assert.Contains("text \"> Sfx: Off <\"", Program.Show());
        Assert.Equal(0f, AudioListener.volume);

        // A second start must find both still off.
        Program.Start();
        Assert.Equal(0f, AudioListener.volume);
        Play("press DownArrow", "press DownArrow", "press DownArrow", "press Return", "wait 0.5");
        Assert.Contains("text \"> Music: Off <\"", Program.Show());
        // Return turns music back on, and the entry two below closes the settings, destroying
        // their instance and returning to the title with Settings highlighted.
        Play("press Return", "press DownArrow", "press DownArrow", "press Return", "wait 0.1");
        Assert.Null(GameObject.Find("Settings(Clone)"));
        Assert.Contains("text \"> Settings <\"", Program.Show());
    }

    [Fact]
    public void InstructionsShowKeysOrControllersAndConnectPromptsOnAnOuya()
    {
        Program.Start();
        // Instructions show both players' key pictures and close on Escape; after "ouya 1" they
        // show the controller picture and ask only for controller 2.
        Play("press DownArrow", "press DownArrow", "press Return");
        Assert.Contains("picture Player 1 keys", Program.Show());
        Assert.Contains("picture Player 2 keys", Program.Show());
        Play("press Escape");
        Assert.Null(GameObject.Find("Instructions(Clone)"));

        Play("ouya 1", "press Return");
        string screen = Program.Show();
        Assert.Contains("picture OUYA controller", screen);
        Assert.Contains("text \"Connect controller 2\"", screen);
        Assert.DoesNotContain("Connect controller 1", screen);
    }

    [Fact]
    public void CreditsStopMusicAndGunsUntilAnyKey()
    {
        Program.Start();
        // Credits stop the menu music, hide the menu and disable every defensive hardpoint; one
        // OUYA O press restores all three.
        Play("ouya 1", "press DownArrow", "press DownArrow", "press DownArrow", "press DownArrow", "press Return");
        AudioSource music = GameObject.Find("Jukebox - Menu").GetComponent<AudioSource>();
        Assert.False(music.isPlaying);
        Assert.Contains("text \"Credits\"", Program.Show());
        Assert.DoesNotContain("Quit", Program.Show());
        Assert.All(Object.FindObjectsOfType<DefensiveHardpointBehavior>(), d => Assert.False(d.enabled));

        Play("button 1 BUTTON_O");
        Assert.True(music.isPlaying);
        Assert.Contains("text \"Quit\"", Program.Show());
        Assert.All(Object.FindObjectsOfType<DefensiveHardpointBehavior>(), d => Assert.True(d.enabled));
    }

    [Fact]
    public void QuitEndsTheRun()
    {
        Program.Start();
        // UpArrow at the top stays on 1 Player, so five DownArrow presses reach Quit, the sixth
        // item.
        Play("press UpArrow");
        for (int i = 0; i < 5; i++) Play("press DownArrow");
        Play("press Return");
        Assert.True(Host.quit);
    }

    [Fact]
    public void DeathStarFiresHomingMissilesAtAsteroidsInRange()
    {
        Program.Start();
        HomingMissileBehavior missile = null;
        // Waits up to 60 seconds for the title scene to launch a homing missile, whose target must
        // be an asteroid.
        Assert.True(Until(() => (missile = Object.FindObjectsOfType<HomingMissileBehavior>().FirstOrDefault()) != null, 60f));
        Transform target = missile.targetTransform;
        Assert.Equal("Asteroid", target.tag);
        Vector3 start = missile.transform.position;
        float before = Vector3.Distance(start, target.position);
        Host.Run(0.3f);
        // Either object may be destroyed during the 0.3 seconds, so the distance check runs only
        // while both exist.
        if (missile && target) Assert.True(Vector3.Distance(missile.transform.position, target.position) < before);
    }
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

/* The engine stand-in is one static world: tests run one at a time, each in a fresh world */
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class World : IDisposable
{
    protected World()
    {
        Host.Reset();
        // Each test gets its own prefs file, so saved settings never leak between tests.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "dogfight-tests-" + Guid.NewGuid().ToString("N"), "prefs.txt");
    }

    protected static void Play(params string[] commands)
    {
        foreach (string c in commands) Program.Execute(c);
    }

    /* Runs frames until the condition holds, at most that long */
    protected static bool Until(Func<bool> condition, float seconds)
    {
        // The condition is checked before each frame, so it returns without stepping when it
        // already holds.
        for (float t = 0; t < seconds; t += Host.FrameTime)
        {
            if (condition()) return true;
            Host.Step();
        }
        // One last check covers the final frame; with seconds at 0 or less, this is the only
        // check.
        return condition();
    }

    /* From the start to the chosen level; both ship selectors up */
    protected static void ToLevel(bool onePlayer, bool second = false)
    {
        Program.Start();
        // "wait 0" stands in for a move that is not wanted, which keeps the order of the other
        // commands fixed.
        Play(onePlayer ? "wait 0" : "press DownArrow", "press Return", "wait 0.3", second ? "press DownArrow" : "wait 0", "press Return", "wait 0.5");
    }

    /* Both players pick the first ship; the countdown runs */
    protected static void Fight()
    {
        ToLevel(false);
        Play("press Return", "press LeftShift", "wait 4");
    }

    protected static PlayerShipBehavior Ship(int player)
    {
        GameObject g = GameObject.Find("Player " + player);
        // Null when that player's ship is not in the scene.
        return g == null ? null : g.GetComponent<PlayerShipBehavior>();
    }

    /* Test setup: puts the other ship still, that far in front of a ship */
    protected static void InFront(PlayerShipBehavior ship, PlayerShipBehavior other, float distance)
    {
        // "In front" is along the ship's up axis.
        other.transform.position = ship.transform.position + ship.transform.up * distance;
        other.rigidbody2D.velocity = ship.rigidbody2D.velocity = Vector2.zero;
    }

    public void Dispose()
    {
        string dir = Path.GetDirectoryName(PlayerPrefs.path);
        // The directory exists only if something was saved during the test, hence the check.
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
    }
}

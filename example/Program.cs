/*
 * Runs the game from text commands. Start resets Host, registers the scenes that Scenes builds,
 * loads scene 0 and runs half a second of game time. Main then passes each input line to Execute
 * until the input ends or Host.quit is set. Execute turns commands into key presses and holds on
 * Input, simulated OUYA controllers and buttons, and time advanced through Host.Run or Host.Step.
 * Show prints a text view of what is on screen.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>The game's start: loads scene 0, then reads one command a line until the input ends or the game quits.</summary>
public static class Program
{
    /* Time a press takes: menus take one move per 0.25 s */
    const float Beat = 0.3f;

    public static void Main()
    {
        Start();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null) Execute(line);
    }

    public static void Start()
    {
        Host.Reset();
        Scenes.Register();
        Host.Load(0);
        Host.Run(0.5f);
    }

    public static void Execute(string line)
    {
        // Splitting drops empty entries, so repeated spaces are harmless; a blank line or one
        // starting with # does nothing.
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        try
        {
            switch (w[0])
            {
                // A press is followed by one Beat (0.3 s of game time), so a menu that moves once
                // per 0.25 s moves once per press. The down and up commands only change the held
                // state and run no time.
                case "press": Input.Press(Key(w[1])); Host.Run(Beat); break;
                case "down": Input.Hold(Key(w[1]), true); break;
                case "up": Input.Hold(Key(w[1]), false); break;
                case "wait": Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                case "show": Console.Write(Show()); break;
                case "ouya":
                    // "ouya N" sets N controllers, each with the name
                    // InstructionMenuBehavior.joyStrOUYA; "ouya 2", for example, gives a
                    // two-element array.
                    OuyaSDK.SetConsole(true, Enumerable.Repeat(InstructionMenuBehavior.joyStrOUYA, int.Parse(w[1])).ToArray());
                    break;
                case "button":
                    // The button command takes a player number, a KeyEnum name and an optional
                    // value that defaults to 1. The value is parsed with the invariant culture, so
                    // a dot is always the decimal separator.
                    OuyaExampleCommon.Press(int.Parse(w[1]), (OuyaSDK.KeyEnum)Enum.Parse(typeof(OuyaSDK.KeyEnum), w[2]),
                        w.Length > 3 ? float.Parse(w[3], CultureInfo.InvariantCulture) : 1f);
                    Host.Run(Beat);
                    break;
                case "ouya-pause": OuyaSDK.SendPause(); Host.Step(); break;
                default: Console.WriteLine("unknown command: " + line); break;
            }
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException
            || e is OverflowException)
        {
            Console.WriteLine("bad command: " + line);
        }
    }

    static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name); }

    /* What the screen shows */
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        // A time scale of 0 is shown as paused; the scene name is looked up by the loaded scene's
        // index.
        s.AppendLine("scene " + Host.SceneNames[Application.loadedLevel] + (Time.timeScale == 0 ? " (paused)" : ""));
        foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>())
            if (t.gameObject.activeInHierarchy && t.renderer.enabled && t.text != "") s.AppendLine("text \"" + t.text + "\"");
        foreach (SpriteRenderer r in Object.FindObjectsOfType<SpriteRenderer>())
            if (r.gameObject.activeInHierarchy && r.enabled && r.sprite != null) s.AppendLine("picture " + r.sprite.name);
        foreach (string tag in new[] { "Player", "Asteroid", "Bullet", "Modifier" })
            foreach (GameObject g in GameObject.FindGameObjectsWithTag(tag))
            {
                DamageInteractor d = g.GetComponent<DamageInteractor>();
                // The cast to Vector2 drops z. Hit points are added only for objects that have a
                // DamageInteractor.
                s.AppendLine(tag + " " + g.name + " at " + (Vector2)g.transform.position
                    + (d != null ? " hp " + d.hitpoints + "/" + d.maxHitpoints : ""));
            }
        Camera c = Camera.main;
        if (c != null) s.AppendLine("camera at " + (Vector2)c.transform.position + " size " + c.orthographicSize.ToString("F1"));
        return s.ToString();
    }
}

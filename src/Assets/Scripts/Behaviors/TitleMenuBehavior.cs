/*
 * Runs the title screen. On start it clears every player's random and AI flags, wires menu input
 * events and shows the version. On OUYA it also fades out the two-player entry while fewer than
 * two joysticks are present. Menu moves slide the main camera vertically. Selecting one-player
 * sets player 2's flags, which ShipSelectorBehavior reads to spawn a random AI ship, and
 * two-player clears them. Credits stop the music, disable Death Star hardpoints and hide the menu
 * until a return event restores them.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MenuInputBehavior))]
public class TitleMenuBehavior : MonoBehaviour
{
    /// <summary>
    /// Suffixes joined to a player number by CreateKeyForPlayer; readers check only that the key
    /// exists.
    /// </summary>
    public const string KEY_RANDOM = ".Random";
    public const string KEY_AI = ".AI";

    private AudioSource jukeBox;
    private MenuInputBehavior menuInput;

    void Start()
    {
        // PlayerPrefs persist between runs, so flags set earlier are removed before any selection.
        DeleteTempPrefs();

        this.jukeBox = GameObject.Find("Jukebox - Menu").GetComponent<AudioSource>();
        this.menuInput = GetComponent<MenuInputBehavior>();
        this.menuInput.OnMenuMove += MenuMove;
        this.menuInput.OnMenuSelect += MenuSelect;
        this.menuInput.OnMenuReturn += MenuReturn;

        this.transform.FindChild("Version").GetComponent<TextMesh>().text = Version.VERSION;

        MenuItemBehavior item = transform.FindChild("1 - 2Player").GetComponent<MenuItemBehavior>();
        StartCoroutine(CheckSecondController(item));
    }

    /// <summary>
    /// Re-checks every 3 seconds, setting alpha to 0.25 while disabled. Off OUYA it ends at once
    /// and leaves the item unchanged.
    /// </summary>
    private IEnumerator CheckSecondController(MenuItemBehavior item)
    {
        if (OuyaSDK.IsOUYA())
        {
            while (true)
            {
                string[] joysticks = OuyaSDK.Joysticks;
                bool disabled = joysticks.Length < 2;
                item.disabled = disabled;
                TextMesh tm = item.GetComponent<TextMesh>();
                tm.color = new Color(tm.color.r, tm.color.g, tm.color.b,
                    disabled ? 0.25f : 1f);
                yield return new WaitForSeconds(3f);
            }
        }
        else
        {
            yield return null;
        }
    }

    void Update()
    {
    }

    #region Key/Val prefs

    /// <summary>
    /// For example, 2 and ".AI" give "2..AI".
    /// </summary>
    public static string CreateKeyForPlayer(int number, string keyPostfix)
    {
        return string.Format("{0}.{1}", number, keyPostfix);
    }

    private void DeleteTempPrefs()
    {
        // Covers players 1 through numPlayers inclusive.
        for (int i = 1; i <= ScoreController.numPlayers; i++)
        {
            DeleteKeyForPlayer(i, KEY_AI);
            DeleteKeyForPlayer(i, KEY_RANDOM);
        }
    }

    private void DeleteKeyForPlayer(int number, string keyPostfix)
    {
        PlayerPrefs.DeleteKey(CreateKeyForPlayer(number, keyPostfix));
    }

    private void SetKeyForPlayer(int number, string keyPostfix)
    {
        PlayerPrefs.SetInt(CreateKeyForPlayer(number, keyPostfix), 1);
    }

    #endregion

    #region Display Menus

    private void HideMenu()
    {
        foreach (MenuInputItem item in menuInput.menuItems)
        {
            item.textMesh.renderer.enabled = false;
        }
    }

    private void ShowMenu()
    {
        foreach (MenuInputItem item in menuInput.menuItems)
        {
            item.textMesh.renderer.enabled = true;
        }

        EnableDeathStar(true);
    }

    private void EnableDeathStar(bool enable)
    {
        GameObject deathStar = GameObject.Find("Death Star");
        if (deathStar != null)
        {
            DefensiveHardpointBehavior[] hardPoints =
                deathStar.GetComponentsInChildren<DefensiveHardpointBehavior>();
            foreach (DefensiveHardpointBehavior defPoint in hardPoints)
            {
                defPoint.enabled = enable;
            }
        }
    }

    private void ShowCredits()
    {
        this.jukeBox.Stop();
        EnableDeathStar(false);
        HideMenu();
    }

    #endregion

    #region Event delegates

    void MenuReturn(GameObject generator)
    {
        ShowMenu();
        if (!jukeBox.isPlaying)
        {
            jukeBox.Play();
        }
    }

    /// <summary>
    /// Runs for inputTime seconds, moving by amount/inputTime·deltaTime scaled by sin(t·π/2). That
    /// scale rises from 0 to 1, so the move eases in, and the total travel is roughly 0.64 of
    /// amount (2/π), depending on frame timing.
    /// </summary>
    IEnumerator CameraMove(float amount)
    {
        float totalT = 0;
        float d = MenuInputBehavior.inputTime;
        while (totalT <= d)
        {
            float t = totalT / d;
            float val = (amount / MenuInputBehavior.inputTime) * Time.deltaTime;
            Camera.main.transform.position += new Vector3(
                0f,
                val * Mathf.Sin(t * Mathf.PI * 0.5f));
            totalT += Time.deltaTime;

            yield return 0;
        }

        yield return 0;
    }

    void MenuMove(GameObject generator, MenuInputBehavior.MenuMovement direction)
    {
        if (direction == MenuInputBehavior.MenuMovement.Up)
        {
            StartCoroutine(CameraMove(1f));
        }
        else if (direction == MenuInputBehavior.MenuMovement.Down)
        {
            StartCoroutine(CameraMove(-1f));
        }
    }

    /// <summary>
    /// Cases match the names the menu input reports.
    /// </summary>
    void MenuSelect(GameObject generator, string name, bool submenu)
    {
        switch (name)
        {
            case "1Player":
                SetKeyForPlayer(2, KEY_RANDOM);
                SetKeyForPlayer(2, KEY_AI);
                break;
            case "2Player":
                DeleteKeyForPlayer(2, KEY_RANDOM);
                DeleteKeyForPlayer(2, KEY_AI);
                break;
            case "Instructions":
                break;
            case "Credits":
                ShowCredits();
                break;
            case "Quit":
                Application.Quit();
                break;
        }
    }
    #endregion
}

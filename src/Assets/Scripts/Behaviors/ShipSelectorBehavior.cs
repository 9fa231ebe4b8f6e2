/*
 * Runs one player's ship-selection panel. It previews ships from a list, lets menu input cycle
 * ships or switch between human and AI, and spawns the chosen ship into play. Start reads
 * per-player PlayerPrefs flags, caches child text meshes and bars, subscribes to MenuInputBehavior
 * events, then calls Respawn, which either spawns a random ship at once or shows the panel.
 * Spawning places the ship relative to the other "Selector" object's spawned player, and keeps the
 * ship's input off until no selector panel is showing. Update lets a human take over an AI seat
 * through a question menu.
 */
using UnityEngine;
using System.Collections;
using System;

[RequireComponent(typeof(MenuInputBehavior))]
public class ShipSelectorBehavior : MonoBehaviour
{
    public ShipListContainer shipListPrefab;
    public bool autoSelectRandom = false;
    public string shipGUIName;

    public string playerName;
    public int playerNumber;

    public string verticalInput;
    public string horizontalInput;
    public string propulsionInput;
    public string primaryInput;
    public string secondaryInput;

    public Vector2 spawnLocation;
    public float spawnRotation;
    public GameObject playerReticule;
    public GameObject cooldownHud;

    public Color playerTint;

    public bool isAI = false;
    public GameObject jumpInMenuPrefab;

    public float fadeOutTime = 0.5f;

    public float spawnMinThreshold = 8f;
    public float spawnMaxThreshold = 15f;

    #region Private fields

    /// <summary>
    /// Filled from shipListPrefab in Start; both the preview and the spawn index into it.
    /// </summary>
    private ShipData[] shipList;
    /// <summary>
    /// Preview ship shown in the panel; it is destroyed before a new one is shown and on
    /// Deactivate.
    /// </summary>
    private GameObject current;

    private GUIBarBehavior barDmg;
    private GUIBarBehavior barSpd;
    private GUIBarBehavior barAgi;
    private GUIBarBehavior barHit;

    private TextMesh shipNameText;
    private TextMesh playerNameText;
    private TextMesh primaryText;
    private TextMesh secondaryText;

    private GameObject currentPlayer;

    private ScoreController scoreCtrl;

    /// <summary>
    /// Label restored when toggling back from AI, since JumpInAnswer overwrites playerName.
    /// </summary>
    private string origPlayerName;

    private GameObject spawnPoints;

    #endregion

    /// <summary>
    /// Ship currently in play; the other selector reads it to place its own spawn, and KillPlayer
    /// clears it.
    /// </summary>
    [HideInInspector] public PlayerShipBehavior spawnedPlayer;
    private MenuInputBehavior menuInput;

    #region Private functions

    void Start()
    {
        // Only the presence of the key counts, not its stored value, and these checks can only
        // turn the flags on.
        if (HasPrefs(TitleMenuBehavior.KEY_RANDOM))
        {
            autoSelectRandom = true;
        }
        if (HasPrefs(TitleMenuBehavior.KEY_AI))
        {
            isAI = true;
        }

        // Must run before Respawn below, because both of its paths index shipList.
        this.shipList = this.shipListPrefab.ships;
        this.origPlayerName = this.playerName;

        this.spawnPoints = GameObject.Find("Spawnpoints");

        GameObject scoreCtrlGO = GameObject.Find("GameManager");
        if (scoreCtrlGO)
        {
            this.scoreCtrl = scoreCtrlGO.GetComponent<ScoreController>();
        }

        // Each named child must exist, or the GetComponent call on a missing child fails before
        // input is wired.
        this.shipNameText = transform.FindChild("!ShipName").GetComponent<TextMesh>();
        this.playerNameText = transform.FindChild("PlayerName").GetComponent<TextMesh>();
        this.playerNameText.color = this.playerTint;
        this.primaryText = transform.FindChild("ShipWPrimary").GetComponent<TextMesh>();
        this.secondaryText = transform.FindChild("ShipWSecondary").GetComponent<TextMesh>();

        this.barDmg = transform.FindChild("ShipDamageBar").GetComponent<GUIBarBehavior>();
        this.barSpd = transform.FindChild("ShipSpeedBar").GetComponent<GUIBarBehavior>();
        this.barHit = transform.FindChild("ShipHitpointsBar").GetComponent<GUIBarBehavior>();

        this.menuInput = GetComponent<MenuInputBehavior>();

        this.menuInput.OnMenuSelect += MenuSelect;
        this.menuInput.OnMenuMove += MenuMove;

        Respawn(playerNumber);
    }

    /// <summary>
    /// Previewed ship; it is kept across respawns, so a manual respawn shows the last ship chosen.
    /// </summary>
    private int index;
    private void ShowShip()
    {
        if (current != null)
        {
            Destroy(current);
        }

        ShipData data = shipList[index];
        GameObject newShip = Instantiate(data.shipPrefab) as GameObject;
        PlayerShipBehavior psb = newShip.GetComponent<PlayerShipBehavior>();

        // The preview is a display copy: collider off, tag cleared, input disabled, placed at
        // SelectorSpot with its world scale, and parented onto the selector's layer.
        Transform selectorSpot = this.transform.FindChild("SelectorSpot");
        newShip.collider2D.enabled = false;
        newShip.tag = "Untagged";
        newShip.transform.position = selectorSpot.position;
        newShip.transform.localScale = selectorSpot.lossyScale;
        newShip.transform.parent = gameObject.transform;
        newShip.layer = gameObject.layer;
        psb.disableInput = true;
        psb.playerTint = playerTint;

        // Only direct children get the layer; deeper descendants keep their own.
        foreach (Transform child in newShip.transform)
        {
            child.gameObject.layer = gameObject.layer;
        }

        current = newShip;

        shipNameText.text = data.shipName;
        barDmg.SetValue(data.damage);
        barHit.SetValue(data.hitpoints);
        barSpd.SetValue(data.speed);

        primaryText.text = data.primaryDesc;
        secondaryText.text = data.secondaryDesc;

        // Stops every coroutine on this component, including a pending CheckForInputEnable, so
        // that only one RotateShip runs.
        StopAllCoroutines();
        StartCoroutine(RotateShip());
    }

    /// <summary>
    /// Falls back to spawnLocation when there is no "Spawnpoints" object. Otherwise it picks a
    /// random child. If another player is spawned, it walks the children cyclically from that index
    /// for up to childCount checks, looking for one within the min/max distance. Example with 4
    /// points and a start of 2: it checks 2, 3, 0 and 1. If none fits, it wraps back to 2 and
    /// returns that point. "Spawnpoints" needs at least one child.
    /// </summary>
    private Vector3 FindSpawnPoint(ShipSelectorBehavior otherSelector)
    {
        // No spawn found, use default location
        if (spawnPoints == null)
            return spawnLocation;

        PlayerShipBehavior otherPlayer = otherSelector != null ? otherSelector.spawnedPlayer : null;
        int childCount = spawnPoints.transform.childCount;
        int randomIndex = UnityEngine.Random.Range(0, childCount);
        
        // No other player available, use random spawn point
        if (otherSelector == null || otherPlayer == null)
            return spawnPoints.transform.GetChild(randomIndex).transform.position;
        
        // Use other player as reference
        Vector3 randomSpawnPoint = spawnPoints.transform.GetChild(randomIndex).transform.position;
        for (int i = childCount; i > 0; i--)
        {
            float distance = Vector3.Distance(
                randomSpawnPoint,
                otherPlayer.transform.position);

            // Break if distance meets criteria
            if (distance >= spawnMinThreshold &&
                distance <= spawnMaxThreshold &&
                randomSpawnPoint != otherPlayer.transform.position)
                break;
            
            // Find new spawn point
            randomIndex++;
            if (randomIndex >= childCount)
                randomIndex = 0;

            randomSpawnPoint = spawnPoints.transform.GetChild(randomIndex).transform.position;
        }

        return randomSpawnPoint;
    }

    /// <summary>
    /// spawnedPlayer is set first so the other selector can see this ship. Input stays disabled
    /// until CheckForInputEnable releases it.
    /// </summary>
    private void SpawnPlayer(int idx)
    {
        ShipData data = shipList[idx];
        GameObject newShip = Instantiate(data.shipPrefab) as GameObject;
        PlayerShipBehavior psb = newShip.GetComponent<PlayerShipBehavior>();
        spawnedPlayer = psb;

        newShip.name = playerName;
        psb.disableInput = true;
        psb.playerName = playerName;
        psb.playerNumber = playerNumber;
        psb.playerTint = playerTint;
        psb.playerReticule = playerReticule;
        psb.cooldownHud = cooldownHud;
        psb.propulsionInput = propulsionInput;
        psb.horizontalInput = horizontalInput;
        // An object named shipGUIName must exist in the scene.
        psb.shipGui = GameObject.Find(shipGUIName).GetComponent<ShipGUI>();

        ShipSelectorBehavior otherSelector = FindOtherSelector();
        psb.transform.position = FindSpawnPoint(otherSelector);

        // Faces away from the other player. Zeroing x and y leaves only the z and w parts, so the
        // result turns about the z axis. Without another player, the ship is turned spawnRotation
        // degrees about z.
        if (otherSelector != null && otherSelector.spawnedPlayer != null)
        {
            Vector3 otherPos = otherSelector.spawnedPlayer.transform.position;
            Quaternion spawnerRot = Quaternion.LookRotation(
                psb.transform.position - otherPos, psb.transform.forward);

            spawnerRot.x = 0;
            spawnerRot.y = 0;

            psb.transform.rotation = spawnerRot;
        }
        else
        {
            psb.transform.Rotate(new Vector3(0, 0, spawnRotation));
        }

        psb.primaryFireInput = primaryInput;
        psb.secondaryFireInput = secondaryInput;

        Debug.Log("Spawned " + psb.playerName + " at " + psb.transform.position.ToString());

        // Applied after the log, so the log still shows the configured player name.
        if (isAI)
        {
            psb.playerName = "AI - Press Fire!";
            psb.SetAI(true);
        }

        // With a ScoreController, that controller handles deaths. Without one, this selector
        // respawns the player directly.
        if (scoreCtrl != null)
        {
            psb.OnShipExploding += scoreCtrl.PlayerExplode;
            psb.OnShipExploded += scoreCtrl.PlayerDeath;
        }
        else
        {
            psb.OnShipExploded += Respawn;
        }

        StartCoroutine(CheckForInputEnable(psb));
    }

    /// <summary>
    /// Same test CheckForInputEnable applies: the panel counts as active while its ship-name text
    /// is rendered.
    /// </summary>
    public bool IsActive()
    {
        return shipNameText.renderer.enabled;
    }

    /// <summary>
    /// Returns the first "Selector"-tagged object other than this one, or null when this is the
    /// only selector. With more than two, only one is used.
    /// </summary>
    private ShipSelectorBehavior FindOtherSelector()
    {
        GameObject[] otherSelectors = GameObject.FindGameObjectsWithTag("Selector");
        if (otherSelectors.Length > 2)
            Debug.LogWarning("More than 2 selectors?!");

        foreach (GameObject otherSelector in otherSelectors)
        {
            if (otherSelector != this.gameObject)
                return otherSelector.GetComponent<ShipSelectorBehavior>();
        }

        return null;
    }

    /// <summary>
    /// Polls each frame until no selector's "!ShipName" is rendered, so no ship flies while a panel
    /// is open. The selector list is captured once when the coroutine starts.
    /// </summary>
    private IEnumerator CheckForInputEnable(PlayerShipBehavior ship)
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Selector");
        while (true)
        {
            bool enable = true;
            foreach (GameObject go in gos)
            {
                enable = enable && !go.transform.FindChild("!ShipName").renderer.enabled;
            }

            if (enable)
                break;

            yield return null;
        }

        ship.disableInput = false;
    }

    /// <summary>
    /// One degree about world z per frame, so the speed follows the frame rate.
    /// </summary>
    private IEnumerator RotateShip()
    {
        while (true)
        {
            if (current != null)
            {
                current.transform.Rotate(0, 0, 1.0f, Space.World);
            }
            yield return null;
        }
    }

    private void ShowBar(GUIBarBehavior bar, bool enable)
    {
        foreach (Transform child in bar.transform)
        {
            child.gameObject.SetActive(enable);
        }
        bar.Refresh();
    }

    /// <summary>
    /// Reaches only children and grandchildren. It also gates menu move and select, so a hidden
    /// panel ignores input.
    /// </summary>
    public void Show(bool enable)
    {
        foreach (Transform trans in transform)
        {
            if (trans.renderer != null)
            {
                trans.renderer.enabled = enable;
            }
            foreach (Transform child in trans)
            {
                if (child.renderer != null)
                {
                    child.renderer.enabled = enable;
                }
            }
        }
        ShowBar(barSpd, enable);
        ShowBar(barHit, enable);
        ShowBar(barDmg, enable);

        this.menuInput.disableMove = !enable;

        this.menuInput.disableSelect = !enable;
    }

    public void Activate()
    {
        Debug.Log("Activate " + this.name);
        Show(true);
    }

    public void Deactivate()
    {
        Debug.Log("Deactivate " + this.name);
        Show(false);
        if (current != null)
        {
            Destroy(current);
        }
    }

    /// <summary>
    /// first suppresses the sound on initial display.
    /// </summary>
    private void UpdatePlayerType(bool first)
    {
        if (this.audio != null && !first)
        {
            this.audio.Play();
        }
        if (isAI)
        {
            playerNameText.text = "AI";
        }
        else
        {
            this.playerNameText.text = this.origPlayerName;
        }
    }

    private void TogglePlayerType()
    {
        this.isAI = !this.isAI;
        UpdatePlayerType(false);
    }

    #endregion

    #region Public functions

    public void KillPlayer()
    {
        if (spawnedPlayer != null)
        {
            spawnedPlayer.Die(spawnedPlayer.gameObject, null);
            spawnedPlayer = null;
        }
    }

    /// <summary>
    /// The random path spawns immediately and hides the panel. The manual path shows the panel,
    /// previews the current index and resets the name label without sound.
    /// </summary>
    public void Respawn(int playerNumber)
    {
        if (autoSelectRandom)
        {
            SpawnPlayer(UnityEngine.Random.Range(0, shipList.Length));
            Deactivate();
        }
        else
        {
            Activate();
            ShowShip();
            UpdatePlayerType(true);
        }
    }

    #endregion

    /// <summary>
    /// For example, player 2 with ".AI" checks the key "2..AI".
    /// </summary>
    private bool HasPrefs(string keyPostFix)
    {
        string key = TitleMenuBehavior.CreateKeyForPlayer(playerNumber, keyPostFix);

        return PlayerPrefs.HasKey(key);
    }

    #region Event delegation

    /// <summary>
    /// Up and Down wrap around the list: with 3 ships, Down from 2 gives 0 and Up from 0 gives 2.
    /// Left and Right both toggle AI.
    /// </summary>
    private void MenuMove(GameObject generator, MenuInputBehavior.MenuMovement direction)
    {
        switch (direction)
        {
            case MenuInputBehavior.MenuMovement.Down:
                index++;
                if (index >= shipList.Length)
                    index = 0;

                ShowShip();
                break;
            case MenuInputBehavior.MenuMovement.Up:
                index--;
                if (index < 0)
                    index = shipList.Length - 1;

                ShowShip();
                break;
            case MenuInputBehavior.MenuMovement.Left:
                TogglePlayerType();
                break;
            case MenuInputBehavior.MenuMovement.Right:
                TogglePlayerType();
                break;
        }
    }

    /// <summary>
    /// Deactivating first hides "!ShipName", which CheckForInputEnable waits for.
    /// </summary>
    private void MenuSelect(GameObject generator, string item, bool submenu)
    {
        this.Deactivate();
        SpawnPlayer(this.index);
    }

    #endregion

    #region Jump In

    /// <summary>
    /// Opens the jump-in question while an AI ship exists, the game is not at the pause time scale,
    /// and this player's primary button is held.
    /// </summary>
    private void CheckForJumpIn()
    {
        if (isAI &&
            spawnedPlayer != null &&
            jumpInMenuPrefab != null &&
            Time.timeScale != PauseMenuBehavior.PAUSE_SCALE &&
            InputManager.GetButton(primaryInput, playerNumber))
        {
            GameObject menu = Instantiate(jumpInMenuPrefab) as GameObject;
            menu.GetComponent<QuestionMenuBehavior>().OnMenuAnswer += JumpInAnswer;
        }
    }

    /// <summary>
    /// Taking over gives the seat a "Player N" name, turns AI off and clears autoSelectRandom, so
    /// the next respawn shows the panel.
    /// </summary>
    private void JumpInAnswer(GameObject generator, bool yes)
    {
        if (yes)
        {
            spawnedPlayer.playerName = playerName = "Player " + playerNumber;
            spawnedPlayer.SetAI(false);
            isAI = false;
            autoSelectRandom = false;
        }
    }
    #endregion


    void Update()
    {
        CheckForJumpIn();
    }
}

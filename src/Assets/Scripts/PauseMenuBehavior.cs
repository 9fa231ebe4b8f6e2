/*
 * Runs a pause menu that opens from OUYA menu-button or pause events and stops game time while it
 * is shown. Awake registers the component as a listener and OnDestroy unregisters it, so each
 * callback funnels into CheckPause. ShowPauseMenu is the single switch for the paused state: it
 * toggles menu movement and visibility, the selection input name, player input and the time scale
 * together. Menu choices reach MenuSelect through the OnMenuSelect event that Start subscribes.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MenuInputBehavior))]
public class PauseMenuBehavior : MonoBehaviour, OuyaSDK.IMenuButtonUpListener, OuyaSDK.IPauseListener
{
	public string selectionInput = "FirePrimary";
	
	public const float PAUSE_SCALE = 0.0f;
	public bool disablePause = false;
	
	private MenuInputBehavior menuInput;
	
	private void Awake()
	{
		OuyaSDK.registerMenuButtonUpListener(this);
		OuyaSDK.registerPauseListener(this);
	}
	
	private void OnDestroy()
	{
		OuyaSDK.unregisterMenuButtonUpListener(this);
		OuyaSDK.unregisterPauseListener(this);
	}
	
	// Use this for initialization
	private void Start ()
	{
		menuInput = GetComponent<MenuInputBehavior>();
		// Subscribed here rather than in Awake because menuInput is only fetched in Start.
		menuInput.OnMenuSelect += MenuSelect;
		// While hidden the menu can only select; ShowPauseMenu re-enables movement when it opens.
		menuInput.disableMove = true; // Allow only selection
	}
	
	// Update is called once per frame
	private void Update ()
	{
	}
	
	public void OuyaMenuButtonUp()
	{
		CheckPause();
	}
	
	public void OuyaOnPause()
	{
		CheckPause();
	}
	
	public static void Pause(bool pause)
	{
		if (pause)
			Time.timeScale = PAUSE_SCALE;
		else
			Time.timeScale = 1.0f;
	}
	
	/// <summary>
	/// A true result means the caller must not act on a menu choice: pausing is disabled, the menu
	/// was just opened, or selection is still bound to "Pause".
	/// </summary>
	private bool CheckPause()
	{
		if (disablePause)
			return true;
		
		// With time running, this call opens the menu instead of picking an item.
		if (Time.timeScale != PAUSE_SCALE)
		{
			menuInput.PlaySound();
			ShowPauseMenu(true);
			return true;
		}
		
		// If it's already open re-activate it
		if (menuInput.selectInput == "Pause")
			return true;
		
		return false;
	}
	
	private void SpawnPlayer(int player)
	{
		ShipSelectorBehavior selector = ScoreController.FindSelectorByNumber(player);
		
		if (selector == null)
		{
			Debug.LogWarning("Could not find selector for player " + player + " to respawn! (Should not happen)");
			return;
		}
		
		// Killing the ship is how a respawn is requested here.
		selector.KillPlayer();
	}
	
	private void MenuSelect(GameObject generator, string item, bool submenu)
	{
		// Items are handled only while paused with the menu's own selection input active.
		if (CheckPause())
			return;
		
		menuInput.PlaySound();
		
		switch(item)
		{
			case "Resume":
				ShowPauseMenu(false);
				break;
				
			case "Spawn P1":
				SpawnPlayer(1);
				ShowPauseMenu(false);
				break;
				
			case "Spawn P2":
				SpawnPlayer(2);
				ShowPauseMenu(false);
				break;
				
			case "Title":
				ShowPauseMenu(false);
				Application.LoadLevel("Title Screen");
				break;
				
			case "Quit":
				ShowPauseMenu(false);
				Application.Quit();
			break;
				
		}
	}
	
	/// <summary>
	/// Also silences each ship's motor sound so nothing plays while paused.
	/// </summary>
	public static void DisablePlayerInput(bool disable)
	{
		GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
		
		foreach (GameObject player in players)
		{
			if (player != null)
			{
				PlayerShipBehavior playerBeh = player.GetComponent<PlayerShipBehavior>();
				
				playerBeh.disableInput = disable;
				playerBeh.DisableMotorSound(disable);
			}
		}
	}
	
	private void ShowPauseMenu(bool active)
	{
		menuInput.disableMove = !active;
		menuInput.Show(active);
		menuInput.selectInput = active ? selectionInput : "Pause";
		DisablePlayerInput(active);
		Time.timeScale = active ? PAUSE_SCALE : 1.0f;
	}
	
	/// <summary>
	/// Counts unscaled real time, so the wait still ends while timeScale is 0.
	/// </summary>
	public static IEnumerator WaitForRealSeconds(float time)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < start + time)
		{
			yield return null;
		}
	}
}

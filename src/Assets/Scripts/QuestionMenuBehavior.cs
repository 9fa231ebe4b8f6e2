/*
 * Shows a yes/no prompt that turns the menu input's selection into an answer, sends it through
 * OnMenuAnswer and then destroys itself; when modal it keeps the game paused while it exists.
 */
using UnityEngine;

[RequireComponent(typeof(MenuInputBehavior))]
public class QuestionMenuBehavior : MonoBehaviour
{
	public delegate void MenuAnswer(GameObject generator, bool yes);
	public event MenuAnswer OnMenuAnswer;
	
	public bool isModal = false;
	
	private MenuInputBehavior menuInput;
	/// <summary>
	/// Set only when this prompt did the pausing, so OnDestroy never unpauses a game that something
	/// else had already paused.
	/// </summary>
	private bool pausedGame;

	// Use this for initialization
	private void Start ()
	{
		InputManager.ResetInputAxes();
		
		menuInput = GetComponent<MenuInputBehavior>();
		menuInput.OnMenuSelect += MenuSelect;
		
		if (isModal)
		{
			if (Time.timeScale != PauseMenuBehavior.PAUSE_SCALE)
			{
				PauseMenuBehavior.Pause(true);
				PauseMenuBehavior.DisablePlayerInput(true);
				pausedGame = true;
			}
		}
	}
	
	private void OnDestroy()
	{
		InputManager.ResetInputAxes();
		
		if (isModal)
		{
			if (pausedGame && Time.timeScale == PauseMenuBehavior.PAUSE_SCALE)
			{
				PauseMenuBehavior.Pause(false);
				PauseMenuBehavior.DisablePlayerInput(false);
			}
		}
	}
	
	// Menu selection fired by the menu input
	private void MenuSelect(GameObject generator, string item, bool submenu)
	{
		// Any selected item other than "Yes" counts as a no.
		FireOnMenuAnswer(item == "Yes");
		
		Destroy(gameObject);
	}
	
	private void FireOnMenuAnswer(bool yes)
	{
		if (OnMenuAnswer != null)
			OnMenuAnswer(gameObject, yes);
	}
}

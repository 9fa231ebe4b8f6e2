/*
 * Runs a two-player best-of match in which each death gives a point to the other player, updates
 * the score text, and then either respawns the dead ship or ends the match. After each spawn, a
 * countdown coroutine pauses the game and disables input while "Ready?", "Set!" and "Engage!"
 * animate in real time, then gives control back. On a win, every selector is deactivated and the
 * win message plays. Afterwards an end-game question prefab chooses between reloading the level
 * and the title screen, or the title screen loads directly if there is no prefab.
 */
using UnityEngine;
using System.Collections;

public class ScoreController : MonoBehaviour {

	public const int numPlayers = 2;
	public const string KEY_BESTOF = "BESTOF";

	public int bestOf = 3;
	public float countdownStepDuration = 0.5f;
	public GameObject endGamePrefab;
	
	public string[] dieMessages = new string[] { "explodes!" };
	
	private int[] playerScores;
	private TextMesh scoreText;
	private TextMesh messageText;
	private bool roundEnded = false;
	private ShipSelectorBehavior player1;
	private ShipSelectorBehavior player2;
	private PauseMenuBehavior pause;
	private ShipGUI gui1;
	private ShipGUI gui2;
	
	void Start ()
	{
		// A best-of value saved in PlayerPrefs overrides the inspector value.
		if (PlayerPrefs.HasKey(KEY_BESTOF))
			bestOf = PlayerPrefs.GetInt(KEY_BESTOF);
		
		playerScores = new int[numPlayers];
		
		scoreText = transform.FindChild("Score").GetComponent<TextMesh>();
		messageText = transform.FindChild("Message").GetComponent<TextMesh>();
		
		pause = GameObject.Find("Pause Menu").GetComponent<PauseMenuBehavior>();
		
		player1 = GameObject.Find("ShipSelector-Player1").GetComponent<ShipSelectorBehavior>();
		player2 = GameObject.Find("ShipSelector-Player2").GetComponent<ShipSelectorBehavior>();
		
		gui1 = GameObject.Find("GUI-Player1").GetComponent<ShipGUI>();
		gui2 = GameObject.Find("GUI-Player2").GetComponent<ShipGUI>();
		
		// With a zero or negative step duration the first countdown is skipped, but respawns still
		// run it.
		if (countdownStepDuration > 0)
			StartCoroutine(WaitForSpawn());
	}
	
	private IEnumerator WaitForSpawn()
	{
		pause.disablePause = true;
		
		CameraController cam = Camera.main.GetComponent<CameraController>();
		
		bool origCamBounds = cam.checkCameraBounds;
		// Camera bounds are off while the ships spawn. They return early if the ships spawned more
		// than spawnMaxThreshold apart, and otherwise at the end of the countdown.
		cam.checkCameraBounds = false;
		
		// Waits until neither selector reports IsActive.
		while (player1.IsActive() || player2.IsActive())
		{
			yield return null;
		}
		
		if (Vector3.Distance(player1.spawnedPlayer.transform.position, player2.spawnedPlayer.transform.position) > player1.spawnMaxThreshold)
			cam.checkCameraBounds = origCamBounds;
		
		// The game is paused from here on, so every wait below runs on real time.
		PauseMenuBehavior.Pause(true);
		
		player1.spawnedPlayer.disableInput = true;
		player2.spawnedPlayer.disableInput = true;
		
		gui1.MovePlayerNameToPlayer(player1.spawnedPlayer.transform, countdownStepDuration);
		gui2.MovePlayerNameToPlayer(player2.spawnedPlayer.transform, countdownStepDuration);
		
		yield return StartCoroutine(PauseMenuBehavior.WaitForRealSeconds(countdownStepDuration));
		yield return StartCoroutine(DisplayMessage("Ready?", countdownStepDuration, false));
		
		gui1.MovePlayerNameToOrigin(countdownStepDuration * 2);
		gui2.MovePlayerNameToOrigin(countdownStepDuration * 2);
		
		yield return StartCoroutine(DisplayMessage("Set!", countdownStepDuration, false));
		yield return StartCoroutine(DisplayMessage("Engage!", countdownStepDuration, false));
		
		cam.checkCameraBounds = origCamBounds;
		
		player1.spawnedPlayer.disableInput = false;
		player2.spawnedPlayer.disableInput = false;
		
		PauseMenuBehavior.Pause(false);
		pause.disablePause = false;
	}
	
	private void UpdateScore()
	{
		// The text freezes once the round ends; PlayerDeath updates it before checking for a win,
		// so the final score is still shown.
		if (!roundEnded && scoreText != null)
			scoreText.text = playerScores[0] + " - " + playerScores[1];
	}
	
	private IEnumerator DisplayMessage(string message, float duration, bool restart)
	{
		messageText.gameObject.SetActive(true);
		messageText.color = new Color(messageText.color.r, messageText.color.g, messageText.color.b, 0.0f);
		messageText.transform.localScale = new Vector3(0.6f, 0.6f, 0.0f);
		
		messageText.text = message;

		// Bounce in
		float dur = duration;
		// Alpha rises at 1/duration per second, so it reaches about 1 when the bounce-in ends.
		float intensity = 1.0f / dur;
		
		float change = 0.4f;
		float alpha = 0;
		float time = 0;
		float minScale = 0.6f;
		
		// Real time is used because the countdown runs while timeScale is paused.
		float lastTime = Time.realtimeSinceStartup;
		while (time < dur)
		{
			float deltaTime = Time.realtimeSinceStartup - lastTime;
			float t = time;
			
			alpha += intensity * deltaTime;
			float val = 0;
			// Normalized t from 0 to 1 drives a four-segment ease-out bounce that shrinks the
			// scale from minScale 0.6 down to 0.6 - 0.4 = 0.2; at t = 1 the last segment gives
			// 7.5625 * (1 - 2.625/2.75)^2 + 0.984375 = 1, so val = 0.2.
			t /= dur;
			
			// Bounce out
	   		if (t < (1.0/2.75f)) {
	   			val = -change * (7.5625f*t*t) + minScale;
	   		} else if (t < (2f/2.75f)) {
	   			t -= (1.5f/2.75f);
	   			val = -change * (7.5625f*t*t + .75f) + minScale;
	   		} else if (t < (2.5/2.75)) {
	   			t -= (2.25f/2.75f);
	   			val = -change * (7.5625f*t*t + .9375f) + minScale;
	   		} else {
	   			t -= (2.625f/2.75f);
	   			val = -change * (7.5625f*t*t + .984375f) + minScale;
	   		}
			
			messageText.color = new Color(messageText.color.r, messageText.color.g, messageText.color.b, alpha);
			messageText.transform.localScale = new Vector3(val, val, 0);
			
			time += deltaTime;
			
			lastTime = Time.realtimeSinceStartup;
			yield return null;
		}
		
		yield return StartCoroutine(PauseMenuBehavior.WaitForRealSeconds(duration - (dur + 0.25f)));
		
		// Fade out
		dur = duration / 2;
		intensity = 1.0f / dur;
		change = 0.4f / dur;
		alpha = 1.0f;
		time = 0;
		
		lastTime = Time.realtimeSinceStartup;
		while (time < dur)
		{
			float deltaTime = Time.realtimeSinceStartup - lastTime;
			
			float t = deltaTime;
			
			alpha -= intensity * t;
			messageText.color = new Color(messageText.color.r, messageText.color.g, messageText.color.b, alpha);
			
			messageText.transform.localScale = messageText.transform.localScale + new Vector3(change * t, change * t, 0);
			
			time += t;
			
			lastTime = Time.realtimeSinceStartup;
			yield return null;
		}
		
		messageText.gameObject.SetActive(false);
		
		// Only the win message restarts, and only after it has fully faded.
		if (restart)
			RestartLevel();
	}
	
	private void RestartLevel()
	{
		if (endGamePrefab != null)
		{
			GameObject prefab = Instantiate(endGamePrefab) as GameObject;
			
			QuestionMenuBehavior question = prefab.GetComponent<QuestionMenuBehavior>();
			// The prompt's answer chooses between reloading this level and loading the title
			// screen.
			question.OnMenuAnswer += EndGameAnswer;
		}
		else
		{
			Application.LoadLevel("Title Screen");
		}
	}
	
	private void EndGameAnswer(GameObject generator, bool yes)
	{
		if (yes)
			Application.LoadLevel(Application.loadedLevel);
		else
			Application.LoadLevel("Title Screen");
	}
	
	private void CheckWinConditions(int playerNumber)
	{
		if (roundEnded)
			return;
		
		int playerIndex = 0;
		int opponentIndex = 1;

		// Makes opponentIndex the higher score (index 1 on a tie) and playerIndex the lower one.
		if (playerScores[0] > playerScores[1])
		{
			playerIndex = 1;
			opponentIndex = 0;
		}

		// With bestOf 3, a 2-0 lead is a perfect win because ceil(1.5) = 2, and any lead score
		// above 3 / 2 = 1 is a majority win.
		bool perfectWin = playerScores[playerIndex] == 0 && playerScores[opponentIndex] == Mathf.CeilToInt(bestOf / 2.0f);
		bool majorityWin = playerScores[opponentIndex] > bestOf / 2;

		// A score index plus 1 is a player number, because PlayerDeath stores player 1's points at
		// index 0 and player 2's at index 1.
		playerIndex++;
		opponentIndex++;

		if (majorityWin || perfectWin)
		{
			ShipSelectorBehavior selector = FindSelectorByNumber(playerNumber);
			selector.Deactivate();
			roundEnded = true;
			pause.disablePause = true;

			ShipSelectorBehavior winner = FindSelectorByNumber(opponentIndex);

			// Stops any countdown or death message still running before the win message starts.
			StopAllCoroutines();
			StartCoroutine(DisplayMessage(winner.playerName + " wins!", 5.0f, true));

			DisableAllSelectors();
		}
		else
		{
			// No winner yet, so the dead player respawns and the countdown runs again.
			FindSelectorByNumber(playerNumber).Respawn(playerNumber);
			StartCoroutine(WaitForSpawn());
		}
	}
	
	private void DisableAllSelectors()
	{
		GameObject[] selectors = GameObject.FindGameObjectsWithTag("Selector");
		
		foreach (GameObject selector in selectors)
		{
			ShipSelectorBehavior selectorBeh = selector.GetComponent<ShipSelectorBehavior>();
			
			if (selectorBeh != null)
				selectorBeh.Deactivate();
		}
	}
	
	/// <summary>
	/// Returns the first Selector-tagged object whose playerNumber matches, or null if none does.
	/// </summary>
	public static ShipSelectorBehavior FindSelectorByNumber(int number)
	{
		GameObject[] selectors = GameObject.FindGameObjectsWithTag("Selector");

		foreach (GameObject selector in selectors)
		{
			ShipSelectorBehavior selectorBeh = selector.GetComponent<ShipSelectorBehavior>();

			if (selectorBeh != null && selectorBeh.playerNumber == number)
				return selectorBeh;
		}

		return null;
	}
	
	public void PlayerExplode(int playerNumber)
	{
		// With ints, Random.Range excludes the upper bound, so every message index can be picked.
		int index = Random.Range(0, dieMessages.Length);
		
		// The player number is passed as format argument {0} for messages that use it.
		StartCoroutine(DisplayMessage(string.Format(dieMessages[index], playerNumber), 3.0f, false));
	}
	
	public void PlayerDeath(int playerNumber)
	{
		Debug.Log("Player death #" + playerNumber);
		
		if (playerNumber <= 0 || playerNumber > numPlayers)
		{
			Debug.LogWarning("Invalid player number " + playerNumber);
			return;
		}
		
		// The point goes to the other player: player 1's death increments index 1, and player 2's
		// death increments index 0.
		playerScores[numPlayers - playerNumber]++;
		UpdateScore();
		
		CheckWinConditions(playerNumber);
	}
}

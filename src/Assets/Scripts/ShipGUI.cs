/*
 * Drives a ship's on-screen GUI: health bar, modifier layout and a player name label that can move
 * into the world next to a ship and glide back. Awake finds the child elements and the GUI camera,
 * and records the label's starting position. Update keeps its own real-time frame delta, so the
 * glide back keeps moving even when game time is scaled to zero.
 */
using UnityEngine;
using System.Collections;

public class ShipGUI : MonoBehaviour
{
	public string playerName;

	private GUIBarBehavior healthBar;
	private GUIModifierLayoutBehavior modifierLayout;
	private TextMesh playerText;
	
	private Vector3 origPlayerTextPos;
	private Vector3 origPlayerTextPosOfs;
	
	private Camera guiCam;
	
	private float lastTime;
	private float deltaTime;
	
	void Awake()
	{
		healthBar = transform.FindChild("GUI-Health").gameObject.GetComponent<GUIBarBehavior>();
		modifierLayout = transform.FindChild("GUI-Modifiers").gameObject.GetComponent<GUIModifierLayoutBehavior>();
		playerText = transform.FindChild("GUI-PlayerName").gameObject.GetComponent<TextMesh>();
		
		origPlayerTextPos = playerText.transform.position;
		
		guiCam = GameObject.Find("GUI-Camera").camera;
	}
	
	void Start()
	{
		lastTime = Time.realtimeSinceStartup;
	}
	
	void Update()
	{
		// Time.deltaTime would be 0 while paused, so the delta is taken from unscaled real time.
		deltaTime = Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
	}
	
	public void MovePlayerNameToPlayer(Transform player, float duration)
	{
		// Moves the label onto the layer the world camera draws, since it now follows a ship.
		playerText.gameObject.layer = LayerMask.NameToLayer("Default");
		
		playerText.transform.parent = player;
		
		playerText.transform.localPosition = new Vector3(2.0f, 2.0f);
	}
	
	public void MovePlayerNameToOrigin(float duration)
	{
		// Converts the label's main-camera screen spot into GUI-camera world space, so it starts
		// its glide from where it appears.
		Vector3 screenPos = Camera.main.WorldToScreenPoint(playerText.transform.position);
		
		playerText.gameObject.layer = LayerMask.NameToLayer("GUI");
		playerText.transform.position = guiCam.ScreenToWorldPoint(screenPos);
		playerText.transform.parent = transform;
		StartCoroutine(MovePlayerName(origPlayerTextPos, duration));
	}
	
	private IEnumerator MovePlayerName(Vector3 dest, float duration)
	{
		float dist = Vector3.Distance(dest, playerText.transform.position);
		// For example, 5 units over 0.5 seconds gives 10 units per second.
		float speed = dist / duration;
		
		// Stops within 0.01 units of the target rather than waiting for exact equality.
		while (Vector3.Distance(dest, playerText.transform.position) > 0.01f)
		{
			playerText.transform.position = Vector3.MoveTowards(playerText.transform.position, dest, deltaTime * speed);
			
			yield return null;
		}
		
		yield return null;
	}
	
	public void SetPlayerName(string name, Color tint)
	{
		playerText.text = name;
		playerText.color = tint;
	}

	public void SetMaxHitpoints(int maxHp)
	{
		healthBar.SetMaxValue(maxHp);
	}

	public void SetHitpoints(int hp)
	{
		healthBar.SetValue(hp);
	}
	
	public GUIModifierLayoutBehavior GetModifierLayout()
	{
		return modifierLayout;
	}
}

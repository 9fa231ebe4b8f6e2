/*
 * Shows which controller sits in each of two player slots. Start hides the connect prompts off
 * OUYA, then a coroutine polls OuyaSDK.Joysticks every three seconds. The first two names pick
 * each slot's sprite. Empty slots show a connect prompt on OUYA and keyboard sprites elsewhere.
 */
using UnityEngine;
using System.Collections;

public class InstructionMenuBehavior : MonoBehaviour 
{
	/// <summary>
	/// Matched by exact string equality against joystick names. Any other name falls back to the
	/// platform default sprite.
	/// </summary>
	public const string joyStrXBOX = "Controller (XBOX 360 For Windows)";
	public const string joyStrOUYA = "OUYA Game Controller";
	
	public Sprite spriteForXBOX;
	public Sprite spriteForOUYA;
	public Sprite spriteForKey1;
	public Sprite spriteForKey2;
	
	
	string[] joysticks;
	
	SpriteRenderer controller1;
	SpriteRenderer controller2;
	GameObject connect1;
	GameObject connect2;
	
	// Use this for initialization
	void Start () 
	{
		// Child names must match exactly. A missing child makes FindChild return null, and the
		// chained call then throws.
		controller1 = transform.FindChild("1 - Controller").GetComponent<SpriteRenderer>();
		controller2 = transform.FindChild("2 - Controller").GetComponent<SpriteRenderer>();
		connect1 = transform.FindChild("1 - Connect").gameObject;
		connect2 = transform.FindChild("2 - Connect").gameObject;
		
		Debug.Log("Is OUYA = " + OuyaSDK.IsOUYA());
		
		if(!OuyaSDK.IsOUYA())
		{
			connect1.gameObject.SetActive(false);
			connect2.gameObject.SetActive(false);
		}
		
		StartCoroutine(JoystickCheck());
	}
	
	IEnumerator JoystickCheck()
	{
		// Unrecognised controllers show the OUYA sprite on OUYA and the XBOX sprite elsewhere.
		var defaultJoy = spriteForOUYA;
		
		if(!OuyaSDK.IsOUYA())
			defaultJoy = spriteForXBOX;
		
		while(true)
		{
			joysticks = OuyaSDK.Joysticks;
			
			// A null list skips the update and keeps the previous sprites until the next poll.
			if(joysticks != null)
			{
				Debug.Log("Currently " + joysticks.Length + " joysticks connected");
				
				if(joysticks.Length >= 1)
				{
					string joyStr = joysticks[0];
					if(joyStr == joyStrOUYA)
						controller1.sprite = spriteForOUYA;
					else
					if(joyStr == joyStrXBOX)
						controller1.sprite = spriteForXBOX;
					else
						controller1.sprite = defaultJoy;
					
					connect1.renderer.enabled = false;
				}
				
				if(joysticks.Length >= 2)
				{
					string joyStr = joysticks[1];
					if(joyStr == joyStrOUYA)
						controller2.sprite = spriteForOUYA;
					else
					if(joyStr == joyStrXBOX)
						controller2.sprite = spriteForXBOX;
					else
						controller2.sprite = defaultJoy;
					
					connect2.renderer.enabled = false;
				}
				
				// Runs after the slot assignments above, so it resets only the unfilled slots. For
				// example, one joystick on OUYA clears slot 2 and shows its prompt.
				if(OuyaSDK.IsOUYA())
				{
					if(joysticks.Length < 2)
					{
						controller2.sprite = null;
						connect2.renderer.enabled = true;
					}
					
					if(joysticks.Length < 1)
					{
						controller1.sprite = null;
						connect1.renderer.enabled = true;
					}
				}
				else
				{
					if(joysticks.Length < 2)
					{
						controller2.sprite = spriteForKey2;
						connect2.renderer.enabled = false;
					}
					
					if(joysticks.Length < 1) 
					{
						controller1.sprite = spriteForKey1;
						connect1.renderer.enabled = false;
					}
				}
				
				
			}
					
			yield return StartCoroutine(PauseMenuBehavior.WaitForRealSeconds(3f));
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}

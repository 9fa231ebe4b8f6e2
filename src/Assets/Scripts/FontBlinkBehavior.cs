/*
 * Makes the attached TextMesh pulse forever: Start launches a coroutine that, each frame, lowers
 * the text's alpha by speed per second until it drops below zero, then raises it until it passes
 * one, and repeats.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(TextMesh))]
public class FontBlinkBehavior : MonoBehaviour 
{
	public float speed = 0.5f;

	// Use this for initialization
	void Start () 
	{
		var txt = GetComponent<TextMesh>();

		StartCoroutine(Blink(txt));
	}

	IEnumerator Blink(TextMesh txt)
	{
		var alpha = txt.color.a;
		
		Debug.Log("Blink alpha = " + alpha);

		while(true)
		{
			while(alpha >= 0.0f)
			{
				alpha -= speed * Time.deltaTime;
				
				txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);
				
				yield return null;
			}
			
			while(alpha <= 1.0f)
			{
				alpha += speed * Time.deltaTime;
				
				txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, alpha);

				yield return null;
			}
		}
	}
}

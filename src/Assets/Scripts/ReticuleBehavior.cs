/*
 * Fades a crosshair sprite in when the main camera zooms out past a set fraction of its maximum
 * zoom, and fades it out when the camera zooms back in. The check is skipped while the pause menu
 * has pausing blocked.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class ReticuleBehavior : MonoBehaviour
{
	public float showTrehshold = 0.75f;
	
	public float maxAlpha = 0.6f;
	public float fadeSpeed = 0.25f;
	
	private float threshold;
	private bool visible;
	private SpriteRenderer sprite;
	private PauseMenuBehavior pause;

	// Use this for initialization
	private void Start ()
	{
		CameraController cam = Camera.main.GetComponent<CameraController>();
		
		if (cam == null)
		{
			enabled = false;
			return; // Can't do zoom if we don't have a zoom camera
		}
		
		GameObject pauseGo = GameObject.Find("Pause Menu");
		
		if (pauseGo != null)
			pause = pauseGo.GetComponent<PauseMenuBehavior>();
		
		sprite = GetComponent<SpriteRenderer>();
		
		// Orthographic size at which the reticule appears; for example, maxZoom 10 with the
		// default 0.75 gives 7.5.
		threshold = cam.maxZoom * showTrehshold;
	}
	
	private void CheckVisibility()
	{
		float currentSize = Camera.main.orthographicSize;
		
		if (visible)
		{
			if (currentSize < threshold)
			{
				ShowReticule(false);
			}
		}
		else
		{
			if (currentSize >= threshold)
			{
				ShowReticule(true);
			}	
		}
	}
	
	private IEnumerator Fade(float target, float step)
	{
		float t = sprite.color.a;
		
		while (Mathf.Abs(t - target) >= 0.01f)
		{
			// step is used as the alpha change per second; ShowReticule passes maxAlpha /
			// fadeSpeed, which is 0.6 / 0.25 = 2.4 with the defaults.
			t = Mathf.MoveTowards(t, target, Mathf.Abs(step) * Time.deltaTime);
			
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, t);
			
			yield return null;
		}
	}
	
	private void ShowReticule(bool show)
	{
		float alpha = show ? maxAlpha : 0.0f;
		float duration = maxAlpha / fadeSpeed;
		
		visible = show;
		
		// Stops any fade still running in the other direction, so only one coroutine writes the
		// alpha.
		StopAllCoroutines();
		StartCoroutine(Fade(alpha, duration));
	}

	// Update is called once per frame
	private void Update ()
	{
		if (pause != null && pause.disablePause)
			return;
		
		CheckVisibility();	
	}
}

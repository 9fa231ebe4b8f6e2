/*
 * Pulses the object's x and y scale down to minZoom and back up to its starting x scale,
 * endlessly. The starting scale is restored on destroy.
 */
using UnityEngine;
using System.Collections;

public class ArrowBehavior : MonoBehaviour 
{
	float origX, origY;

	public float minZoom = 0.2f;
	public float zoomTime = 0.3f;

	// Use this for initialization
	void Start () 
	{
		origX = transform.localScale.x;
		origY = transform.localScale.y;

		StartCoroutine(Zoomin());
	}

	IEnumerator Zoomin()
	{
		var zoom = origX;
		// Rate per second so that one shrink takes zoomTime seconds. For example, 1, 0.2 and 0.3
		// give about 2.67.
		var c = (origX-minZoom)/zoomTime;

		while(true)
		{
			while(zoom >= minZoom)
			{
				zoom = zoom - (c*Time.deltaTime);

				transform.localScale = new Vector3(zoom, zoom, transform.localScale.z);

				yield return null;
			}

			while(zoom <= origX)
			{
				zoom = zoom + (c*Time.deltaTime);

				transform.localScale = new Vector3(zoom, zoom, transform.localScale.z);

				yield return null;
			}
		}
	}

	void OnDestroy()
	{
		transform.localScale = new Vector3(origX, origY, transform.localScale.z);
	}
}

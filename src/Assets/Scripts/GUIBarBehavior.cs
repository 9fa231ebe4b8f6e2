/*
 * Builds a bar of point icons under this object and drives each icon's "filled" animator flag.
 * InitBar spawns numberOfPoints prefabs along an arc or in a grid and keeps their Animators in
 * points. SetValue fills or empties only the points between the old and new count, and SetMaxValue
 * destroys and rebuilds the whole set. With hideWhenFull the icons start invisible, fade in once
 * the bar drops below full and fade out again when it is refilled.
 */
using UnityEngine;
using System.Collections;

public class GUIBarBehavior : MonoBehaviour 
{
	public GameObject pointPrefab;

	public int numberOfPoints;

	public Vector2 iconOffset;

	private bool hidden;

	public bool hideWhenFull;

	private Animator anim;

	private int currentNumPoints;

	public float curved;

	private Animator[] points;

	public float padding = 0.25f;
	public int numberOfRows = 2;
	public float angleInc = 15f;

	public float hudFadeTime = 0.25f;

	// Use this for initialization
	void Awake () 
	{
		// Holds the zero-based index of the last filled point, so numberOfPoints-1 means full; the
		// bar starts full.
		currentNumPoints =  numberOfPoints-1;

		InitBar();
	}

	public void SetMaxValue(int maxValue)
	{
		if(numberOfPoints == maxValue)
			return;

		for(int i=0; i<points.Length; i++)
		{
			Destroy(points[i].gameObject);
		}

		numberOfPoints = maxValue;
		currentNumPoints =  numberOfPoints-1;
		
		InitBar();
	}

	void InitBar()
	{
		points = new Animator[numberOfPoints];

		if(curved > 0f)
		{
			// The start angle centres the arc on 270 degrees, directly below the object: with 4
			// points and angleInc 15 it is 247.5, giving 247.5, 262.5, 277.5 and 292.5.
			var angle = 270f + (angleInc/2f) - (numberOfPoints/2f) * angleInc;

			for(int i=0; i<numberOfPoints; i++)
			{
				var xPos = Mathf.Cos(angle*Mathf.Deg2Rad) * curved;
				var yPos = Mathf.Sin(angle*Mathf.Deg2Rad) * curved;

				var r = Instantiate(pointPrefab, new Vector3(transform.position.x + xPos, transform.position.y + yPos, transform.position.z), Quaternion.identity) as GameObject;
				r.transform.Rotate(new Vector3(0f, 0f, angle));
				r.transform.parent = transform;
				r.layer = gameObject.layer;
				foreach(Transform t in r.transform) 
					t.gameObject.layer = gameObject.layer;
				
				angle += angleInc;
				
				points[i] = r.GetComponent<Animator>();
			}
		}
		else
		{
			// The column count is the point count divided by the rows, rounded up. With 5 points
			// and 2 rows that gives 3 columns: row 0 holds 0, 1 and 2, row 1 holds 3 and 4, and
			// the inner loop condition skips the empty sixth cell.
			var cols = (numberOfPoints + numberOfRows - 1)/numberOfRows;
		
			for(int i=0; i<cols; i++)
			{
				for(int j=0; j<numberOfRows && i+(j*cols) < numberOfPoints; j++)
				{
					var r = Instantiate(pointPrefab, new Vector3(transform.position.x + iconOffset.x + i*padding,  transform.position.y + iconOffset.y + j*padding, transform.position.z), Quaternion.identity) as GameObject;
					r.transform.parent = transform;
					r.layer = gameObject.layer;
					foreach(Transform t in r.transform) 
						t.gameObject.layer = gameObject.layer;
					
					points[i+(j*cols)] = r.GetComponent<Animator>();
				}
			}
		}

		// InitBar leaves the bar full, so a hideWhenFull bar starts with every icon sprite
		// transparent and hidden set to match.
		if(hideWhenFull)
		{
			hidden = true;

			foreach(var p in points)
			{
				foreach(Transform t in p.transform)
				{
					var s = t.GetComponent<SpriteRenderer>();
					s.color = new Color(s.color.r, s.color.g, s.color.b, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Starts from the opposite end (1 when hiding, 0 when showing) and moves every icon sprite's
	/// alpha toward target by step per second, stopping once it is within 0.01.
	/// </summary>
	IEnumerator Fade(float target, float step)
	{
		var alpha = 0f;

		if(target == 0f)
			alpha = 1f;

		while(Mathf.Abs(alpha - target) >= 0.01f) 
		{	
			alpha = Mathf.MoveTowards(alpha, target, Mathf.Abs(step) * Time.deltaTime);

			foreach(var anim in points)
			{
				foreach(Transform t in anim.transform) 
				{
					var s = t.GetComponent<SpriteRenderer>();
					s.color = new Color(s.color.r, s.color.g, s.color.b, alpha);
				}
			}

			yield return null;
		}
	}

	public void Refresh()
	{
		Debug.Log("GUI Bar refresh " + (currentNumPoints+1) + "/" + numberOfPoints);

		for(int i=0; i<numberOfPoints; i++)
		{
			// Sets every point's flag from the current value, while SetValue only touches the
			// range that changed.
			points[i].SetBool("filled", i <= currentNumPoints);
		}
	}

	public void SetValue(int idx)
	{
		// idx arrives as a 1-based count and becomes the index of the last filled point; e.g.
		// SetValue(3) on a full bar of 5 empties indices 4 and 3.
		idx -= 1;

		if(idx == currentNumPoints)
			return;

		if(idx > currentNumPoints)
		{
			// Fill in between
			for(int i=currentNumPoints+1; i<=idx; i++)	
			{
				points[i].SetBool("filled", true);
			}
		}
		else if(idx < currentNumPoints)
		{
			// Fill in between
			for(int i=currentNumPoints; i>idx; i--)			
			{
				points[i].SetBool("filled", false);
			}
		}

		currentNumPoints = idx;

		// The bar appears when it first drops below full and hides when it is full again; changes
		// in between leave visibility alone.
		if(hideWhenFull)
		{
			if(hidden)
			{
				if(currentNumPoints < points.Length-1)
				{
					Show(true, hudFadeTime);
				}
			}
			else
			{
				if(currentNumPoints == points.Length-1)
				{
					Show(false, hudFadeTime);
				}
			}
		}
	}

	void Show(bool show, float fadeTime)
	{
		hidden = !show;

		var target = show ? 1f : 0f;

		// Stopping running coroutines keeps an earlier fade from competing with the new one, and a
		// step of 1/fadeTime makes a full fade take fadeTime seconds.
		StopAllCoroutines();
		StartCoroutine(Fade(target, (1f/fadeTime)));
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(transform.position, new Vector3(2f, 1f, 1f));
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}

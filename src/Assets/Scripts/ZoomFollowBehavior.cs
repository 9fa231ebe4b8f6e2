using UnityEngine;

/// <summary>
/// Work in conjunction with another camera to adjust zoom levels appropriately.
/// </summary>
public class ZoomFollowBehavior : MonoBehaviour {

    Camera parentCam;
    public float zoomFactor;

    float offset;

    float origOrtho;

	// Use this for initialization
	void Start () {
        parentCam = transform.parent.camera;
        offset = camera.fieldOfView;
        /* The parent camera should be at max zoom (least cinematic) when this script starts. */
        origOrtho = parentCam.orthographicSize;
	}
	
    /// <summary>
    /// Keep fieldOfView in sync with the parent camera's orthographicSize.
    /// </summary>
	void Update ()
    {
        // With origOrtho 10, current size 8, zoomFactor 2 and a starting FOV of 60, the FOV
        // becomes 56.
        camera.fieldOfView = offset + ((parentCam.orthographicSize - origOrtho) * zoomFactor);
	}
}

using UnityEngine;

public class FollowBehavior : MonoBehaviour 
{
	public Transform followObject;
	public Vector3 offset;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		transform.position = followObject.transform.position + offset;
	}
}

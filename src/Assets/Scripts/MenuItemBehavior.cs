using UnityEngine;

public class MenuItemBehavior : MonoBehaviour 
{
	public GameObject spawnPrefab;
	public bool returnOnAnyKey;
	public SubmenuItemHiding hideWhenOpening;
	public float zOffset;

	public bool disabled = false;

	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}

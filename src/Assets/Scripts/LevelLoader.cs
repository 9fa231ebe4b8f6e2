using UnityEngine;

public class LevelLoader : MonoBehaviour 
{
	public int levelNumber = 1;
	
	// Use this for initialization
	void Start () 
	{
		Application.LoadLevel(levelNumber);
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}

/*
 * Serializable level entry: name, size, hostility, description and prefab.
 */
using UnityEngine;

[System.Serializable]
public class LevelData 
{
	public string levelName;
	
	public int size;
	public int hostility;
	
	[Multiline]
	public string description;
	
	public GameObject levelPrefab;
}

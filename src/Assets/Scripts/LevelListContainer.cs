/*
 * Holds the level entries as an array filled in the Inspector.
 */
using UnityEngine;

public class LevelListContainer : MonoBehaviour 
{
	public LevelData[] levels;
}

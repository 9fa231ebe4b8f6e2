/*
 * A serializable record of one ship's name, stats, weapon descriptions and prefab.
 */
using UnityEngine;

[System.Serializable]
public class ShipData
{
    public string shipName;
    public int damage;
    public int agility;
    public int speed;
    public int hitpoints;
    public string primaryDesc;
    public string secondaryDesc;
    public GameObject shipPrefab;
}

using UnityEngine;

/// <summary>
/// Holds the list of available ships.
/// </summary>
public class ShipListContainer : MonoBehaviour
{
    public ShipData[] ships;
}

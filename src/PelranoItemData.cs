using UnityEngine;

/// <summary>
/// Carried by an item's object (a critter prefab or a seabed object of a level): which variant it
/// is and the build it was made from.
/// </summary>
public class PelranoItemData : MonoBehaviour
{
	public int variantID;
	public string buildInfoString;
}

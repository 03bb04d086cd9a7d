using UnityEngine;

/// <summary>
/// One critter in the sim, on its own GameObject (critterObject). dbOwnedID is -1 for a critter
/// nobody owns; waldoData is set for a roamer or visitor that WaldoManager tracks. lifetime is the
/// seconds it has been in the sphere.
/// </summary>
public class CritterInfo : MonoBehaviour
{
	public GameObject critterObject;
	public int dbVariantID;
	public int dbOwnedID = -1;
	public int masterIndex = -1;
	public float lifetime;
	public WaldoData waldoData;
	public bool hasName;
	public FishNameLabel fishNameObject;

	/// <summary>
	/// Set once the critter is swimming out; it leaves the sim when leaveTimeLeft runs out.
	/// </summary>
	public bool isLeaving;
	public float leaveTimeLeft;
}

/// <summary>
/// WaldoManager's entry for one roamer, from queueing until removal. wanderingData is set for a
/// visitor from another player and null for a system roamer.
/// </summary>
public class WaldoTrackingData
{
	public int variantID;
	public int ownedID;
	public float showDelay;
	public WaldoData waldoData;
	public bool released;
	public WanderingWaldoData wanderingData;
	public bool _marked;
}

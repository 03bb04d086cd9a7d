/// <summary>
/// Pairs a set ID with a callback, its calling mode and a removal flag.
/// </summary>
public class CollectionSetDelegateData
{
	public int setID;
	public CollectionDelegateCalling callWhen;
	public bool _markedForRemove;
	public CollectionSetRetrievedFunc func;
}

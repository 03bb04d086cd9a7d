/*
 * Plain data holder for one collection set, its JSON and its items.
 */
using System.Collections.Generic;

public class CollectionSetData
{
	public int setID;

	public bool unlocked;

    public bool needsObjectsLoaded;

    public bool allItemDataLocal;
    public bool allItemObjectsLocal;
	
	public CollectionSetType setType;
	
	public JSONObject collectionJSON;
	
	/// <summary>
	/// No initializer, so this stays null until some caller assigns a list.
	/// </summary>
	public List<CollectionItemData> collectionItems;
}

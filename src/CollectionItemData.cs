/*
 * Holds one item's identifier, local-availability flags and collected state.
 */
using UnityEngine;

public class CollectionItemData
{
	public int id;
    public bool idIsVariant;

    public bool dataLocal;
    public bool objectLocal;

    public bool collected;
}

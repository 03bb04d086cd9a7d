/*
 * Gives each parent name an integer ID, creating a new entry the first time a name is seen. Init
 * must run first because the list is null until then.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ParentData
{
	public int parentID;
	public string name;
}

public class ParentDataManager
{
	public static List<ParentData> parentData;
	
	public static void Init()
	{
		parentData = new List<ParentData>();
	}
	
	/// <summary>
	/// Returns -1 for a null or empty name. A new name's ID is the list count after adding, so IDs
	/// run 1, 2, 3 in order of first lookup.
	/// </summary>
	public static int GetParentIDForName(string name)
	{
		if(name == null || name.Length <= 0)
			return -1;
		
		foreach(ParentData foundParent in parentData)
		{
			if(foundParent != null && foundParent.name.Equals(name))
			{
				return foundParent.parentID;
			}
		}
		
		ParentData newParent = new ParentData();
		newParent.name = name;
		parentData.Add(newParent);
		newParent.parentID = parentData.Count;
		return newParent.parentID;
	}
}

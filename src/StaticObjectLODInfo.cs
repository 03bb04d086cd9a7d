/*
 * Serializable record pairing a scene object and transform with LOD data.
 */
using UnityEngine;

[System.Serializable]
public class StaticObjectLODInfo {
	public GameObject obj;		
	public Transform objTransform;
	public LODModelData objLodData;
}

using UnityEngine;

/// <summary>
/// Level-of-detail model data of a static object, referenced from StaticObjectLODInfo.
/// </summary>
public class LODModelData : MonoBehaviour
{
}

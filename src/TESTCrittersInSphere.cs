/// <summary>
/// A snapshot level's critter entry (SnapshotData.critters). Nothing in this client fills or
/// reads one.
/// </summary>
[System.Serializable]
public class TESTCrittersInSphere
{
}

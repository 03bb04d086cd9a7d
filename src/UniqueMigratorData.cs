using System.Collections.Generic;

/// <summary>
/// The migration layout of a unique migrating critter (the whale): the zones, the user's own zone
/// and the zone the critter is in now.
/// </summary>
public class UniqueMigratorData
{
	public int numberOfZones;
	public int timeInZone;
	public List<UniqueMigratorZoneData> zoneData;
	public int myZone;
	public int critterZone;
}

/// <summary>
/// One zone of a migration layout.
/// </summary>
public class UniqueMigratorZoneData
{
	public int zoneID;
	public string interest;
	public string city;
	public string country;
	public string message;
}

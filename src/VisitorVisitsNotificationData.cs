/// <summary>
/// Plain data pairing one visitor ID with one visit ID.
/// </summary>
public class VisitorVisitsNotificationData
{
	public int visitorID;
	public int visitID;
}

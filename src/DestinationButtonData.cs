/// <summary>
/// One sphere button of the travel destination panel: the sphere, its button style, its price and
/// whether the user owns it.
/// </summary>
public class DestinationButtonData
{
	public int ID;
	public string buttonStyle;
	public int cost;
	public bool isOwned;
}

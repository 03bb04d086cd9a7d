/// <summary>
/// Holds the about, credits and panel-loading text as public string fields.
/// </summary>
public class HelpMessages
{
	public string aboutTxt;

	public string creditsTxt;
	
	public string panelLoadingTxt;
}

/// <summary>
/// The server's base URLs and the full URLs of the older endpoints, filled by NetworkManager.Awake.
/// </summary>
public class APIInfo
{
	public string baseURL;
	public string baseAssetURL;
	public string imageAssetsURL;
	public string audioBundleURL;
	public string allVariantsForItem;
	public string singleVariant;
	public string multipleVariants;
	public string collectionSet;
	public string allSets;
	public string completeMissions;
	public string unstartedMissions;
	public string track;
	public string limitedEdition;
}

/// <summary>
/// One asset bundle download: where from, its cache version and priority, and the callback with
/// its three pass-through arguments. active is set while the download runs.
/// </summary>
public class LoadBundleData
{
	public string url;
	public int priority;
	public int version;
	public LoadBundleReceivedFunc func;
	public System.Object arg1;
	public System.Object arg2;
	public System.Object arg3;
	public bool active = false;
}

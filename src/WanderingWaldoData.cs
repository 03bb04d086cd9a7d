/// <summary>
/// A visiting critter as the server's roamer list gives it: whose it is, its name if owned, and
/// how many seconds it stays.
/// </summary>
public class WanderingWaldoData
{
	public int visitorID;
	public int variantID;
	public int userID;
	public int ownedID;
	public string name;
	public int duration;
	public bool released;
	public bool userDataLocal;
}

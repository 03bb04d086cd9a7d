/// <summary>
/// What the sim and WaldoManager share about one roaming critter. masterIndex is -1 until the sim
/// has taken the critter in; totalLifeTime is the seconds it has left in the sphere.
/// </summary>
public class WaldoData
{
	public bool isWanderer;
	public bool postLoadRoamer;
	public int masterIndex = -1;
	public float totalLifeTime;
}

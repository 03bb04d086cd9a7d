/// <summary>
/// The machine's quality tier, which picks the low, medium or high population limits of a sphere.
/// This client runs every machine at the High tier.
/// </summary>
public static class SystemSpec
{
	public static SystemLevel sysLevel = SystemLevel.High;
}

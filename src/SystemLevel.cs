/// <summary>
/// Three ordered tiers, running from Low at zero to High at two.
/// </summary>
public enum SystemLevel
{
	Low,
	Medium,
	High
}

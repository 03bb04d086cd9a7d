/// <summary>
/// Size classes from TINY upward, with UNKNOWN last at value five.
/// </summary>
public enum SpeciesSize
{
	TINY,
	SMALL,
	MEDIUM,
	LARGE,
	HUGE,
	UNKNOWN
}

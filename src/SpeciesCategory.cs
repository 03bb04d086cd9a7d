/// <summary>
/// Four species categories, with PREDATOR as the zero default value.
/// </summary>
public enum SpeciesCategory
{
	PREDATOR,
	OPENWATER,
	REEF,
	SEABED
}

/// <summary>
/// Explicit sphere ids start at one, so the default zero matches no member, and 11 to 14 are
/// skipped.
/// </summary>
public enum SphereName
{
	CoralReef       = 1,
	SandyBottom     = 2,
	OpenWater       = 3,
	Cliff           = 4,
	MyGallery       = 5,
	CoralGarden     = 6,
	TheDeep         = 7,
	KermadecTrench  = 8,
	OuterSeychelles = 9,
	ScrippsKelp     = 10,
	GlobalWhale     = 15,
	Prochloro       = 16,
}

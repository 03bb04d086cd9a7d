/// <summary>
/// Six comparison operators, where NotEqual is explicitly zero and so is the default.
/// </summary>
public enum WMComparison
{
	NotEqual = 0,
	Equal,
	Less,
	LessEqual,
	Greater,
	GreaterEqual
}

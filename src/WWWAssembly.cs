/*
 * Pairs a URL string with a reflection Assembly. Both are fixed at construction and exposed
 * read-only through the URL and Assembly properties.
 */
using System.Reflection;

///////////////////////////////////////////////////////////////////////////////////////////
//
//  WWWAssembly
//
///////////////////////////////////////////////////////////////////////////////////////////
public class WWWAssembly
{
	public WWWAssembly(string url, Assembly assembly)
	{
		m_URL = url;
		m_Assembly = assembly;
	}

	public string URL {
		get {
			return m_URL;
		}
	}

	public Assembly Assembly {
		get {
			return m_Assembly;
		}
	}

	private string m_URL;
	private Assembly m_Assembly;
}

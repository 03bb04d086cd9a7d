using UnityEngine;

/// <summary>
/// Base for behaviours with one live instance. Instance finds the live component; when none
/// exists and IsCreateInstance is set, it creates a GameObject named after the type to hold one.
/// </summary>
public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	public static bool IsCreateInstance = false;

	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				Object[] found = Object.FindObjectsOfType(typeof(T));
				if (found != null && found.Length > 0)
				{
					instance = (T)found[0];
				}
				else if (IsCreateInstance)
				{
					instance = new GameObject(typeof(T).Name).AddComponent<T>();
				}
			}
			return instance;
		}
	}
}

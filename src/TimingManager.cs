using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One-shot timers on game time. setTimeout runs the callback once, the given number of seconds
/// later, from a coroutine on the main thread. The holding object is created on first use.
/// </summary>
public class TimingManager : SingletonBehaviour<TimingManager>
{
	static TimingManager()
	{
		SingletonBehaviour<TimingManager>.IsCreateInstance = true;
	}

	public static void setTimeout(float seconds, Action callback)
	{
		Instance.StartCoroutine(RunAfter(seconds, callback));
	}

	static IEnumerator RunAfter(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event stream under the top row: one short notice at a time (a roaming critter entered, a
/// critter not yet clicked entered). Each fades in, holds and fades out; clicking one follows its
/// critter. Notices wait in order while another shows.
/// </summary>
public static class EventStreamManager
{
	static Log log = Log.GetLog(typeof(EventStreamManager).FullName);

	class EventStreamObject
	{
		public string text;
		public int variantID;
		public float startTime = -1f;
	}

	const float fadeTime = 1f;
	const float holdTime = 6f;
	const float newVariantEventReopenDelay = 60f;

	public static bool isCinematic;
	public static bool isNewVariantEventOpen = true;

	private static List<EventStreamObject> queue = new List<EventStreamObject>();

	/// <summary>
	/// Notices are taken only while exploring, not in the intro or during travel.
	/// </summary>
	public static bool isEventStreamStarted
	{
		get { return !CameraManager.IsInIntroCamMode() && !CameraManager.IsInTravelCamera(); }
	}

	public static void BlockAndClearEventStream()
	{
		queue.Clear();
	}

	public static void CreateEventStreamObjectRoaming(string text, int owned_id, int variant_id)
	{
		Add(text, variant_id);
	}

	public static void CreateEventStreamObjectNewVariant(string text, string cookie, int variant_id)
	{
		if (!isNewVariantEventOpen)
		{
			return;
		}
		isNewVariantEventOpen = false;
		Add(text, variant_id);
		NetworkManager.Singleton.ReopenNewVariantEventsAfterDelay(newVariantEventReopenDelay);
	}

	private static void Add(string text, int variant_id)
	{
		if (!isEventStreamStarted)
		{
			return;
		}
		log.Debug("Event stream: " + text);
		EventStreamObject obj = new EventStreamObject();
		obj.text = text;
		obj.variantID = variant_id;
		queue.Add(obj);
	}

	public static bool IsEventStreamObjectReady()
	{
		while (queue.Count > 0)
		{
			if (queue[0].startTime < 0)
			{
				queue[0].startTime = Time.time;
			}
			if (Time.time - queue[0].startTime < holdTime + 2 * fadeTime)
			{
				return true;
			}
			queue.RemoveAt(0);
		}
		return false;
	}

	public static float GetEventStreamObjectAlpha()
	{
		if (queue.Count == 0)
		{
			return 0f;
		}
		float age = Time.time - queue[0].startTime;
		return Mathf.Clamp01(Mathf.Min(age, holdTime + 2 * fadeTime - age) / fadeTime);
	}

	/// <summary>
	/// Draws the current notice inside the caller's group (455x70).
	/// </summary>
	public static void DrawEventStreamObject()
	{
		if (queue.Count == 0)
		{
			return;
		}
		EventStreamObject obj = queue[0];
		if (GUI.Button(new Rect(0, 0, 455, 70), obj.text, "Text-Center-Normal"))
		{
			queue.RemoveAt(0);
			CameraManager.AutoSwitchToFollowVariant(obj.variantID);
		}
	}
}

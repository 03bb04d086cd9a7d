// Part of the engine stand-in (UnityEngine is not rebuilt here): the player loop that the Player
// drives. A frame waits for network work in flight, runs what other threads posted, then Start /
// FixedUpdate / Update, the coroutines, and OnGUI with a Layout pass, the Player's input event if
// there is one, and a Repaint pass. A behaviour's exception is printed and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static bool quitRequested { get { return Application.quitRequested; } }

		// Text the Player typed, taken by the focused text field in the next frame.
		public static string pendingText { get { return GUI.typed; } set { GUI.typed = value; } }

		public static void Frame(Event input)
		{
			MainThread.WaitForWork(5000);
			MainThread.RunPending();
			Time.frameCount++;
			Input.BeginFrame(input);
			foreach (MonoBehaviour mb in behaviours.Where(b => b.enabled && !b.started).ToArray())
			{
				mb.started = true;
				Call(mb, "Start");
			}
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour mb in Live())
					Call(mb, message);
			foreach (MonoBehaviour mb in behaviours.ToArray())
				foreach (Coroutine co in mb.coroutines.ToArray())
					co.Step();
			GUI.drawn.Clear();
			List<Event> passes = new List<Event> { new Event { type = EventType.Layout } };
			if (input != null)
				passes.Add(input);
			passes.Add(new Event { type = EventType.Repaint });
			foreach (Event e in passes)
				foreach (MonoBehaviour mb in Live())
				{
					Event.current = e;
					GUI.BeginOnGUI();
					Call(mb, "OnGUI");
				}
			foreach (Object o in destroyQueue.ToArray())
				Object.DestroyImmediate(o);
			destroyQueue.Clear();
		}

		// Live enabled behaviours that have started, in the order they were added.
		static MonoBehaviour[] Live() { return behaviours.Where(b => b.enabled && b.started && !b.destroyed).ToArray(); }

		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				Call(mb, "OnApplicationQuit");
			// The engine writes the PlayerPrefs to disk when the application quits.
			PlayerPrefs.Save();
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				for (Type t = type; found == null && t != null; t = t.BaseType)
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
				methods[key] = found;
			}
			return found;
		}

		// Calls an engine message (Awake, Start, Update, OnGUI, ...) if the behaviour has it.
		internal static void Call(MonoBehaviour mb, string name)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null || m.GetParameters().Length != 0 || mb.destroyed)
				return;
			Guard(() =>
			{
				if (m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine)
					mb.StartCoroutine(routine);
			});
		}

		internal static bool Guard(Action action)
		{
			try
			{
				action();
				return true;
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
	}
}

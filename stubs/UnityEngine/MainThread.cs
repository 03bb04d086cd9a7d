// Part of the engine stand-in (UnityEngine is not rebuilt here): work that other threads hand
// back to the main thread, run by the player loop once a frame, and a count of requests in flight
// so that a frame can wait for the network instead of letting engine time run ahead of it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
	public static class MainThread
	{
		static readonly object gate = new object();
		static List<Action> pending = new List<Action>();
		static int inFlight;

		public static void Post(Action action)
		{
			lock (gate) { pending.Add(action); Monitor.PulseAll(gate); }
		}

		public static void BeginWork() { lock (gate) inFlight++; }

		public static void EndWork() { lock (gate) { inFlight--; Monitor.PulseAll(gate); } }

		// Waits until no work is in flight, at most the given time.
		public static void WaitForWork(int milliseconds)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(milliseconds);
			lock (gate)
			{
				while (inFlight > 0)
				{
					TimeSpan left = end - DateTime.UtcNow;
					if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left))
						break;
				}
			}
		}

		public static void RunPending()
		{
			List<Action> run;
			lock (gate) { run = pending; pending = new List<Action>(); }
			foreach (Action action in run)
				PlayerLoop.Guard(action);
		}
	}
}

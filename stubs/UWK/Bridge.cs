// Stands in for the web-view plugin's bridge between page scripts and the game: the game binds
// callbacks by name, and RaiseFromPage is the page calling one (the Player's `js` command).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UWK
{
	public class BridgeEventArgs : EventArgs
	{
		public string[] Args;

		public BridgeEventArgs(string[] args) { Args = args; }
	}

	public class CommandProcessEventArgs : EventArgs
	{
		public Command Cmd;

		public CommandProcessEventArgs(Command cmd) { Cmd = cmd; }
	}

	// A command of the plugin; for a script result, iParams holds the result's Plugin string id and length.
	public struct Command
	{
		public int[] iParams;
	}

	public static class Plugin
	{
		static List<string> strings = new List<string>();

		internal static int[] Put(string text)
		{
			strings.Add(text);
			return new int[] { strings.Count - 1, text.Length };
		}

		public static string GetString(int id, int length)
		{
			return strings[id].Substring(0, length);
		}
	}

	public static class Bridge
	{
		static Dictionary<string, List<BridgeEventHandler>> callbacks = new Dictionary<string, List<BridgeEventHandler>>();
		static Dictionary<string, object> properties = new Dictionary<string, object>();

		// The page calls it as objectName.name(...).
		public static void BindCallback(string objectName, string name, BridgeEventHandler handler)
		{
			if (!callbacks.ContainsKey(name))
				callbacks[name] = new List<BridgeEventHandler>();
			callbacks[name].Add(handler);
		}

		public static void SetProperty(string objectName, string name, object value)
		{
			properties[objectName + "." + name] = value;
		}

		public static void Reset()
		{
			callbacks.Clear();
			properties.Clear();
		}

		// The page in front calls the game: raises the callbacks bound to name; false if none is bound.
		public static bool RaiseFromPage(string name, string[] args)
		{
			List<BridgeEventHandler> bound;
			if (!callbacks.TryGetValue(name, out bound))
				return false;
			Debug.Log("UWK page calls " + name + "(" + string.Join(", ", args) + ")");
			foreach (BridgeEventHandler handler in bound.ToArray())
				handler(UWKView.front, new BridgeEventArgs(args));
			return true;
		}
	}
}

// Stands in for the engine's player (the host program): creates the start object, runs frames of
// the stand-in engine and takes commands from stdin, one a line (see README.md). Log lines and the
// commands' answers go to stdout; each command is echoed as "> command" first.
using System;
using System.Linq;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Type startup = Type.GetType("StartupObject, Assembly-CSharp");
		new GameObject("StartupObject").AddComponent(startup);
		string line;
		while (!PlayerLoop.quitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest = line.Substring(words[0].Length).Trim();
			if (words[0] == "quit")
				break;
			else if (words[0] == "frames")
				Frames(int.Parse(words[1]));
			else if (words[0] == "until")
				Until(rest);
			else if (words[0] == "screen")
				foreach (DrawnControl control in GUI.drawn)
					Console.WriteLine(control);
			else if (words[0] == "click")
				Click(words, rest);
			else if (words[0] == "type")
			{
				PlayerLoop.pendingText = rest;
				Frames(1);
				if (PlayerLoop.pendingText != null)
					Console.WriteLine("type: no text field has the focus");
				PlayerLoop.pendingText = null;
			}
			else if (words[0] == "key")
			{
				KeyCode key = Input.KeyOf(words[1]);
				Frame(new Event { type = EventType.KeyDown, keyCode = key });
				Frame(new Event { type = EventType.KeyUp, keyCode = key });
			}
			else if (words[0] == "js")
			{
				if (!UWK.Bridge.RaiseFromPage(words[1], words.Skip(2).ToArray()))
					Console.WriteLine("js: nothing is bound to " + words[1]);
			}
			else
				Console.WriteLine("unknown command: " + words[0]);
		}
		PlayerLoop.Quit();
	}

	static bool Frame(Event input)
	{
		if (PlayerLoop.quitRequested)
			return false;
		PlayerLoop.Frame(input);
		return true;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && Frame(null); i++) { }
	}

	static bool Shows(DrawnControl c, string text)
	{
		return (c.text ?? "").Contains(text) || (c.tooltip ?? "").Contains(text);
	}

	// until TEXT [N]
	static void Until(string rest)
	{
		int limit = 2000;
		int space = rest.LastIndexOf(' ');
		if (space > 0 && int.TryParse(rest.Substring(space + 1), out int n))
		{
			limit = n;
			rest = rest.Substring(0, space);
		}
		for (int k = 1; k <= limit && Frame(null); k++)
			if (GUI.drawn.Any(c => Shows(c, rest)))
			{
				Console.WriteLine("until: found " + rest + " after " + k + " frames");
				return;
			}
		Console.WriteLine("until: " + rest + " not shown after " + limit + " frames");
	}

	// click TEXT or click X Y: a press on one frame, the release on the next.
	static void Click(string[] words, string rest)
	{
		Vector2 at;
		if (words.Length == 3 && float.TryParse(words[1], out float x) && float.TryParse(words[2], out float y))
			at = new Vector2(x, y);
		else
		{
			// a button before a label of the same text (a hover tooltip shows its button's name); a
			// button that shows only its style's image is found by the style's name
			DrawnControl target = GUI.drawn.LastOrDefault(c => c.kind == "Button" && (c.text == rest || c.tooltip == rest))
				?? GUI.drawn.LastOrDefault(c => c.text == rest || c.tooltip == rest) ?? GUI.drawn.LastOrDefault(c => c.kind != "Label" && c.style == rest)
				?? GUI.drawn.LastOrDefault(c => Shows(c, rest));
			if (target == null)
			{
				Console.WriteLine("click: nothing shows " + rest);
				return;
			}
			at = new Vector2(target.rect.x + target.rect.width / 2, target.rect.y + target.rect.height / 2);
		}
		Frame(new Event { type = EventType.MouseDown, mousePosition = at });
		Frame(new Event { type = EventType.MouseUp, mousePosition = at });
	}
}

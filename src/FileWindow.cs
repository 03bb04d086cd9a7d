using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Stand-in for the system's file dialog, on the same GameObject as SyncManager, which drives it
/// by SendMessage. Nothing is shown: when opened it takes the path the Player gives in
/// BLU_FILE_WINDOW_PATH, either the chosen file itself or a text file holding the chosen path (an
/// empty text chooses nothing). A relative path is taken from the folder set by SetPath. It answers
/// OpenFile(path) and FileWindowClosed, or FileWindowCanceled when nothing (or no existing file) is
/// chosen.
/// </summary>
public class FileWindow : MonoBehaviour
{
	private static Log log = Log.GetLog(typeof(FileWindow).FullName);

	private string path = string.Empty;

	void SetPath(string folder)
	{
		path = folder == null ? string.Empty : folder;
	}

	// A system dialog answers on a later frame, after the caller has subscribed to the result.
	void OpenFileWindow()
	{
		StartCoroutine(Choose());
	}

	IEnumerator Choose()
	{
		yield return null;
		string chosen = Environment.GetEnvironmentVariable("BLU_FILE_WINDOW_PATH");
		if (!string.IsNullOrEmpty(chosen) && File.Exists(chosen) && !IsImage(chosen))
		{
			chosen = File.ReadAllText(chosen).Trim();
		}
		if (!string.IsNullOrEmpty(chosen))
		{
			chosen = Path.Combine(path, chosen);
		}
		if (string.IsNullOrEmpty(chosen) || !File.Exists(chosen))
		{
			log.Info("File window canceled" + (string.IsNullOrEmpty(chosen) ? string.Empty : ": no file " + chosen));
			gameObject.SendMessage("FileWindowCanceled");
			yield break;
		}
		log.Info("File window: " + chosen);
		gameObject.SendMessage("OpenFile", chosen);
		gameObject.SendMessage("FileWindowClosed");
	}

	private static bool IsImage(string file)
	{
		byte[] head = new byte[4];
		using (FileStream stream = File.OpenRead(file))
		{
			int read = stream.Read(head, 0, head.Length);
			return read >= 2 && ((head[0] == 0x89 && head[1] == (byte)'P') || (head[0] == 0xFF && head[1] == 0xD8));
		}
	}
}

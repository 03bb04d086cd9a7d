/*
 * Opens a URL through Unity first. If that throws anything other than a Win32Exception, it
 * launches IExplore.exe with the URL instead and logs a warning if that also fails.
 */
using System;
using System.Diagnostics;

public static class ClientBrowser
{
	public static void OpenLink(string sUrl)
	{
		try {
			UnityEngine.Application.OpenURL(sUrl);
		}
		catch (Exception firstChanceException) {
			// The match is on the exact full type name, so a Win32Exception subclass still takes
			// the fallback path.
			if (firstChanceException.GetType().ToString() != "System.ComponentModel.Win32Exception") {			
				try {			
					ProcessStartInfo startInfo = new ProcessStartInfo("IExplore.exe", sUrl);				
					Process.Start(startInfo);
					startInfo = null;
				} catch(Exception ex) {
                    Log.Main.Warning(string.Format("Client failed to open url {0} ({1})", sUrl, ex));
				}
			}
		}
	}
}

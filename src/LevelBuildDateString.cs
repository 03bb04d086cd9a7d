using System;
using UnityEngine;

/// <summary>
/// Simple wrapper to expose the build date of levels.
/// </summary>
public class LevelBuildDateString : MonoBehaviour 
{
    /// <summary>
    /// String to print into the log that indicates when a given scene was built. 
    /// </summary>
    [HideInInspector]
    public string buildDate = null;

	private void Start() 
	{
		// Null and empty dates both skip logging.
		if ("" != buildDate && null != buildDate)
		{
		    // get the sphere for either the currently loading sphere, or the active one...
		    int sphere = 0;
		    // Prefers the sphere being loaded, since this scene may start while it is still
		    // loading.
		    if( SphereManager.IsLoadingSphere())
		        sphere = SphereManager.GetLoadingSphere();
		    else
		        sphere = SphereManager.GetCurrentSphere();
		      
		    // print the name of the sphere and the building date...  
		    SphereData sphereData = SphereDataManager.GetData(sphere);
    	    Log.Main.Trace("Instantiated :: " + sphereData.name + " :: Build Date :: " + buildDate);							       
		}

	}
}

using UnityEngine;
using System.Security.Cryptography;

public class InstallUnityScene : MonoBehaviour
{
	private static bool called = false;
	
	// Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
		// The static flag makes goToSphere fire only once per run, across every instance of this
		// component.
		if(!called){
	        Application.ExternalCall("goToSphere");
			called = true;
		}
    }
}

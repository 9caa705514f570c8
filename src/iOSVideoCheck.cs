using UnityEngine;

public class iOSVideoCheck : MonoBehaviour
{
    public static void iOSVideoCheck_SetGameObjectName(string name)
    {
		// Don't want to use video functionality. This was to get around not being able
		// add this class above for visibility.
    }

    /// <summary>
    /// Always true, so WebView.checkCameraSupport answers at once and never asks for permission.
    /// </summary>
    public static bool iOSVideoCheck_GetCameraHasPermission()
    {
		// No need to check since we are never using the camera in the native side.
        return true;
    }

    public static void iOSVideoCheck_AskForCameraPermission()
    {
        // stubbed out... no need to ask for permission... can't get rid of since
        // the native iOS plugin is using it... Could alter the plugin, but this is
        // a quick and dirty work around. :) 
    }

}

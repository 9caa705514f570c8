using UnityEngine;
using Qualcomm.Vuforia;

// Attempting to minimize video rendering glitch by only allow the
// webview object (UniWebView in this case) to live when not in AR mode.
// The webview object's OnDestroy should be the last thing to get called.
// It also is what will make all the video textures null. Ideally a video
// should have not been playing when the scene switches, but for the
// rendering glitch scenario, that doesn't always seem to be the case.
//
// http://stackoverflow.com/questions/14299158/images-disappear-when-re-entering-mobile-app
public class ReloadSceneOnBackground : MonoBehaviour {

	private bool _shouldReload;

	void OnEnable() {
		Events.instance.AddListener<EnableAREvent>(HandleEnableAREvent);
	}
	
	void OnDisable() {
		Events.instance.RemoveListener<EnableAREvent>(HandleEnableAREvent);
	}

	/// <summary>
	/// On iOS, pausing stops the camera and then deinitialises it. Resuming does nothing here.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused) {
			if (Application.platform == RuntimePlatform.IPhonePlayer) {
				CameraDevice.Instance.Stop ();
				CameraDevice.Instance.Deinit();
			}
		}
	}

	private void HandleEnableAREvent(EnableAREvent e) {
		// Records the latest AR state from EnableAREvent.
		_shouldReload = e.Enable;
	}
}

using Qualcomm.Vuforia;
using System.Collections;
using UnityEngine;

/// <summary>
/// Both listener bookkeeping and the AR start live here. The camera is left off until an
/// EnableAREvent that enables AR arrives.
/// </summary>
[RequireComponent(typeof (Camera))]
public class QCARBehaviour : QCARAbstractBehaviour {
    bool _subscribed = false;
    // Use this for initialization
    QCARBehaviour() {
        mAndroidUnityPlayer = new AndroidUnityPlayer();
	    // Listens until AR is first enabled. The handler then removes itself, so a later EnableAREvent
	    // never reaches this instance; OnDestroy removes it if AR was never enabled.
	    Events.instance.AddListener<EnableAREvent>(HandleEnableAREvent);
        _subscribed = true;
    }

    void OnDestroy() {
        if (_subscribed)
            Events.instance.RemoveListener<EnableAREvent>(HandleEnableAREvent);
    }

    void HandleEnableAREvent(EnableAREvent e) {
        if (!e.Enable)
            return;
		Debug.Log ("------->ENABLING AR!!!!!");
        Debug.Log("AR INIT: " + QCARUnity.CheckInitializationError());
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // On iPhone the camera is fully restarted on the back direction before tracking is
            // enabled. Other platforms keep the camera as it is.
            CameraDevice.Instance.Stop();
            CameraDevice.Instance.Deinit();
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
            CameraDevice.Instance.Start();
        }
        
        enabled = true;
        StartCoroutine(DetermineTorchSupport());

        Events.instance.RemoveListener<EnableAREvent>(HandleEnableAREvent);
        _subscribed = false;
        // Prevent the application from getting into the Sleep mode
        // since it doesn't make sense to go there while AR mode
        // is on
        QCARRuntimeUtilities.DisableSleepMode();
    }

    /// <summary>
    /// Waits two frames after enabling, then reports torch support once.
    /// </summary>
    IEnumerator DetermineTorchSupport() {
        yield return null;
        yield return null;
        // Asking to turn the torch off tests support without lighting it. The returned flag is
        // what gets raised.
        bool success = CameraDevice.Instance.SetFlashTorchMode(false);
        Debug.Log("Torch available: " + success);
        Events.instance.Raise(new TorchSupportDeterminedEvent(success));
    }
}

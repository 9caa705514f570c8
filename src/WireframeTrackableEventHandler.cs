/*
 * Shows or hides a tracked target's content as Vuforia reports its status. On Start it registers
 * with the TrackableBehaviour on the same object. Each status change then enables or disables
 * every Renderer, Collider and WireframeBehaviour beneath it, and raises a
 * TrackingStateChangedEvent carrying the new visibility.
 */
using UnityEngine;
using Qualcomm.Vuforia;

public class WireframeTrackableEventHandler : MonoBehaviour, ITrackableEventHandler {
	private TrackableBehaviour mTrackableBehaviour;

	void Start () {
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		// With no TrackableBehaviour attached, nothing is registered, so this component never
		// receives status changes.
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler(this);
		}
	}
	
	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,TrackableBehaviour.Status newStatus) {
		// Only DETECTED and TRACKED count as found; any other status runs the lost path, even when
		// the target was already lost.
		if (newStatus == TrackableBehaviour.Status.DETECTED || newStatus == TrackableBehaviour.Status.TRACKED) {
			OnTrackingFound();
		} else {
			OnTrackingLost();
		}
	}

	private void OnTrackingFound() {
		// Passing true also collects components on inactive children, so content under disabled
		// objects is toggled too.
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		WireframeBehaviour[] wireFrames = GetComponentsInChildren<WireframeBehaviour>(true);

		// Enable rendering:
		foreach (Renderer component in renderers) {
			component.enabled = true;
		}
		
		// Enable colliders:
		foreach (Collider component in colliders) {
			component.enabled = true;
		}
		
		// Enable WireFrame Behaviour:
		foreach (WireframeBehaviour component in wireFrames) {
			component.enabled = true;
		}
		
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
		Events.instance.Raise(new TrackingStateChangedEvent(true));
	}

	private void OnTrackingLost() {
		Renderer[] renderers = GetComponentsInChildren<Renderer>(true);
		Collider[] colliders = GetComponentsInChildren<Collider>(true);
		WireframeBehaviour[] wireFrames = GetComponentsInChildren<WireframeBehaviour>(true);
		
		// Disable rendering:
		foreach (Renderer component in renderers) {
			component.enabled = false;
		}
		
		// Disable colliders:
		foreach (Collider component in colliders) {
			component.enabled = false;
		}
		
		// Disable WireFrame Behaviour:
		foreach (WireframeBehaviour component in wireFrames) {
			component.enabled = false;
		}
		
		Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
		Events.instance.Raise(new TrackingStateChangedEvent(false));
	}
}

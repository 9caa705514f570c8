using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Turns FingerGestures taps into TapGestureEvents, marked as UI events when the touch is over UI.
/// </summary>
public class TapGestureBridge : MonoBehaviour
{
	void OnEnable()
	{
		FingerGestures.OnGestureEvent += HandleOnGestureEvent;
	}
	void OnDisable()
	{
		FingerGestures.OnGestureEvent -= HandleOnGestureEvent;
	}
	private void HandleOnGestureEvent( Gesture gesture )
	{
		TapGesture tapGesture = gesture as TapGesture;
		if( tapGesture != null )
		{
			TapGestureEvent e = new TapGestureEvent( tapGesture.Position );
			e.UIEvent = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
			Events.instance.Raise( e );
		}
	}
}

/*
 * Deactivates its own GameObject the first time a ShouldStartTrackingEvent is raised. Deactivation
 * triggers OnDisable, which removes the listener.
 */
using UnityEngine;

public class DisableWhenAREnabled : MonoBehaviour {

	void OnEnable()
	{
		Events.instance.AddListener<ShouldStartTrackingEvent> ( HandleShouldStartTrackingEvent );
	}
	void OnDisable()
	{
		Events.instance.RemoveListener<ShouldStartTrackingEvent> ( HandleShouldStartTrackingEvent );
	}
	private void HandleShouldStartTrackingEvent( ShouldStartTrackingEvent e )
	{
		gameObject.SetActive( false );
	}
}

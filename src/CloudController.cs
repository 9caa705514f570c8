/*
 * Toggles a cloud's movement when it is tapped. Taps already handled by UI or marked consumed are
 * ignored; the rest are raycast up to 1000 units against the Clouds layer. A hit object carrying
 * TapCloudToMove is toggled, and this object's audio plays.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class CloudController : MonoBehaviour {

	void OnEnable()
	{
		Events.instance.AddListener<TapGestureEvent>( HandleTapEvent );
	}
	void OnDisable()
	{
		Events.instance.RemoveListener<TapGestureEvent>( HandleTapEvent );
	}
	private void HandleTapEvent( TapGestureEvent e )
	{
		if( e.UIEvent || e.Consumed )
			return;

		Debug.Log("CloudConctoller::HandleTapEvent()");

		Ray ray = Camera.main.ScreenPointToRay( e.Point );
		RaycastHit hit;

		if( !Physics.Raycast( ray, out hit, 1000, LayerMask.GetMask("Clouds") ) )
			return;

		GameObject tappedObject = hit.collider.gameObject;
		TapCloudToMove cloudMove = tappedObject.GetComponent<TapCloudToMove>();

		if( cloudMove != null )
		{
			cloudMove.Toggle();
			audio.Play();
		}
	}
}

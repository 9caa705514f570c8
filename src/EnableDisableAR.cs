/*
 * Switches the Vuforia AR view on and off through EnableAREvent, but only after an
 * InitializationCompleteEvent has arrived, and that event also forces AR off. SetAREnabled shows a
 * fallback object while AR is off. It toggles the QCARBehaviour on the object named ARCamera and
 * starts or stops the image tracker to match.
 */
using UnityEngine;
using Qualcomm.Vuforia;

public class EnableDisableAR : MonoBehaviour {
	
	public GameObject ObjectEnabledWhenARDisabled;
	private bool _cameraCanBeEnabled = false;

	void OnEnable()
	{
		Events.instance.AddListener<InitializationCompleteEvent>( HandleInitializationCompleteEvent );
		Events.instance.AddListener<EnableAREvent>( HandleEnableAREvent );
	}
	void OnDisable()
	{
		Events.instance.RemoveListener<InitializationCompleteEvent>( HandleInitializationCompleteEvent );
		Events.instance.RemoveListener<EnableAREvent>( HandleEnableAREvent );
	}
	private void SetAREnabled( bool value )
	{
		// Requests that arrive before initialization are dropped, not queued.
		if( _cameraCanBeEnabled )
		{
			if( ObjectEnabledWhenARDisabled )
				ObjectEnabledWhenARDisabled.SetActive( !value );
			
			GameObject qcarCamera = GameObject.Find( "ARCamera" );
			if( qcarCamera )
			{
				QCARBehaviour qcarBehaviour = qcarCamera.GetComponent<QCARBehaviour>();
				if( qcarBehaviour )
					qcarBehaviour.enabled = value;
			}
			
			ImageTracker imageTracker = TrackerManager.Instance.GetTracker<ImageTracker>();
			if( imageTracker != null )
			{
				// Checking IsActive first means Stop and Start are called only when the tracker's
				// state actually has to change.
				if( imageTracker.IsActive && !value )
					imageTracker.Stop();
				if( !imageTracker.IsActive && value )
					imageTracker.Start();
			}
			
			EnableRotation( value );	
		}
	}

	private void EnableRotation(bool enable)
	{
	}

	private void HandleInitializationCompleteEvent( InitializationCompleteEvent e )
	{
		// AR always starts off once initialization completes, and may be switched from then on.
		_cameraCanBeEnabled = true;
		SetAREnabled( false );
	}
	private void HandleEnableAREvent( EnableAREvent e )
	{
		SetAREnabled( e.Enable );
	}
}

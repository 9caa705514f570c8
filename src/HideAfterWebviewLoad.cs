/*
 * Destroys its GameObject once DelayTime seconds have passed after a WebViewLoadCompleteEvent. The
 * handler stores Time.time and Update compares against it, so a repeated event restarts the delay.
 */
using UnityEngine;

public class HideAfterWebviewLoad : MonoBehaviour {
	public float DelayTime = 1f;
	private bool _doDestroy = false;
	private float _loadCompleteTime;

	void OnEnable()
	{
		Events.instance.AddListener<WebViewLoadCompleteEvent>( HandleWebViewLoadCompleteEvent );
	}
	void OnDisable()
	{
		Events.instance.RemoveListener<WebViewLoadCompleteEvent>( HandleWebViewLoadCompleteEvent );
	}
	void Update()
	{
		if( _doDestroy && (Time.time-_loadCompleteTime) > DelayTime )
		{
			Destroy( gameObject );
			_doDestroy = false;
		}
	}
	private void HandleWebViewLoadCompleteEvent( WebViewLoadCompleteEvent e )
	{
		_doDestroy = true;
		_loadCompleteTime = Time.time;
	}
}

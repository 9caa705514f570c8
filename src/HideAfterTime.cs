using UnityEngine;

public class HideAfterTime : MonoBehaviour {
	private float _currentTime;
	public float Timeout = 1F;	
	
	// Use this for initialization
	void Start () 
	{
		_currentTime = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Time is measured from Start, which runs once, so re-enabling does not restart the timer.
		if( (Time.time - _currentTime) > Timeout)
		{
			gameObject.SetActive(false);
		}
	}
}

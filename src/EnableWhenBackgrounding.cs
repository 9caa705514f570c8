/*
 * Sets its GameObject active on every pause or resume notification, whichever it is.
 */
using UnityEngine;
using System.Collections;

public class EnableWhenBackgrounding : MonoBehaviour {
	IEnumerator OnApplicationPause( bool paused )
	{
		gameObject.SetActive( true );
		yield return null;
	}
}

using UnityEngine;

/// <summary>
/// While enabled, points physics gravity along the device's measured down direction, turned into
/// world space by this camera.
/// </summary>
public class ChangeGravityToCameraDown : MonoBehaviour
{
	public Vector3 defaultGravity = new Vector3(0, 0, 90);
	public float gravityStrength = 90f;
	private bool _gravityModeEnabled = true;
	void Update()
	{
		if( _gravityModeEnabled && Input.accelerationEventCount > 0 )
		{
			Vector3 dir = Vector3.zero;

			// we assume that device is held parallel to the ground
			// and Home button is in the right hand
			dir.x = -Input.acceleration.x;
			dir.y = Input.acceleration.y;
			dir.z = -Input.acceleration.z;

			// transform acceleration/gravity from device basis to world
			dir = camera.transform.TransformDirection(dir);

			// Acceleration is in g units, so a flat device gives about gravityStrength in
			// magnitude.
			Physics.gravity = dir * gravityStrength;
		}
	}
	void OnGUI()
	{
		if( GUI.Button( new Rect(0, 0, 150, 50), "Toggle Gravity Mode" ) )
		{
			_gravityModeEnabled = !_gravityModeEnabled;
			if( !_gravityModeEnabled )
				Physics.gravity = defaultGravity;
		}
	}
}

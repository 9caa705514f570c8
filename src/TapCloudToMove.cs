using UnityEngine;

/// <summary>
/// A cloud that a tap sets drifting, and a second tap stops.
/// </summary>
public class TapCloudToMove : MonoBehaviour
{
	public Vector3 Velocity = new Vector3(1f, 0f, 0f);

	private bool _moving;

	public void Toggle()
	{
		_moving = !_moving;
	}

	void Update()
	{
		if (_moving)
			transform.position += Velocity * Time.deltaTime;
	}
}

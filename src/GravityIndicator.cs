/*
 * Each frame writes the current Physics.gravity vector into this object's GUIText.
 */
using UnityEngine;

public class GravityIndicator : MonoBehaviour {
	void Update()
	{
		guiText.text = "Gravity: " + Physics.gravity.ToString();
	}
}

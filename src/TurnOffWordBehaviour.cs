/*
 * At Awake, when Vuforia reports itself enabled, destroys this object's MeshRenderer and its child
 * named Text, if there is one.
 */
using Qualcomm.Vuforia;
using UnityEngine;

public class TurnOffWordBehaviour : MonoBehaviour {
	void Awake()
	{
		if (QCARRuntimeUtilities.IsQCAREnabled())
		{
			MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
			
			Destroy(meshRenderer);
			
            Transform textMesh = transform.FindChild("Text");
			if (textMesh != null)
			{
				Destroy(textMesh.gameObject);
			}
		}
	}
}

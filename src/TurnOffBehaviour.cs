using UnityEngine;
using Qualcomm.Vuforia;

/// <summary>
/// This component will turn off renderer and collider for the
/// game object it is attached to when the app starts up.
/// </summary>
public class TurnOffBehaviour : TurnOffAbstractBehaviour
{
    /// <summary>
    /// Will make sure renderer and collider are turned off for the game object.
    /// </summary>
    void Awake()
    {
        // The mesh is destroyed, not disabled, so it cannot be switched back on. Nothing changes
        // when Vuforia is not enabled.
        if (QCARRuntimeUtilities.IsQCAREnabled())
        {
            // Only the renderer and filter are removed here.
            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();

            Destroy(meshRenderer);

            MeshFilter meshFilter = GetComponent<MeshFilter>();

            Destroy(meshFilter);
        }
    }
}

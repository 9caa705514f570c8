/*
 * Concrete Unity component over the Vuforia base behaviour; requires a Camera.
 */
using Qualcomm.Vuforia;

[UnityEngine.RequireComponent(typeof (UnityEngine.Camera))]
public class SetBGCameraLayerBehaviour : SetBGCameraLayerAbstractBehaviour {}

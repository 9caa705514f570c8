/*
 * Concrete Unity component over the Vuforia webcam base behaviour; requires a Camera.
 */
using Qualcomm.Vuforia;

[UnityEngine.RequireComponent(typeof (UnityEngine.Camera))]
public class WebCamBehaviour : WebCamAbstractBehaviour {}

/*
 * Concrete, attachable form of the Vuforia surface base behaviour.
 */
using Qualcomm.Vuforia;

public class SurfaceBehaviour : SurfaceAbstractBehaviour {}

using UnityEngine;

/// <summary>
/// Keys for PlayerPrefs. The string is the stored key, so renaming one loses values already saved
/// on a device.
/// </summary>
public static class PlayerPrefKeys {
	// signifies that the player decided to skip the tutorial and just play the game
	public const string SKIP_TUTORIAL = "SKIP_TUTORIAL";

	// used for when user skips tutorial and the anim controller needs to be be skipped to 
	// the correct state
	public const string ANIM_CONTROLLER_STATE = "ANIM_CONTROLLER_STATE";

	// used for when the user skips the tutorial and the drawbridge animation needs to skip
	// to the correct normalized animation position offset
	public const string DRAWBRIDGE_ANIM_POS = "DRAWBRIDGE_ANIM_POS";

	// calibration, determines whether the ball is currently visible
	public const string BALL_CONTROLLER_ACTIVE = "BALL_CONTROLLER_ACTIVE";

}

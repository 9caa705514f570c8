/*
 * Event reporting whether the iOS camera permission check was granted.
 */
using UnityEngine;

public class IOSVideoCheckResponseEvent : GameEvent {
    public IOSVideoCheckResponseEvent(bool permissionGranted) {
        PermissionGranted = permissionGranted;
    }
    public bool PermissionGranted { get; private set; }
}

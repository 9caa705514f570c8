using UnityEngine;

/// <summary>
/// global:: makes the base resolve to the top-level GameEvent.
/// </summary>
public class DrawbridgeAnimationFinishedEvent : global::GameEvent {
	public DrawbridgeAnimationFinishedEvent() {
	}
}

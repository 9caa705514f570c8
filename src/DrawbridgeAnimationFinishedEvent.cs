/*
 * Data-free event signalling that a drawbridge animation has finished.
 */
using UnityEngine;

public class DrawbridgeAnimationFinishedEvent : GameEvent {
	public DrawbridgeAnimationFinishedEvent() {
	}
}

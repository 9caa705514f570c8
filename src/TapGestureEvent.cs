/*
 * Tap event at a screen point, marked as a UI event by both constructors. A listener calling
 * Consume sets Consumed, and the class offers no way to clear it.
 */
using UnityEngine;

public class TapGestureEvent : GameEvent {
    public TapGestureEvent(int startX, int startY) {
		Point = new Vector2(startX, startY);
		UIEvent = true;
	}
	
	public TapGestureEvent(Vector2 point) {
		Point = point;
		
		UIEvent = true;
	}

	public Vector2 Point { get; private set; }
	
	public bool UIEvent { get; set; }

	public bool Consumed { get; private set; }
	
	public void Consume() {
		Consumed = true;
	}
}

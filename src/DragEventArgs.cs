/*
 * Drag event holding start and end points as Vector2 values; the integer constructor widens its
 * coordinates to floats.
 */
using UnityEngine;

public class DragEventArgs : GameEvent {
    public DragEventArgs(int startX, int startY, int endX, int endY) {
        this.startPoint = new Vector2(startX, startY);
        this.endPoint = new Vector2(endX, endY);
    }

	public DragEventArgs(Vector2 startPoint, Vector2 endPoint) {
        this.startPoint = startPoint;
        this.endPoint = endPoint;
    }

    public Vector2 startPoint { get; private set; }

    public Vector2 endPoint { get; private set; }

}

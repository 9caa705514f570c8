/*
 * Swipe event that stores start point, end point, velocity and time as given. Distance is derived
 * from the points; for example, (10,20) to (110,20) gives (100,0).
 */
using UnityEngine;

public class SwipeEventArgs : GameEvent {
    public SwipeEventArgs(Vector2 startPoint, Vector2 endPoint, float velocity, float time) {
        StartPoint = startPoint;
        EndPoint = endPoint;
        Velocity = velocity;
        Time = time;
    }

    public Vector2 StartPoint { get; private set; }

    public Vector2 EndPoint { get; private set; }

    public Vector2 Distance { get { return EndPoint - StartPoint; } }

    public float Velocity { get; private set; }

    public float Time { get; private set; }
}

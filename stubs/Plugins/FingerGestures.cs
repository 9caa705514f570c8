// Stand-in for the FingerGestures plug-in: the gesture event and the tap, drag and swipe gestures.
// No touch screen here: the host raises the gestures that a player's touches would make.
using UnityEngine;

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture
{
    public Vector2 StartPosition;
    public Vector2 Position;
    public float ElapsedTime;
}

public class TapGesture : Gesture { }

public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase;
}

public class SwipeGesture : Gesture
{
    /// <summary>Screen pixels a second.</summary>
    public float Velocity;
}

public static class FingerGestures
{
    public delegate void EventHandler(Gesture gesture);
    public static event EventHandler OnGestureEvent;

    /// <summary>Host side: a recognized gesture goes to every listener.</summary>
    public static void Fire(Gesture gesture) { OnGestureEvent?.Invoke(gesture); }
}

/// <summary>
/// Event reporting whether target tracking is now active.
/// </summary>
public class TrackingStateChangedEvent : GameEvent {
    public TrackingStateChangedEvent(bool isTracking) {
        IsTracking = isTracking;
    }

    public bool IsTracking { get; private set; }
}

/// <summary>
/// Event carrying a new device pixel ratio, which WebView computes by dividing the page's value by
/// 1000.
/// </summary>
public class DevicePixelRatioChangedEvent : GameEvent {
    public DevicePixelRatioChangedEvent(float devicePixelRatio) {
        DevicePixelRatio = devicePixelRatio;
    }

    public float DevicePixelRatio { get; private set; }
}

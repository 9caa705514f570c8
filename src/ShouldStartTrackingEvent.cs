/// <summary>
/// Data-free event that WebView raises two seconds after AR is enabled, just before it destroys
/// itself.
/// </summary>
public class ShouldStartTrackingEvent : GameEvent {

}

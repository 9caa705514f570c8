/// <summary>
/// Data-free event that WebView.HandleOnReceivedKeyCode raises when the device back key arrives.
/// </summary>
public class BackButtonPressedEvent : GameEvent {
	public BackButtonPressedEvent() {
	}
}

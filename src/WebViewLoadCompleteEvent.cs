/// <summary>
/// Data-free event that WebView raises when it shows its page; SplashExtender then removes the
/// splash.
/// </summary>
public class WebViewLoadCompleteEvent : GameEvent {
}

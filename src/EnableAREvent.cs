/// <summary>
/// Event that turns AR mode on or off and may name a webview page; Page defaults to none.
/// </summary>
public class EnableAREvent : GameEvent {
    public EnableAREvent(bool enable, WebView.Pages page = WebView.Pages.none) {
        Enable = enable;
		Page = page;
    }
    public bool Enable { get; private set; }
	public WebView.Pages Page { get; private set; }
}

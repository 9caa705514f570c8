/// <summary>
/// Values kept across scene loads for the life of the app.
/// </summary>
public static class PersistantState
{
	// The page hash the web view opens on its next load; WebView clears it once used.
	public static string WebViewStartPage;

	public static bool SkipBrarazoIntroOnReturn;
}

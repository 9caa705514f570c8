/// <summary>
/// The two orientations, portrait or landscape, offered for the web view.
/// </summary>
public enum UniWebViewOrientation
{
    Portrait,
    LandScape,
}

/// <summary>
/// Data-free event that WebView raises fifteen frames after its Start, marking the scene as ready.
/// </summary>
public class SceneCompletlyLoadedEvent : GameEvent {

}

/// <summary>
/// Data-free event that MainSceneLoader raises on start; SplashExtender subscribes to it.
/// </summary>
public class ResetGameEvent : GameEvent {
}

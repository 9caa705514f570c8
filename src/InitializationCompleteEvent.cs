/// <summary>
/// Data-free event announcing that startup initialization has completed.
/// </summary>
public class InitializationCompleteEvent : GameEvent {
}

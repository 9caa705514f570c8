/// <summary>
/// Marker event with no data announcing that an animation controller sequence finished.
/// </summary>
public class AnimControllerFinishedSequenceEvent : GameEvent {
}

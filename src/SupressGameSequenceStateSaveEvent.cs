/// <summary>
/// Event asking that saving of game sequence state be suppressed; ClearCurrentState defaults to
/// true.
/// </summary>
public class SupressGameSequenceStateSaveEvent : GameEvent {
    public SupressGameSequenceStateSaveEvent(bool clearCurrentState = true) {
        ClearCurrentState = clearCurrentState;
    }

    public bool ClearCurrentState { get; private set; }
}

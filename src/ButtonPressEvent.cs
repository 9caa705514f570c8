/// <summary>
/// Event carrying the UIButton that was pressed, readable through Sender.
/// </summary>
public class ButtonPressEvent : GameEvent {
    public ButtonPressEvent(UIButton sender) {
        Sender = sender;
    }

    public UIButton Sender { get; private set; }
}

/* The super basic GameEvent, inherit off this class 
 * for any event you need to raise.
 */

public class GameEvent {
}

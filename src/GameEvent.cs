/*
 * Names of the events sent through GameController.EventDispatcher.
 */
public static class GameEvent
{
    public const string event_updatecoin = "event_updatecoin";
}

/*
 * Names of the events sent through GameController.EventDispatcher.
 */
public static class GameEvent
{
    public const string event_updatecoin = "event_updatecoin";       // double: GameData.coinNum
    public const string event_outputspeed = "event_outputspeed";     // decimal: raw output per second
    public const string event_getexp = "event_getexp";               // int: experience gained
    public const string event_updatemission = "event_updatemission"; // int: mission type
    public const string event_triggertrycar = "event_triggertrycar"; // no argument
}

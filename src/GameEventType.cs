/*
 * The kinds of timed in-turn event. Stored by integer value in saved event states.
 */
public enum GameEventType
{
    CongressExpirationEvent
}

/*
 * The kinds of task. Stored by integer value in saved task states, so new members go at the end.
 */
public enum TaskType
{
    Bill,
    Diplomacy,
    Military
}

/*
 * The buildings of the map where a task can take place.
 */
public enum TaskLocation
{
    Capitol,
    Defense,
    Health,
    Treasury,
    Education,
    Energy,
    Security,
    WhiteHouse,
    State,
    Airport
}

/*
 * The six agenda issues, in the order of AgendaSelectionView's toggles and sounds.
 */
public enum IssueType
{
    Deficit,
    Education,
    Energy,
    Kids,
    Health,
    Security
}

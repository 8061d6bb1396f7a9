/*
 * Shown between turns; Type names which intermission a turn ends with.
 */
public class IntermissionView : BaseView
{
  public enum Type
  {
    None,
    Year1,
    Year2,
    Year3,
    Year4
  }
}

/*
 * An item that Util.WeightedChoice can pick; a higher weight makes it likelier.
 */
namespace Utils
{
  public interface IWeighted
  {
    int GetWeight();
  }
}

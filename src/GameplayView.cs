/*
 * The gameplay map with its ten buildings; the capitol is at index 7.
 */
using UnityEngine;

public class GameplayView : BaseView
{
  [SerializeField]
  private BuildingControl[] _buildings;

  public BuildingControl[] buildings
  {
    get { return _buildings; }
  }
}

/*
 * A building of the gameplay map. onExitBuilding is raised when the player leaves the building
 * through its exit button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuildingControl : MonoBehaviour
{
  [SerializeField]
  private Button _buttonExit;

  // Actions
  public Action onExitBuilding;

  void Awake()
  {
    _buttonExit.onClick.AddListener(HandleExitClick);
  }

  private void HandleExitClick()
  {
    if(onExitBuilding != null)
    {
      onExitBuilding();
    }
  }
}

/*
 * One issue toggle of the agenda screen. It wraps a Toggle, is selected while the toggle is on and
 * raises onClick when it turns on.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgendaToggleControl : MonoBehaviour
{
  [SerializeField]
  private Toggle _toggle;

  // Actions
  public Action<bool> onClick;

  public bool isSelected { get; set; }

  public bool isOn
  {
    get { return _toggle.isOn; }
    set { _toggle.isOn = value; }
  }

  public bool interactable
  {
    get { return _toggle.interactable; }
    set { _toggle.interactable = value; }
  }

  void Awake()
  {
    _toggle.onValueChanged.AddListener(HandleValueChanged);
  }

  private void HandleValueChanged(bool value)
  {
    isSelected = value;
    if(value == false)
    {
      return;
    }

    if(onClick != null)
    {
      onClick(value);
    }
  }
}

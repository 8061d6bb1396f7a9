/*
 * A message with a title and two labelled buttons. Each button hides the view and then runs the
 * action given for it; the optional close button only hides the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericMessageView : BaseView
{
  [SerializeField]
  private Text _title;
  [SerializeField]
  private Text _message;
  [SerializeField]
  private Button _buttonLeft;
  [SerializeField]
  private Text _labelLeft;
  [SerializeField]
  private Button _buttonRight;
  [SerializeField]
  private Text _labelRight;
  [SerializeField]
  private Button _buttonClose;

  private Action _onLeft;
  private Action _onRight;

  void Awake()
  {
    _buttonLeft.onClick.AddListener(() => HandleClick(_onLeft));
    _buttonRight.onClick.AddListener(() => HandleClick(_onRight));
    _buttonClose.onClick.AddListener(() => HandleClick(null));
  }

  public bool Show(string title, string message, string leftLabel, string rightLabel, Action onLeft, Action onRight, bool showClose)
  {
    _title.text = title;
    _message.text = message;
    _labelLeft.text = leftLabel;
    _labelRight.text = rightLabel;
    _onLeft = onLeft;
    _onRight = onRight;
    _buttonClose.gameObject.SetActive(showClose);

    return Show();
  }

  private void HandleClick(Action action)
  {
    // Hidden first, so the action may show this view again.
    Hide();

    if(action != null)
    {
      action();
    }
  }
}

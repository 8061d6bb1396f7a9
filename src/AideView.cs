/*
 * The aide's tips. Show queues a message; the first queued message that is still valid when its
 * turn comes shows its pages, localized, with the aide's expression. The next button pages on, and
 * after the last page the message is completed and the next valid message shows, or the view hides
 * when none is left.
 */
using System.Collections.Generic;
using Filament.Localization;
using UnityEngine;
using UnityEngine.UI;

public class AideView : BaseView
{
  public enum Expression
  {
    Neutral,
    Disappointed
  }

  /// <summary>
  /// A message of one or more pages, each a localization key. Subclasses decide whether it is still
  /// worth showing and what completing it records.
  /// </summary>
  public class TextMessage
  {
    public string[] keys;
    public Expression expression;

    public TextMessage(string[] keys)
    {
      this.keys = keys;
      expression = Expression.Neutral;
    }

    public bool isCompleted { get; private set; }

    public virtual bool IsStillValid()
    {
      return !isCompleted;
    }

    public virtual void Complete()
    {
      isCompleted = true;
    }
  }

  [SerializeField]
  private Text _text;
  [SerializeField]
  private Button _buttonNext;
  /// <summary>
  /// One object per Expression, in the enum's order; only the current one is active.
  /// </summary>
  [SerializeField]
  private GameObject[] _expressions;

  private Queue<TextMessage> _queue = new Queue<TextMessage>();
  private TextMessage _current;
  private int _page;

  void Awake()
  {
    _buttonNext.onClick.AddListener(HandleNextClick);
  }

  public bool Show(TextMessage message)
  {
    _queue.Enqueue(message);

    if(_current == null)
    {
      ShowNext();
    }
    return true;
  }

  private void ShowNext()
  {
    _current = null;
    while(_queue.Count > 0)
    {
      TextMessage message = _queue.Dequeue();
      if(message.IsStillValid())
      {
        _current = message;
        _page = 0;
        for(int i = 0; i < _expressions.Length; ++i)
        {
          _expressions[i].SetActive(i == (int)message.expression);
        }
        ShowPage();
        Show();
        return;
      }
    }

    Hide();
  }

  private void ShowPage()
  {
    _text.text = LocalizationManager.instance.GetString(_current.keys[_page]);
  }

  private void HandleNextClick()
  {
    if(_current == null)
    {
      return;
    }

    ++_page;
    if(_page < _current.keys.Length)
    {
      ShowPage();
      return;
    }

    _current.Complete();
    ShowNext();
  }
}

/*
 * A speech bubble that shows pages of text. Its button pages on; after the last page the bubble
 * hides, the onComplete given to ShowText runs and onMessageDismiss is raised.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SpeechBubbleControl : MonoBehaviour
{
  [SerializeField]
  private Text _text;
  [SerializeField]
  private Button _buttonNext;

  // Actions
  public Action onMessageDismiss;

  private string[] _pages;
  private int _page;
  private Action _onComplete;

  void Awake()
  {
    _buttonNext.onClick.AddListener(HandleNextClick);
  }

  public void ShowText(string[] pages, Action onComplete)
  {
    _pages = pages;
    _page = 0;
    _onComplete = onComplete;
    _text.text = _pages[0];
    gameObject.SetActive(true);
  }

  private void HandleNextClick()
  {
    ++_page;
    if(_page < _pages.Length)
    {
      _text.text = _pages[_page];
      return;
    }

    gameObject.SetActive(false);

    if(_onComplete != null)
    {
      _onComplete();
    }
    if(onMessageDismiss != null)
    {
      onMessageDismiss();
    }
  }
}

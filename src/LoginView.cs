/*
 * Shown when the site has nobody signed in. The player can play as a guest, which opens the title
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginView : BaseView
{
  [SerializeField]
  private Button _buttonGuest;

  void Awake()
  {
    _buttonGuest.onClick.AddListener(HandleGuestClick);
  }

  private void HandleGuestClick()
  {
    Hide();
    ViewManager.instance.GetView<TitleMenuView>().Show(true);
  }
}

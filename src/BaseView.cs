/*
 * Base of every view that ViewManager loads. A view is shown by activating its object and hidden
 * by deactivating it; Show and Hide return false when there is nothing to do. onHide is raised on
 * each Hide that hides the view.
 */
using System;
using UnityEngine;

public class BaseView : MonoBehaviour
{
  // Actions
  public Action<BaseView> onHide;

  public virtual bool Show()
  {
    if(gameObject.activeSelf)
    {
      return false;
    }

    gameObject.SetActive(true);
    return true;
  }

  public virtual bool Hide()
  {
    if(gameObject.activeSelf == false)
    {
      return false;
    }

    gameObject.SetActive(false);

    if(onHide != null)
    {
      onHide(this);
    }
    return true;
  }
}

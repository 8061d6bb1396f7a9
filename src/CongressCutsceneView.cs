/*
 * The congress cutscene. It hides itself once its duration has run after each Show.
 */
using UnityEngine;

public class CongressCutsceneView : BaseView
{
  [SerializeField]
  private float _duration = 3;

  private Utils.Timer _timer;

  public override bool Show()
  {
    if(base.Show() == false)
    {
      return false;
    }

    _timer = new Utils.Timer(_duration, true);
    _timer.onComplete += (Utils.Timer timer) => Hide();
    return true;
  }

  void Update()
  {
    if(_timer != null)
    {
      _timer.Update(Time.deltaTime);
    }
  }
}

/*
 * The congress hall behind the congress screens, with the avatar at the front. In HUD mode the
 * hall's HUD overlay shows.
 */
using UnityEngine;

public class CongressBackgroundControl : MonoBehaviour
{
  [SerializeField]
  private GameObject _hud;
  [SerializeField]
  private AvatarControl _avatarFront;

  public AvatarControl avatarFrontControl
  {
    get { return _avatarFront; }
  }

  public void SetHudMode(bool isHud)
  {
    _hud.SetActive(isHud);
  }
}

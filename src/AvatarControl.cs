/*
 * An avatar drawn in a scene; Talk plays its talking animation.
 */
using UnityEngine;

public class AvatarControl : MonoBehaviour
{
  [SerializeField]
  private Animator _animator;

  public void Talk()
  {
    _animator.SetTrigger("Talk");
  }
}

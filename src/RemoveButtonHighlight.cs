/*
 * Clears the button's highlighted sprite in Awake, so hovering shows no highlight graphic. Reset
 * fills the button field from the same object when the component is added in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Removes the highlight graphic from the button.
/// </summary>
public class RemoveButtonHighlight : MonoBehaviour
{
  [SerializeField]
  private Button _button;

  void Reset()
  {
    Button button = GetComponent<Button>();
    if(button != null)
    {
      _button = button;
    }
  }

  void Awake()
  {
    SpriteState spriteState = _button.spriteState;
    spriteState.highlightedSprite = null;
    _button.spriteState = spriteState;
  }
}

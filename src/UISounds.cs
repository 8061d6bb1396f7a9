/*
 * Wires sound playback onto UI buttons and toggles. When _auto is set, Awake calls AddSounds,
 * which attaches listeners to this object, its children or both, depending on _mode. Click and
 * value-change sounds hang off the controls' own events, while hover sounds and the disabled-click
 * sound hang off a PointerListeners component that is found or added on each control. Each
 * handler checks the control's state and plays the assigned clip through Game.instance.PlaySFX by
 * the clip's name, so a clip only names a sound and a missing clip means silence. Listeners are
 * added and never removed, so each AddSounds call adds another set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays sounds in response to toggle and button events.
/// </summary>
public class UISounds : MonoBehaviour
{
  public enum Mode
  {
    /// <summary>
    /// Both covers this object and every child control.
    /// </summary>
    Both,
    Self,
    Children,
  }

  [System.Serializable]
  public class ToggleSounds
  {
    [Tooltip("Sound to play when a toggle is turned on.")]
    public AudioClip toggleOn;
    [Tooltip("Sound to play when a toggle is turned off.")]
    public AudioClip toggleOff;
    [Tooltip("Sound to play when the mouse hovers over a toggle.")]
    public AudioClip mouseOver;
    [Tooltip("Sound to play when the mouse leaves a toggle.")]
    public AudioClip mouseOut;
  }

  [System.Serializable]
  public class ButtonSounds
  {
    [Tooltip("Sound to play when a button is pressed.")]
    public AudioClip click;
    [Tooltip("Sound to play when a disabled button is pressed.")]
    public AudioClip clickDisabled;
    [Tooltip("Sound to play when the mouse hovers over a button.")]
    public AudioClip mouseOver;
    [Tooltip("Sound to play when the mouse leaves a button.")]
    public AudioClip mouseOut;
  }

  [SerializeField, Tooltip("Sounds for toggles.")]
  private ToggleSounds _toggleSounds;
  [SerializeField, Tooltip("Sounds for buttons.")]
  private ButtonSounds _buttonSounds;
	[SerializeField, Tooltip("Determines what game objects are affected.")]
	private Mode _mode = Mode.Both;
  /// <summary>
  /// When false, nothing is wired until AddSounds is called from elsewhere.
  /// </summary>
  [SerializeField]
  private bool _auto = true;

  void Awake()
  {
    if(_auto == true)
    {
      AddSounds();
    }
  }

	/// <summary>
	/// Add sounds to UI gameojbects. Should only be run once.
	/// </summary>
	public void AddSounds()
	{
		// Add to children.
		if(_mode == Mode.Both || _mode == Mode.Children)
		{
			// Attach click sounds to all child buttons.
			Button[] buttons = GetComponentsInChildren<Button>(true);
			// The search includes inactive children and this object itself. Because this object
			// carries UISounds, it is skipped here and handled only by the self pass below, so
			// Both mode never wires it twice. Any child with its own UISounds is left to that
			// component.
			for(int i = 0; i < buttons.Length; ++i)
			{
				// Skip self or button with sounds.
				if(buttons[i].GetComponent<UISounds>() == null)
				{
					AddButtonListeners(buttons[i]);
				}
			}

			// Attach over/out sounds to all children toggles.
			Toggle[] toggles = GetComponentsInChildren<Toggle>(true);
			for(int i = 0; i < toggles.Length; ++i)
			{
				if(toggles[i].GetComponent<UISounds>() == null)
				{
					AddToggleListeners(toggles[i]);
				}
			}
		}

		// Add to self.
		if(_mode == Mode.Both || _mode == Mode.Self)
		{
			// Attach click sounds with self.
			Button button = GetComponent<Button>();
			if(button != null)
			{
				AddButtonListeners(button);
			}

			// Attach over/out sounds with self.
			Toggle toggle = GetComponent<Toggle>();
			if(toggle != null)
			{
				AddToggleListeners(toggle);
			}
		}
	}

  /// <summary>
  /// Adds sound listeners to store buttons.
  /// </summary>
  private void AddButtonListeners(Button button)
  {
    button.onClick.AddListener(() => HandleOnClick(button));

    // Get listeners to play the "over" / "out" sounds.
    PointerListeners pListeners = button.GetComponent<PointerListeners>();
    // An existing PointerListeners is reused, and its onEnter and onExit delegates are added to
    // with += rather than replaced.
    if(pListeners == null)
    {
      pListeners = button.gameObject.AddComponent<PointerListeners>();
    }

    pListeners.onEnter += () => HandleOnButtonOver(button);
    pListeners.onExit += () => HandleOnButtonOut(button);
    // A button that is not interactable sends no onClick, so its press plays clickDisabled.
    pListeners.onDown += () => { if(button.interactable == false) HandleOnClick(button); };
  }

  /// <summary>
  /// Adds Sound Listeners to toggles.
  /// </summary>
  private void AddToggleListeners(Toggle toggle)
  {
    // The new value is ignored, because HandleOnToggle reads isOn itself.
    toggle.onValueChanged.AddListener((bool a) => HandleOnToggle(toggle));

    PointerListeners pListeners = toggle.GetComponent<PointerListeners>();
    if(pListeners == null)
    {
      pListeners = toggle.gameObject.AddComponent<PointerListeners>();
    }

    pListeners.onEnter += () => HandleOnToggleOver(toggle);
    pListeners.onExit += () => HandleOnToggleOut(toggle);
  }

  private void HandleOnToggle(Toggle toggle)
  {
    // Value changes on controls that are inactive in the hierarchy, such as toggles reset by code
    // on a hidden panel, play nothing.
    if(toggle.gameObject.activeInHierarchy == false)
    {
      return;
    }

    if(toggle.isOn == true)
    {
      if(_toggleSounds.toggleOn != null)
      {
        Game.instance.PlaySFX(_toggleSounds.toggleOn.name);
      }
    }
    else
    {
      if(_toggleSounds.toggleOff != null)
      {
        // Inside a group, the off sound is held back while any toggle of that group is still on.
        // It plays only when the group is left with none on.
        if(toggle.group != null)
        {
          if(toggle.group.AnyTogglesOn() == false)
          {
            Game.instance.PlaySFX(_toggleSounds.toggleOff.name);
          }
        }
        else
        {
          Game.instance.PlaySFX(_toggleSounds.toggleOff.name);
        }
      }
    }

  }

  private void HandleOnClick(Button button)
  {
    if(button.gameObject.activeInHierarchy == false)
    {
      return;
    }

    // Interactable buttons play click, and non-interactable ones play clickDisabled instead.
    if(button.interactable == true)
    {
      if(_buttonSounds.click != null)
      {
        Game.instance.PlaySFX(_buttonSounds.click.name);
      }
    }
    else
    {
      if(_buttonSounds.clickDisabled != null)
      {
        Game.instance.PlaySFX(_buttonSounds.clickDisabled.name);
      }
    }

  }

  private void HandleOnButtonOver(Button button)
  {
    // Hover sounds play only for interactable buttons; disabled buttons stay silent on enter and
    // exit.
    if(button.interactable == true)
    {
      if(_buttonSounds.mouseOver != null)
      {
        Game.instance.PlaySFX(_buttonSounds.mouseOver.name);
      }
    }
  }

  private void HandleOnButtonOut(Button button)
  {
    if(button.interactable == true)
    {
      if(_buttonSounds.mouseOut != null)
      {
        Game.instance.PlaySFX(_buttonSounds.mouseOut.name);
      }
    }
  }

  private void HandleOnToggleOver(Toggle toggle)
  {
    // Same interactable rule as for buttons, using the toggle clips.
    if(toggle.interactable == true)
    {
      if(_toggleSounds.mouseOver != null)
      {
        Game.instance.PlaySFX(_toggleSounds.mouseOver.name);
      }
    }
  }

  private void HandleOnToggleOut(Toggle toggle)
  {
    if(toggle.interactable == true)
    {
      if(_toggleSounds.mouseOut != null)
      {
        Game.instance.PlaySFX(_toggleSounds.mouseOut.name);
      }
    }
  }
}

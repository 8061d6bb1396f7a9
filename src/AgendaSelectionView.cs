/*
 * Screen where the player picks one of six issues before a congress speech. Show resets and locks
 * the toggles, lowers the music and plays the congress cutscene, and the toggles unlock when that
 * cutscene view hides. Clicking an issue records it and enables Continue, which shows that issue's
 * speech with applause. Dismissing the speech hides this view, stores the issue in the session
 * and, when logged in, sends it as a stat. The order of _issues, TOGGLE_SFX and IssueType must
 * agree, because one index serves all three.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Filament.Audio;

public class AgendaSelectionView : BaseView
{
  [SerializeField]
  private Animator _animator;
  [SerializeField]
  private CongressBackgroundControl _congressBackgroundPrefab;
  [SerializeField]
  private Transform _congressBackgroundMount;
  [SerializeField]
  private Transform _issuesContainer;
  [SerializeField]
  private SpeechBubbleControl _speechBubble;
  [SerializeField]
  private string _defaultText;
  [SerializeField]
  private Button _buttonContinue;
  [SerializeField]
  private Text _description;
  [SerializeField]
  private ToggleGroup _toggleGroup;
  [SerializeField]
  private AgendaToggleControl _deficit;
  [SerializeField]
  private AgendaToggleControl _education;
  [SerializeField]
  private AgendaToggleControl _energy;
  [SerializeField]
  private AgendaToggleControl _kids;
  [SerializeField]
  private AgendaToggleControl _health;
  [SerializeField]
  private AgendaToggleControl _security;

  /// <summary>
  /// Set from a toggle index by a cast, and it keeps its previous value until the player clicks an
  /// issue.
  /// </summary>
  private IssueType _selectedIssue;
  private AgendaToggleControl[] _issues;
  private AgendaToggleControl _lastSelected;
  private CongressBackgroundControl _congressBackground;
  private SoundInterface _applauseSfx;

	// Sfx
	private readonly string[] TOGGLE_SFX = new[] {"toggle_deficit",
		"toggle_education",
		"toggle_energy",
		"toggle_youth",
		"toggle_health",
		"toggle_security",
	};

  void Awake()
  {
    _buttonContinue.onClick.AddListener(HandleOnContinueClick);

    // Set up the issues.
    _issues = new AgendaToggleControl[] {_deficit, _education, _energy, _kids, _health, _security};
    for(int i = 0; i < _issues.Length; ++i)
    {
      // A copy of i, so each closure keeps its own index instead of sharing the loop variable.
      int type = i;
      _issues[i].onClick += (bool a) => HandleIssueClick(type);
    }

    // The background is mounted once per view instance, not on each Show.
    _congressBackground = Utils.Util.Mount<CongressBackgroundControl>(_congressBackgroundPrefab, _congressBackgroundMount);
    _congressBackground.SetHudMode(false);

    _speechBubble.onMessageDismiss += HandleAgendaSpeechDismissed;
  }

  public override bool Show()
  {
    if(base.Show() == false)
    {
      return false;
    }

    // The toggles are cleared and stay locked until HandleCongressCutsceneComplete unlocks them.
    _toggleGroup.SetAllTogglesOff();
    foreach(AgendaToggleControl issue in _issues)
    {
      issue.isOn = false;
      issue.interactable = false;
    }

    // Reset button state.
    _buttonContinue.interactable = false;
    // Clearing _lastSelected lets the first click after Show count, even on the issue picked
    // during the previous visit.
    _lastSelected = null;

    // Reset screen text.
    _description.text = _defaultText;

    // Lower music volume.
    Game.instance.SetMusicVolume(SettingsManager.instance.settings.generalSettings.buildingMusicVolume,
      SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);

    // Preload and run the congress cutscene.
    CongressCutsceneView view = ViewManager.instance.GetView<CongressCutsceneView>();
    // The handler is added on every Show and removes itself when it runs, so handlers do not pile
    // up across visits.
    view.onHide += HandleCongressCutsceneComplete;
    view.Show();

    _issuesContainer.gameObject.SetActive(true);
    return true;
  }

  public override bool Hide()
  {
    if(base.Hide() == false)
    {
      return false;
    }

    // Reset music volume.
    Game.instance.SetMusicVolume(1, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);

    return true;
  }

  private void HandleCongressCutsceneComplete(BaseView view)
  {
    view.onHide -= HandleCongressCutsceneComplete;

    foreach(AgendaToggleControl issue in _issues)
    {
      issue.interactable = true;
    }
  }

  private void HandleOnContinueClick()
  {
    StartCoroutine(HandleOnContinueClick_CR());
  }

  private IEnumerator HandleOnContinueClick_CR()
  {
    // Give some time for button graphics to reset.
    yield return new WaitForEndOfFrame();

    // Uses the last clicked issue. Continue becomes interactable only after a click in this visit,
    // so an issue has been chosen.
    IssueContent content = ContentManager.instance.GetIssue(_selectedIssue);
    _speechBubble.ShowText(new string[] { content.speech }, null);
    _animator.SetBool("AgendaPanel", false);

    // The applause handle is kept so HandleAgendaSpeechDismissed can stop it.
    _applauseSfx = Game.instance.PlaySFX("congress_end_of_speech");
    _congressBackground.avatarFrontControl.Talk();
  }

  private void HandleAgendaSpeechDismissed()
  {
    _applauseSfx.Stop();
    // Hide restores the music volume to 1 through the override above.
    Hide();

    Game.instance.session.issue = _selectedIssue;

    // Add Stats
    if(WebManager.instance.isLoggedIn)
    {
      // Deficit is sent with a longer label; every other issue uses its enum name.
      WebManager.instance.SetStat("Focus Issue", (_selectedIssue == IssueType.Deficit) ? "Deficit Reduction" : _selectedIssue.ToString());
    }
  }

  private void HandleIssueClick(int type)
  {
    AgendaToggleControl issue = _issues[type];
    // Ignores clicks while the toggles are locked during the cutscene.
    if(issue.interactable == false)
    {
      return;
    }

    // Clicking the current issue again changes nothing and replays no sound.
    if(_lastSelected == _issues[type])
    {
      return;
    }

    if(_lastSelected != null)
    {
      // The previous choice is marked unselected, so only one issue shows as selected.
      _lastSelected.isSelected = false;
    }
    _lastSelected = issue;

    // The index doubles as the IssueType value, so _issues must follow the enum's order. Example:
    // index 3 (_kids) casts to the enum member with value 3 and plays toggle_youth.
    _selectedIssue = (IssueType)type;
    _description.text = ContentManager.instance.GetIssue(_selectedIssue).description;
    _buttonContinue.interactable = true;

    Game.instance.PlaySFX(TOGGLE_SFX[type]);
  }
}

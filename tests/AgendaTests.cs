/*
 * Tests for the agenda screen, where the player picks the issue to speak about to congress. Each
 * test opens the view either offline or after signing in through a mock server. It then drives
 * clicks and frame steps, and checks the cutscene lock, issue descriptions, single selection, the
 * speech, the music volume and the "Focus Issue" stat. Helpers find controls by GameObject name.
 */
using System.Linq;
using Filament.Audio;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AgendaTests : GameTest
{
    private AgendaSelectionView view;

    /// <summary>
    /// A null user boots with no server; otherwise the signed-in prompt is accepted with CONTINUE,
    /// and the test waits for the title menu before loading the agenda and cutscene views.
    /// </summary>
    private void Open(string user)
    {
        // Offline or signed in, the title music plays.
        if (user != null)
        {
            StartServer(user);
            Boot();
            Click("CONTINUE");
            RunUntil(() => Shown<TitleMenuView>());
        }
        else
        {
            Boot();
        }
        LoadViews(typeof(CongressCutsceneView), typeof(AgendaSelectionView));
        view = ViewManager.instance.GetView<AgendaSelectionView>();
        view.Show();
    }

    private Toggle Issue(string name)
    {
        // First throws if no toggle has that name, so a renamed control fails loudly.
        return view.GetComponentsInChildren<Toggle>().First(t => t.name == name);
    }

    private string Description()
    {
        return view.GetComponentsInChildren<Text>().First(t => t.name == "Description").text;
    }

    private bool ContinueEnabled()
    {
        return view.GetComponentsInChildren<Button>().First(b => b.name == "Continue").interactable;
    }

    [Fact]
    public void ShowLocksTogglesUntilCutsceneEndsAndLowersMusic()
    {
        Open(null);
        Assert.True(Shown<CongressCutsceneView>());
        Assert.All(view.GetComponentsInChildren<Toggle>(), t => Assert.False(t.interactable));
        Click("Deficit");
        Assert.False(Issue("Deficit").isOn);
        Assert.Equal("Pick the issue you will speak about to the congress.", Description());
        Assert.False(ContinueEnabled());
        // 130 frames are enough for the cutscene to end; until then the toggles are not
        // interactable and clicks change nothing.
        Frames(130);
        Assert.False(Shown<CongressCutsceneView>());
        Assert.All(view.GetComponentsInChildren<Toggle>(), t => Assert.True(t.interactable));
        // While the agenda is open, the music stays lowered to 0.3.
        Assert.Equal(0.3f, SoundManager.music.volume, 3);
    }

    [Fact]
    public void ClickingIssuesDescribesThemAndSelectsOne()
    {
        Open(null);
        Frames(130);
        Click("Deficit");
        Assert.Equal(ContentManager.instance.GetIssue(IssueType.Deficit).description, Description());
        Assert.True(ContinueEnabled());
        Assert.Contains("toggle_deficit", Sounds());
        AgendaToggleControl deficit = Issue("Deficit").GetComponent<AgendaToggleControl>();
        Assert.True(deficit.isSelected);
        // The "Youth" toggle maps to IssueType.Kids, not to an enum member of the same name.
        Click("Youth");
        Assert.False(deficit.isSelected);
        Assert.False(deficit.isOn);
        Assert.Contains("toggle_youth", Sounds());
        Assert.Equal(ContentManager.instance.GetIssue(IssueType.Kids).description, Description());
        // Hiding and showing again clears any selection.
        view.Hide();
        view.Show();
        Assert.DoesNotContain(view.GetComponentsInChildren<AgendaToggleControl>(), t => t.isSelected);
    }

    [Fact]
    public void SpeechThenDismissSetsIssueAndSendsStat()
    {
        Open("alice");
        Frames(130);
        Click("Deficit");
        Click("CONTINUE");
        Frames(1);
        Assert.Contains(ContentManager.instance.GetIssue(IssueType.Deficit).speech, view.GetComponentsInChildren<Text>().Select(t => t.text));
        Assert.Contains("congress_end_of_speech", Sounds());
        Click("NEXT");
        Assert.False(Shown<AgendaSelectionView>());
        Assert.Equal(IssueType.Deficit, Game.instance.session.issue);
        RunUntil(() => server.stats.ContainsKey("Focus Issue"));
        // The stat carries the issue's display name, "Deficit Reduction", not the enum name.
        Assert.Equal("Deficit Reduction", server.stats["Focus Issue"]);
        Frames(70);
        // 70 frames after the speech is dismissed, the music is back at full volume.
        Assert.Equal(1, SoundManager.music.volume, 3);
        Assert.DoesNotContain("congress_end_of_speech", Sounds());
    }

    [Fact]
    public void OtherIssueIsSentByName()
    {
        Open("alice");
        Frames(130);
        Click("Health");
        Click("CONTINUE");
        Frames(1);
        Click("NEXT");
        RunUntil(() => server.stats.ContainsKey("Focus Issue"));
        // Health's display name equals its enum name, unlike Deficit.
        Assert.Equal("Health", server.stats["Focus Issue"]);
    }
}

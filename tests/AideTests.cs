/*
 * Tests for when the aide pops up with a tip. xUnit builds a new instance per test, so each test
 * boots the game afresh and loads the aide, intermission and gameplay views. It then changes
 * session state, tasks or turns and checks which localized tip AideView shows, or that none does.
 * Clicking NEXT dismisses the current tip.
 */
using Filament.Localization;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class AideTests : GameTest
{
    private static GameSession session { get { return Game.instance.session; } }

    public AideTests()
    {
        Boot();
        LoadViews(typeof(AideView), typeof(IntermissionView), typeof(GameplayView));
    }

    private static string Aide()
    {
        // Null when the aide is hidden; otherwise its first Text, which holds the tip.
        return Shown<AideView>() ? Texts<AideView>()[0] : null;
    }

    private static string Text(string key)
    {
        return LocalizationManager.instance.GetString(key);
    }

    private static void ExitCapitol()
    {
        // The view must be shown first: the button only reacts to clicks while its GameObject is
        // active in the hierarchy.
        ViewManager.instance.GetView<GameplayView>().Show();
        // Building index 7 is the capitol; the click is sent straight to the button with no
        // pointer data.
        ViewManager.instance.GetView<GameplayView>().buildings[7].GetComponentsInChildren<Button>()[0].OnPointerClick(null);
    }

    private static void Current(BaseTaskState task)
    {
        session.AddTask(task);
        // A null location selects the task without placing it anywhere.
        session.SetCurrentTask(task.id, null);
    }

    [Fact]
    public void MailboxChangeShowsMailTipOnce()
    {
        session.AddMail("letter");
        Assert.Equal(Text("Aide_Mail"), Aide());
        Click("NEXT");
        Assert.Null(Aide());
        session.RemoveMail("letter");
        // Once dismissed, the mail tip does not return when the mailbox changes again.
        Assert.Null(Aide());
    }

    [Fact]
    public void BillTaskShowsLawTipUntilCompleted()
    {
        // A diplomacy task with no delegate chosen gives no tip.
        Current(new DiplomacyTaskState { id = "diplomacy_trade_summit", type = TaskType.Diplomacy });
        Assert.Null(Aide());
        Current(new BillTaskState { id = "bill_school_lunch" });
        Assert.Equal(Text("Aide_Laws"), Aide());
        Click("NEXT");
        // Dismissing the tip marks the Bills tutorial complete, so selecting the same bill again
        // shows nothing.
        Assert.True(session.GetTutorial(MessageManager.Tutorial.Bills).isCompleted);
        session.SetCurrentTask("bill_school_lunch", null);
        Assert.Null(Aide());
    }

    [Fact]
    public void IntermissionKeepsTaskTipsBack()
    {
        ViewManager.instance.GetView<IntermissionView>().Show();
        Current(new BillTaskState { id = "bill_school_lunch" });
        // While the intermission view is shown, task tips are held back.
        Assert.Null(Aide());
    }

    [Fact]
    public void DiplomacyTipFollowsTheDelegate()
    {
        DiplomacyTaskState trip = new DiplomacyTaskState { id = "diplomacy_trade_summit", type = TaskType.Diplomacy, selectedDelegate = DiplomacyTaskState.SelectedDelegate.President };
        Current(trip);
        Assert.Equal(Text("Aide_DiplomacyAirport"), Aide());
        Click("NEXT");
        trip.selectedDelegate = DiplomacyTaskState.SelectedDelegate.SecretaryOfState;
        // With the Secretary of State as delegate and the task at TaskLocation.State, the state
        // tip replaces the airport one.
        session.SetCurrentTask(trip.id, TaskLocation.State);
        Assert.Equal(Text("Aide_DiplomacyState"), Aide());
    }

    [Fact]
    public void ApprovalWarningsShowAtZeroAndLow()
    {
        session.approvalRating = 30;
        Assert.Null(Aide());
        session.approvalRating = 4;
        // At 4 the "zero" warning already shows, and at 30 no warning shows.
        Assert.Equal(Text("Aide_ApprovalZero"), Aide());
        Click("NEXT");
        session.approvalRating = 20;
        Assert.Equal(Text("Aide_ApprovalLow"), Aide());
        // The low-approval tip turns on the aide's Disappointed face, while the full-support tip
        // turns it off.
        Assert.True(Util.FindChildRecursively(ViewManager.instance.GetView<AideView>().transform, "Disappointed").gameObject.activeSelf);
    }

    [Fact]
    public void FullAgendaSupportShowsTip()
    {
        session.agendaSupport = 99;
        Assert.Null(Aide());
        session.agendaSupport = 100;
        Assert.Equal(Text("Aide_Supported"), Aide());
        Assert.False(Util.FindChildRecursively(ViewManager.instance.GetView<AideView>().transform, "Disappointed").gameObject.activeSelf);
    }

    [Fact]
    public void LeavingCapitolShowsAgendaTipAfterFirstTurn()
    {
        ExitCapitol();
        // No tip before the first turn has started.
        Assert.Null(Aide());
        Game.instance.StartTurn(1);
        ExitCapitol();
        Assert.Equal(Text("Aide_Support"), Aide());
    }

    [Fact]
    public void TurnThreeAndFourRemind()
    {
        Game.instance.StartTurn(3);
        Assert.Equal(Text("Aide_War2"), Aide());
        Click("NEXT");
        Game.instance.StartTurn(4);
        Assert.Equal(Text("Aide_War3"), Aide());
        Click("NEXT");
        session.warState = GameSession.WarState.War;
        // On turn 4 during a war, the support reminder replaces the war reminder; once MaxAgenda
        // is done at full support, the bills tip shows instead.
        Game.instance.StartTurn(4);
        Assert.Equal(Text("Aide_Support3"), Aide());
        Click("NEXT");
        session.GetTutorial(MessageManager.Tutorial.MaxAgenda).isCompleted = true;
        session.agendaSupport = 100;
        Game.instance.StartTurn(4);
        Assert.Equal(Text("Aide_Bills"), Aide());
    }

    [Fact]
    public void TurnFiveSaysSoLongByApproval()
    {
        session.approvalRating = 50;
        Game.instance.StartTurn(5);
        Assert.Equal(Text("Aide_SoLong"), Aide());
        Click("NEXT");
        session.approvalRating = 49;
        Game.instance.StartTurn(5);
        // 50 is the lowest approval that still gets the good farewell, and 49 gets the bad one.
        Assert.Equal(Text("Aide_SoLongBad"), Aide());
    }

    [Fact]
    public void QueuedTipNoLongerValidIsSkipped()
    {
        session.AddMail("letter");
        session.approvalRating = 20;
        // Mail and low approval both qualify here; the mail tip comes first. Raising approval to
        // 60 before dismissing it makes the queued low-approval tip invalid, so it is dropped and
        // its tutorial stays incomplete.
        Assert.Equal(Text("Aide_Mail"), Aide());
        session.approvalRating = 60;
        Click("NEXT");
        Assert.Null(Aide());
        Assert.False(session.GetTutorial(MessageManager.Tutorial.LowApproval).isCompleted);
    }

    [Fact]
    public void UnloadingGameplayUnhooksCapitol()
    {
        BuildingControl capitol = ViewManager.instance.GetView<GameplayView>().buildings[7];
        Assert.NotNull(capitol.onExitBuilding);
        ViewManager.instance.UnloadViews(typeof(GameplayView));
        // Unloading the gameplay view clears the capitol's exit callback.
        Assert.Null(capitol.onExitBuilding);
    }
}

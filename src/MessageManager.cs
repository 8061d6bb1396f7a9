/*
 * Shows one-time advisor tips through AideView when session events fire, plus fixed reminders on
 * particular turns. Awake subscribes the handlers to GameSession, Game and ViewManager events, so
 * Game.instance.session and ViewManager.instance must already exist when this component awakes.
 * Each tip handler reads a TutorialState from the session and returns if it is completed;
 * otherwise it queues a message on AideView. Most tips use the private TextMessage subclasses
 * below: IsStillValid re-checks the condition that triggered the tip, and Complete sets the
 * matching TutorialState. The flag is therefore set in Complete, not when the tip is queued. The
 * mailbox tip is the exception, since its handler sets its own flag.
 */
using UnityEngine;
using System.Collections.ObjectModel;

public class MessageManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recent MessageManager to awake; nothing here clears it.
    /// </summary>
    public static MessageManager instance { get; private set; }

    /// <summary>
    /// Keys for GameSession.GetTutorial. Each value names one one-time tip whose completion flag is
    /// stored in the session.
    /// </summary>
    public enum Tutorial
    {
        Mailbox,
        Bills,
        DiplomacyState,
        DiplomacyPresident,
        LowApproval,
        ZeroApproval,
        MaxAgenda,
        Agenda
    }

    private Coroutine _crBill_WhiteHouseClosed_Delay;
    private Coroutine _crDiplomacy_WhiteHouseClosed_President_Delay;
    private Coroutine _crDiplomacy_WhiteHouseClosed_State_Delay;

    void Awake()
    {
        instance = this;

        // Register event handlers.
        GameSession session = Game.instance.session;
        session.onMailboxQueueChanged += HandleMailboxTutorial;
        // Both task handlers receive the same task-change event, and each returns at once when
        // taskId is null, meaning no task is current.
        session.onCurrentTaskChanged += HandleBillTutorial;
        session.onCurrentTaskChanged += HandleDiplomacyTutorial;
        session.onApprovalRatingChanged += HandleApprovalWarnings;
        session.onAgendaSupportChanged += HandleMaxAgenda;

// Gameplay views can be loaded and unloaded repeatedly, so the building exit handler is attached
// on each load and removed on unload to keep subscriptions from stacking.
ViewManager.instance.onViewLoaded += HandleGameplayLoaded;
ViewManager.instance.onViewUnloaded += HandleGameplayUnloaded;

        // Multicast delegates run in subscription order, so on each turn start the reminders run
        // before the turn-5 message.
        Game.instance.onTurnStarted += HandleReminders;
        Game.instance.onTurnStarted += HandleSoLongMessage;
    }

    /// <summary>
    /// Nothing in the mailbox is inspected, so any queue change triggers the tip, even one that
    /// empties the queue. The flag is set right after Show, without waiting for the message to
    /// complete.
    /// </summary>
    void HandleMailboxTutorial(ReadOnlyCollection<string> mailbox)
    {
        TutorialState state = Game.instance.session.GetTutorial(Tutorial.Mailbox);
        if (state.isCompleted)
            return;

        ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_Mail" }));

        state.isCompleted = true;
    }

    /// <summary>
    /// Shows the bill tip when the current task is a bill and the intermission view is inactive.
    /// The Bills flag is set only in BillTutorialMessage.Complete.
    /// </summary>
    void HandleBillTutorial(string taskId, TaskLocation? location)
    {
        if (taskId == null)
            return;

        GameSession session = Game.instance.session;

        TutorialState state = session.GetTutorial(Tutorial.Bills);
        if (state.isCompleted)
            return;

        // While the intermission view is in the hierarchy no tip is queued; the message's
        // IsStillValid repeats this check.
        if (ViewManager.instance.GetView<IntermissionView>().gameObject.activeInHierarchy)
        {
            return;
        }

        // The task's content is looked up through session.currentTaskId to read its type.
        BaseTaskContent content = ContentManager.instance.GetTask(session.currentTaskId);

        if (content.type == TaskType.Bill)
        {
            ViewManager.instance.GetView<AideView>().Show(new BillTutorialMessage(new string[] { "Aide_Laws" }));
        }
    }

    /// <summary>
    /// Picks between two diplomacy tips based on the delegate selected on the current task. The
    /// early return fires only when both tips are done, so one can still show after the other has
    /// completed.
    /// </summary>
    void HandleDiplomacyTutorial(string taskId, TaskLocation? location)
    {
        if (taskId == null)
            return;

        GameSession session = Game.instance.session;
        TutorialState tutorialState = session.GetTutorial(Tutorial.DiplomacyState);
        TutorialState tutorialPresident = session.GetTutorial(Tutorial.DiplomacyPresident);
        if (tutorialState.isCompleted && tutorialPresident.isCompleted)
            return;

        if (ViewManager.instance.GetView<IntermissionView>().gameObject.activeInHierarchy)
        {
            return;
        }

        BaseTaskState state = session.GetTask(session.currentTaskId);

        if (state.type == TaskType.Diplomacy)
        {
            // The Diplomacy type check comes before this cast, so the as cast is expected to yield
            // a DiplomacyTaskState.
            DiplomacyTaskState diplomacyState = state as DiplomacyTaskState;

            if (diplomacyState.selectedDelegate == DiplomacyTaskState.SelectedDelegate.President && !tutorialPresident.isCompleted)
            {
                ViewManager.instance.GetView<AideView>().Show(new PresidentDiplomacyTutorialMessage(new string[] { "Aide_DiplomacyAirport" }));
            }
            else if (diplomacyState.selectedDelegate == DiplomacyTaskState.SelectedDelegate.SecretaryOfState && !tutorialState.isCompleted)
            {
                ViewManager.instance.GetView<AideView>().Show(new StateDiplomacyTutorialMessage(new string[] { "Aide_DiplomacyState" }));
            }
        }
    }

    /// <summary>
    /// Turns the new rating into a fraction of maxApprovalRating and queues at most one warning:
    /// the low one between the two thresholds, the zero one at or below the zero threshold.
    /// Example: with max 100, low threshold 0.25 and zero threshold 0.05, a new value of 30 gives
    /// 0.3 and shows nothing, 20 gives 0.2 and shows the low warning, and 4 shows the zero one.
    /// </summary>
    void HandleApprovalWarnings(float oldValue, float newValue, bool showEffect)
    {
        GameSession session = Game.instance.session;

        TutorialState lowTutorialState = session.GetTutorial(Tutorial.LowApproval);
        TutorialState zeroTutorialState = session.GetTutorial(Tutorial.ZeroApproval);
        if (lowTutorialState.isCompleted && zeroTutorialState.isCompleted)
            return;

        Settings.General generalSettings = SettingsManager.instance.settings.generalSettings;
        float percent = newValue / generalSettings.maxApprovalRating;

        if (percent <= generalSettings.lowApprovalTutorialThreshold && percent > generalSettings.zeroApprovalMessageThreshold && !lowTutorialState.isCompleted)
        {
            ViewManager.instance.GetView<AideView>().Show(new LowApprovalTutorialMessage(new string[] { "Aide_ApprovalLow" }));
        }
        else if (percent <= generalSettings.zeroApprovalMessageThreshold && !zeroTutorialState.isCompleted)
        {
            ViewManager.instance.GetView<AideView>().Show(new ZeroApprovalTutorialMessage(new string[] { "Aide_ApprovalZero" }));
        }
    }

    /// <summary>
    /// Reads session.agendaSupport instead of newValue and shows the tip once support reaches
    /// maxAgendaSupport; MaxAgendaMessage.Complete sets the flag.
    /// </summary>
    void HandleMaxAgenda(float oldValue, float newValue, bool showEffects)
    {
        GameSession session = Game.instance.session;

        Settings settings = SettingsManager.instance.settings;

        TutorialState tutorialState = session.GetTutorial(Tutorial.MaxAgenda);
        if (tutorialState.isCompleted)
            return;

        if (session.agendaSupport < settings.generalSettings.maxAgendaSupport)
            return;

        ViewManager.instance.GetView<AideView>().Show(new MaxAgendaMessage(new string[] { "Aide_Supported" }));
    }

	/// <summary>
	/// Only GameplayView loads matter. The building at index 7 of its buildings supplies the exit
	/// event.
	/// </summary>
	void HandleGameplayLoaded(BaseView view)
	{
		if(view is GameplayView)
		{
			(view as GameplayView).buildings[7].onExitBuilding += HandleExitCapitol;
		}
	}
	
	void HandleGameplayUnloaded(BaseView view)
	{
		if(view is GameplayView)
		{
			(view as GameplayView).buildings[7].onExitBuilding -= HandleExitCapitol;
		}
	}

    /// <summary>
    /// Runs when the player exits that building. It shows the agenda tip unless the tip is
    /// completed or the turn is 0, so the tip first appears on an exit during a later turn.
    /// </summary>
    void HandleExitCapitol()
    {
        GameSession session = Game.instance.session;

        TutorialState agendaState = session.GetTutorial(Tutorial.Agenda);
        if (agendaState == null || agendaState.isCompleted)
				return;
        
        if( session.currentTurn == 0 )
            return;

        ViewManager.instance.GetView<AideView>().Show(new AgendaMessage(new string[] { "Aide_Support" }));
    }

    /// <summary>
    /// Valid while the Bills tip is incomplete, a current task exists and is a bill, and the
    /// intermission view is inactive. Complete runs the base completion and then records the Bills
    /// tip as done.
    /// </summary>
    private class BillTutorialMessage : AideView.TextMessage
    {
        public BillTutorialMessage(string[] keys) : base(keys) { }

        public override bool IsStillValid()
        {
            if (Game.instance.session.GetTutorial(Tutorial.Bills).isCompleted)
            {
                return false;
            }

            GameSession session = Game.instance.session;
            if (session.currentTaskId == null)
            {
                return false;
            }

            // In this class the type comes from the task state held by the session.
            BaseTaskState state = session.GetTask(session.currentTaskId);
            if (state.type != TaskType.Bill)
            {
                return false;
            }

            if (ViewManager.instance.GetView<IntermissionView>().gameObject.activeInHierarchy)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.Bills).isCompleted = true;
        }
    }

    /// <summary>
    /// Makes the same checks as the bill message, and also requires the President delegate to stay
    /// selected, so switching delegates invalidates the tip.
    /// </summary>
    private class PresidentDiplomacyTutorialMessage : AideView.TextMessage
    {
        public PresidentDiplomacyTutorialMessage(string[] keys) : base(keys) { }

        public override bool IsStillValid()
        {
            if (Game.instance.session.GetTutorial(Tutorial.DiplomacyPresident).isCompleted)
            {
                return false;
            }

            GameSession session = Game.instance.session;
            if (session.currentTaskId == null)
            {
                return false;
            }

            BaseTaskState state = session.GetTask(session.currentTaskId);
            if (state.type != TaskType.Diplomacy)
            {
                return false;
            }

            DiplomacyTaskState diplomacyState = state as DiplomacyTaskState;
            if (diplomacyState.selectedDelegate != DiplomacyTaskState.SelectedDelegate.President)
            {
                return false;
            }

            if (ViewManager.instance.GetView<IntermissionView>().gameObject.activeInHierarchy)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.DiplomacyPresident).isCompleted = true;
        }
    }

    /// <summary>
    /// Mirrors the President message but requires SecretaryOfState to be the selected delegate.
    /// </summary>
    private class StateDiplomacyTutorialMessage : AideView.TextMessage
    {
        public StateDiplomacyTutorialMessage(string[] keys) : base(keys) { }

        public override bool IsStillValid()
        {
            if (Game.instance.session.GetTutorial(Tutorial.DiplomacyState).isCompleted)
            {
                return false;
            }

            GameSession session = Game.instance.session;
            if (session.currentTaskId == null)
            {
                return false;
            }

            BaseTaskState state = session.GetTask(session.currentTaskId);
            if (state.type != TaskType.Diplomacy)
            {
                return false;
            }

            DiplomacyTaskState diplomacyState = state as DiplomacyTaskState;
            if (diplomacyState.selectedDelegate != DiplomacyTaskState.SelectedDelegate.SecretaryOfState)
            {
                return false;
            }

            if (ViewManager.instance.GetView<IntermissionView>().gameObject.activeInHierarchy)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.DiplomacyState).isCompleted = true;
        }
    }

    /// <summary>
    /// Uses the disappointed expression and stays valid only while the fraction is above
    /// zeroApprovalMessageThreshold and at or below lowApprovalTutorialThreshold. Example: with max
    /// 100 and thresholds 0.05 and 0.25, ratings from 6 to 25 keep it valid and a rating of 5 makes
    /// it invalid.
    /// </summary>
    private class LowApprovalTutorialMessage : AideView.TextMessage
    {
        public LowApprovalTutorialMessage(string[] keys) : base(keys)
        {
            expression = AideView.Expression.Disappointed;
        }

        public override bool IsStillValid()
        {
            if (Game.instance.session.GetTutorial(Tutorial.LowApproval).isCompleted)
            {
                return false;
            }

            GameSession session = Game.instance.session;
            Settings.General generalSettings = SettingsManager.instance.settings.generalSettings;
            float percent = (float)session.approvalRating / generalSettings.maxApprovalRating;

            if (percent > generalSettings.lowApprovalTutorialThreshold)
            {
                return false;
            }

            if (percent <= generalSettings.zeroApprovalMessageThreshold)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.LowApproval).isCompleted = true;
        }
    }

    /// <summary>
    /// Stays valid while the rating fraction is at or below zeroApprovalMessageThreshold, for
    /// example a rating of 5 or less when max is 100 and the threshold is 0.05.
    /// </summary>
    private class ZeroApprovalTutorialMessage : AideView.TextMessage
    {
        public ZeroApprovalTutorialMessage(string[] keys) : base(keys)
        {
            expression = AideView.Expression.Disappointed;
        }

        public override bool IsStillValid()
        {
            if (Game.instance.session.GetTutorial(Tutorial.ZeroApproval).isCompleted)
            {
                return false;
            }

            GameSession session = Game.instance.session;
            Settings.General generalSettings = SettingsManager.instance.settings.generalSettings;
            float percent = (float)session.approvalRating / generalSettings.maxApprovalRating;

            if (percent > generalSettings.zeroApprovalMessageThreshold)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.ZeroApproval).isCompleted = true;
        }
    }

    /// <summary>
    /// Stays valid only while agenda support remains at or above maxAgendaSupport, so a drop in
    /// support before display invalidates it.
    /// </summary>
    private class MaxAgendaMessage : AideView.TextMessage
    {
        public MaxAgendaMessage(string[] keys) : base(keys) { }

        public override bool IsStillValid()
        {
            GameSession session = Game.instance.session;
            Settings settings = SettingsManager.instance.settings;

            if (session.GetTutorial(Tutorial.MaxAgenda).isCompleted)
            {
                return false;
            }

            if (session.agendaSupport < settings.generalSettings.maxAgendaSupport)
                return false;

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.MaxAgenda).isCompleted = true;
        }
    }

    /// <summary>
    /// Checks only its completion flag; the turn-0 rule is applied in HandleExitCapitol, not here.
    /// </summary>
    private class AgendaMessage : AideView.TextMessage
    {
        public AgendaMessage(string[] keys) : base(keys) { }

        public override bool IsStillValid()
        {
            GameSession session = Game.instance.session;

            if (session.GetTutorial(Tutorial.Agenda).isCompleted)
            {
                return false;
            }

            return true;
        }

        public override void Complete()
        {
            base.Complete();

            Game.instance.session.GetTutorial(Tutorial.Agenda).isCompleted = true;
        }
    }

    /// <summary>
    /// Fixed reminders on turns 3 and 4. No TutorialState is consulted, so each turn start with
    /// those numbers queues them again. On turn 4 the checks run in order: peace, then agenda
    /// support below max, else Aide_Bills. Example: not at peace with support at max gives
    /// Aide_Bills.
    /// </summary>
    void HandleReminders()
    {
        GameSession session = Game.instance.session;

        if (session.currentTurn == 3)
        {
            if (session.warState == GameSession.WarState.Peace)
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_War2" }));
            }
        }
        else if (session.currentTurn == 4)
        {
            if (session.warState == GameSession.WarState.Peace)
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_War3" }));
            }
            else if (session.agendaSupport < SettingsManager.instance.settings.generalSettings.maxAgendaSupport)
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_Support3" }));
            }
            else
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_Bills" }));
            }
        }
    }

    /// <summary>
    /// On turn 5, compares the rating with maxApprovalRating times soLongApprovalThreshold.
    /// Example: max 100 and threshold 0.5 make 50 the cutoff, and a rating of exactly 50 gets
    /// Aide_SoLong.
    /// </summary>
    void HandleSoLongMessage()
    {
        GameSession session = Game.instance.session;

        if (Game.instance.session.currentTurn == 5)
        {
            Settings.General generalSettings = SettingsManager.instance.settings.generalSettings;

            if (session.approvalRating >= generalSettings.maxApprovalRating * generalSettings.soLongApprovalThreshold)
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_SoLong" }));
            }
            else
            {
                ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_SoLongBad" }));
            }
        }
    }
}

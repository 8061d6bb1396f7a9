/*
 * Checks game session serialization and SaveManager's save, load, new-game and clear paths for the
 * anonymous local slot, a logged-in site user on the test server, and a Brainpop account. Each
 * operation takes a success and a failure callback, and Run turns the pair into a string and spins
 * frames until one fires. The server tests also cover which copy a load prefers, calls dropped
 * while one is running, and a server that goes away.
 */
using System;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    private static GameSession session { get { return Game.instance.session; } }

    /// <summary>
    /// RunUntil fails the test if neither callback fires within its frame limit.
    /// </summary>
    private string Run(Action<Action, Action> operation)
    {
        string result = null;
        operation(() => result = "success", () => result = "failure");
        RunUntil(() => result != null);
        return result;
    }

    private static string Saved(string uid, int turn, DateTime time)
    {
        // The timestamp is stored as DateTime.ToString text, which the load tests use to make a
        // local copy newer or older than the server's.
        GameSession saved = new GameSession { uid = uid, currentTurn = turn, timeStamp = time.ToString() };
        return saved.Save();
    }

    [Fact]
    public void SessionLoadsWhatItSaved()
    {
        // Fills each kind of state the save holds, including a quoted mail text, a bill with a
        // vetoed policy, a diplomacy task and a completed tutorial, so the round trip covers
        // escaping and the typed task list.
        GameSession saved = new GameSession { muted = true, uid = "u1", timeStamp = "t", difficulty = Session.Difficulty.Hard, issue = IssueType.Energy, currentTurn = 3, warState = GameSession.WarState.War, playtime = 12.5f };
        saved.approvalRating = 42;
        saved.agendaSupport = 70;
        saved.AddMail("letter \"one\"");
        BillTaskState bill = new BillTaskState(new System.Collections.Generic.List<BillTaskState.PolicyState> { new BillTaskState.PolicyState { id = "p1", isVetoed = true } }) { id = "bill" };
        saved.AddTask(bill);
        saved.AddTask(new DiplomacyTaskState { id = "trip", type = TaskType.Diplomacy, selectedDelegate = DiplomacyTaskState.SelectedDelegate.SecretaryOfState });
        saved.SetCurrentTask("trip", TaskLocation.Airport);
        saved.GetTutorial(MessageManager.Tutorial.MaxAgenda).isCompleted = true;

        GameSession loaded = new GameSession();
        loaded.Load(saved.Save());
        // Saving the loaded session must give the same text, and tasks must come back as their
        // subclasses; a tutorial never touched stays incomplete.
        Assert.Equal(saved.Save(), loaded.Save());
        Assert.True(((BillTaskState)loaded.GetTask("bill")).policies[0].isVetoed);
        Assert.Equal(DiplomacyTaskState.SelectedDelegate.SecretaryOfState, ((DiplomacyTaskState)loaded.GetTask("trip")).selectedDelegate);
        Assert.Equal(TaskLocation.Airport, loaded.currentTaskLocation);
        Assert.True(loaded.GetTutorial(MessageManager.Tutorial.MaxAgenda).isCompleted);
        Assert.False(loaded.GetTutorial(MessageManager.Tutorial.Agenda).isCompleted);
    }

    [Fact]
    public void LocalSlotSavesLoadsAndClears()
    {
        Boot();
        // Ten frames of one second each advance Time.time, which a save copies into playtime.
        Frames(10, 1);
        session.currentTurn = 2;
        session.muted = true;
        Assert.False(SaveManager.instance.hasSave);
        Assert.Equal("success", Run(SaveManager.instance.SaveGame));
        Assert.True(SaveManager.instance.hasSave);
        Assert.Equal(Time.time, session.playtime, 3);

        // A new game resets the turn but keeps the muted preference, and it removes the local
        // save.
        Assert.Equal("success", Run(SaveManager.instance.NewGame));
        Assert.Equal(0, session.currentTurn);
        Assert.True(session.muted);
        Assert.False(SaveManager.instance.hasSave);

        session.currentTurn = 4;
        Run(SaveManager.instance.SaveGame);
        session.currentTurn = 1;
        Assert.Equal("success", Run(SaveManager.instance.LoadGame));
        Assert.Equal(4, session.currentTurn);
        Assert.Equal("success", Run(SaveManager.instance.ClearGame));
        // Clearing deletes the anonymous slot from PlayerPrefs.
        Assert.False(PlayerPrefs.HasKey(SaveManager.instance.ANONYMOUS_USER_KEY));
    }

    [Fact]
    public void ServerStoreSavesLoadsAndStartsNew()
    {
        StartServer("alice");
        Boot();
        session.currentTurn = 3;
        Assert.False(SaveManager.instance.hasSave);
        // With a site user logged in, a save goes to the server under that user, is mirrored into
        // the logged-in PlayerPrefs slot, and sets the session uid to the user.
        Assert.Equal("success", Run(SaveManager.instance.SaveGame));
        Assert.Equal(server.saves["alice"], PlayerPrefs.GetString(SaveManager.instance.LOGGED_IN_USER_KEY));
        Assert.Equal("alice", session.uid);
        Assert.True(SaveManager.instance.hasSave);

        session.currentTurn = 0;
        Assert.Equal("success", Run(SaveManager.instance.LoadGame));
        Assert.Equal(3, session.currentTurn);

        // A new game deletes the server copy, so a later load fails.
        Assert.Equal("success", Run(SaveManager.instance.NewGame));
        Assert.False(server.saves.ContainsKey("alice"));
        Assert.False(SaveManager.instance.hasSave);
        Assert.Equal("failure", Run(SaveManager.instance.LoadGame));
        Assert.Equal("success", Run(SaveManager.instance.ClearGame));
        Assert.False(PlayerPrefs.HasKey(SaveManager.instance.LOGGED_IN_USER_KEY));
    }

    [Fact]
    public void LoadKeepsNewerLocalCopyOnlyForSameUser()
    {
        // The server holds turn 2 from five minutes ago, and each case puts a different local copy
        // in the logged-in slot before loading.
        StartServer("alice").saves["alice"] = Saved("alice", 2, DateTime.Now.AddMinutes(-5));
        Boot();
        PlayerPrefs.SetString(SaveManager.instance.LOGGED_IN_USER_KEY, Saved("alice", 4, DateTime.Now));
        Run(SaveManager.instance.LoadGame);
        // A newer local copy of the same user wins. Another user's copy, an older copy or one with
        // no timestamp is passed over for the server's turn 2.
        Assert.Equal(4, session.currentTurn);

        PlayerPrefs.SetString(SaveManager.instance.LOGGED_IN_USER_KEY, Saved("bob", 4, DateTime.Now));
        Run(SaveManager.instance.LoadGame);
        Assert.Equal(2, session.currentTurn);

        PlayerPrefs.SetString(SaveManager.instance.LOGGED_IN_USER_KEY, Saved("alice", 4, DateTime.Now.AddHours(-1)));
        Run(SaveManager.instance.LoadGame);
        Assert.Equal(2, session.currentTurn);

        PlayerPrefs.SetString(SaveManager.instance.LOGGED_IN_USER_KEY, new GameSession { uid = "alice", currentTurn = 4 }.Save());
        Assert.Equal("success", Run(SaveManager.instance.LoadGame));
        Assert.Equal(2, session.currentTurn);
    }

    [Fact]
    public void BrainpopStoreLoadsAndStartsNew()
    {
        StartServer(null);
        server.brainpopUser = "bob";
        server.brainpopSave = Saved(null, 3, DateTime.Now);
        Boot();
        Assert.False(SaveManager.instance.hasSave);
        // With no site user, logging into Brainpop finds the server's Brainpop save, so a save
        // becomes available.
        Assert.Equal("success", Run(BrainpopConnector.instance.Login));
        Assert.True(SaveManager.instance.hasSave);
        Assert.Equal("success", Run(SaveManager.instance.LoadGame));
        Assert.Equal(3, session.currentTurn);
        Assert.Equal("success", Run(SaveManager.instance.NewGame));
        Assert.Null(server.brainpopSave);
        Assert.False(SaveManager.instance.hasSave);
        Assert.Equal("failure", Run(SaveManager.instance.LoadGame));
        // Clearing deletes a server-side Brainpop save even when it was set after the new game.
        server.brainpopSave = "saved";
        Assert.Equal("success", Run(SaveManager.instance.ClearGame));
        Assert.Null(server.brainpopSave);
    }

    [Fact]
    public void CallWhileBusyIsDropped()
    {
        StartServer("alice");
        Boot();
        string first = null, second = null;
        SaveManager.instance.SaveGame(() => first = "success", () => first = "failure");
        // Started while the save is still running, NewGame is refused with a Busy error, and
        // neither of its callbacks runs even ten frames later; the save itself completes.
        SaveManager.instance.NewGame(() => second = "success", () => second = "failure");
        RunUntil(() => first != null);
        Frames(10);
        Assert.Equal("success", first);
        Assert.Null(second);
        Assert.Contains("Error: SaveManager.NewGame: Busy!", logs);
        Assert.True(server.saves.ContainsKey("alice"));
    }

    [Fact]
    public void OfflineAfterLoginSavesToLoggedInSlot()
    {
        StartServer("alice");
        Boot();
        server.Stop();
        // Connecting fails once the server is down, yet saving still succeeds by writing to the
        // logged-in slot rather than the anonymous one.
        Assert.Equal("failure", Run(WebManager.instance.Connect));
        Assert.Equal("success", Run(SaveManager.instance.SaveGame));
        Assert.True(PlayerPrefs.HasKey(SaveManager.instance.LOGGED_IN_USER_KEY));
        Assert.False(PlayerPrefs.HasKey(SaveManager.instance.ANONYMOUS_USER_KEY));
    }

    [Fact]
    public void ServerThatDoesNotAnswerEndsInFailure()
    {
        StartServer("alice");
        Boot();
        server.Stop();
        // Unlike the test above, Connect is not called after the server stops, and both save and
        // new game end in the failure callback.
        Assert.Equal("failure", Run(SaveManager.instance.SaveGame));
        Assert.Equal("failure", Run(SaveManager.instance.NewGame));
    }
}

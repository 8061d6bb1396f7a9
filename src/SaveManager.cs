/*
 * Creates, clears, loads and saves the GameSession in one of three stores. The WebManager account
 * is used when logged in there; otherwise the BrainpopConnector account is used when logged in
 * there and no login promo is shown; otherwise the local PlayerPrefs slot under ANONYMOUS_USER_KEY
 * is used. Each public operation sets _isBusy, stores its optional callbacks in shared fields, and
 * ends in NotifySuccess or NotifyFailure. A call made while busy is logged and dropped, and none
 * of its callbacks run. A second local slot under LOGGED_IN_USER_KEY holds a copy for WebManager
 * users, which LoadGame_Success weighs against the server save by uid and timestamp.
 */
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Singleton MonoBehaviour class to manage current game.
/// </summary>
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance of the SaveManager.
    /// </summary>
    public static SaveManager instance { get; private set; }

    /// <summary>
    /// PlayerPrefs keys for the two local slots: one for play without a login, and one that mirrors
    /// a logged-in user's game.
    /// </summary>
    public readonly string ANONYMOUS_USER_KEY = "anon";
    public readonly string LOGGED_IN_USER_KEY = "user";

    /// <summary>
    /// Uses the same store priority as the operations below: a WebManager login wins, and the
    /// connector counts only while WebManager is not showing its login promo.
    /// </summary>
    public bool hasSave
    {
        get
        {
            if (WebManager.instance.isLoggedIn)
                return WebManager.instance.hasSave;
            else if (BrainpopConnector.instance.isLoggedIn && !WebManager.instance.displayLoginPromo)
                return BrainpopConnector.instance.hasSave;
            else
                return PlayerPrefs.HasKey(ANONYMOUS_USER_KEY);
        }
    }

    /// <summary>
    /// True from the start of an operation until NotifySuccess or NotifyFailure runs; it keeps the
    /// shared callback fields from being overwritten mid-operation.
    /// </summary>
    private bool _isBusy;

    private Action _callbackOnSuccess;

    private Action _callbackOnFailure;

    /// <summary>
    /// Set by WebManager login and logout events and reset in Awake. SaveGame uses it to send
    /// offline saves to the logged-in slot after a login during this run.
    /// </summary>
    private bool _wasLoggedIn;

    void Awake()
    {
        // Keep track of the singleton instance.
        instance = this;

        _isBusy = false;
        _wasLoggedIn = false;

        // Register web event handlers.
        WebManager.instance.onLogin += HandleUserLogin;
        WebManager.instance.onLogout += HandleUserLogout;
    }

    void HandleUserLogin()
    {
        _wasLoggedIn = true;
    }

    void HandleUserLogout()
    {
        _wasLoggedIn = false;
    }

    /// <summary>
    /// The busy flag is cleared before the callback runs, so the callback can start another
    /// operation.
    /// </summary>
    private void NotifySuccess()
    {
        _isBusy = false;

        if (_callbackOnSuccess != null)
        {
            _callbackOnSuccess();
        }
    }

    private void NotifyFailure()
    {
        _isBusy = false;

        if (_callbackOnFailure != null)
        {
            _callbackOnFailure();
        }
    }

    /// <summary>
    /// Removes the save in the active store. For remote stores the local logged-in slot is deleted
    /// first, and the remote reset completes asynchronously in ClearGame_Success or
    /// ClearGame_Failure.
    /// </summary>
    public void ClearGame(Action onSuccess = null, Action onFailure = null)
    {
        if (_isBusy)
        {
            UnityEngine.Debug.LogError("SaveManager.ClearGame: Busy!");
            return;
        }

        _isBusy = true;
        _callbackOnSuccess = onSuccess;
        _callbackOnFailure = onFailure;

        // If user is logged in, clear their remote game.
        if (WebManager.instance.isLoggedIn)
        {
            // Clear local game.
            PlayerPrefs.DeleteKey(LOGGED_IN_USER_KEY);
            // PlayerPrefs.Save writes the deletion to disk now rather than at application exit.
            PlayerPrefs.Save();

            // Clear braneVan game.
            WebManager.instance.StartNewGame(ClearGame_Success, ClearGame_Failure);

            UnityEngine.Debug.Log("SaveManager.ClearGame: Clearing remote braneVan game...");
        }
        // Else clear Brainpop game.
        else if (BrainpopConnector.instance.isLoggedIn && !WebManager.instance.displayLoginPromo)
        {
            // Clear local game.
            PlayerPrefs.DeleteKey(LOGGED_IN_USER_KEY);
            PlayerPrefs.Save();

            // Clear Brainpop game.
            BrainpopConnector.instance.NewGame(ClearGame_Success, ClearGame_Failure);

            UnityEngine.Debug.Log("SaveManager.ClearGame: Clearing remote Brainpop game...");
        }
        // Else clear local game.
        else
        {
            PlayerPrefs.DeleteKey(ANONYMOUS_USER_KEY);
            PlayerPrefs.Save();

            UnityEngine.Debug.Log("SaveManager.ClearGame: Cleared local game.");

            // Local clearing is synchronous, so success is reported before ClearGame returns.
            NotifySuccess();
        }
    }

    private void ClearGame_Success()
    {
        UnityEngine.Debug.Log("SaveManager.ClearGame: Cleared remote game.");

        NotifySuccess();
    }


    private void ClearGame_Failure()
    {
        UnityEngine.Debug.Log("SaveManager.ClearGame: Failed to clear remote game.");

        NotifyFailure();
    }

    /// <summary>
    /// Create a new game. Depending on the current user's
    /// login status, game is either local or remote.
    /// </summary>
    public void NewGame(Action onSuccess = null, Action onFailure = null)
    {
        if (_isBusy)
        {
            UnityEngine.Debug.LogError("SaveManager.NewGame: Busy!");
            return;
        }

        // Unlike ClearGame, this resets the in-memory session in every branch before any store is
        // touched, keeping only the muted flag, so a remote failure still leaves the session
        // reset.
        _isBusy = true;
        _callbackOnSuccess = onSuccess;
        _callbackOnFailure = onFailure;

        // Get a reference to the session.
        GameSession session = Game.instance.session;

        // Save muted flag so we can reset it.
        bool muted = session.muted;

        // Reset session data.
        session.Reset();

        // Reset muted flag.
        session.muted = muted;

        // If user is logged in, start a new remote game.
        if (WebManager.instance.isLoggedIn)
        {
            // Clear local game.
            PlayerPrefs.DeleteKey(LOGGED_IN_USER_KEY);
            PlayerPrefs.Save();

            // Start new braneVan game.
            WebManager.instance.StartNewGame(NewGame_Success, NewGame_Failure);

            UnityEngine.Debug.Log("SaveManager.NewGame: Starting new remote braneVan game...");
        }
        // Else start new Brainpop game.
        else if (BrainpopConnector.instance.isLoggedIn && !WebManager.instance.displayLoginPromo)
        {
            // Clear local game.
            PlayerPrefs.DeleteKey(LOGGED_IN_USER_KEY);
            PlayerPrefs.Save();

            // Start new Brainpop game.
            BrainpopConnector.instance.NewGame(NewGame_Success, NewGame_Failure);

            UnityEngine.Debug.Log("SaveManager.NewGame: Starting new remote Brainpop game...");
        }
        // Else start new local game.
        else
        {
            // Only the anonymous slot is deleted; the new game exists only in memory until
            // SaveGame writes it.
            PlayerPrefs.DeleteKey(ANONYMOUS_USER_KEY);
            PlayerPrefs.Save();

            UnityEngine.Debug.Log("SaveManager.NewGame: Started new local game.");

            NotifySuccess();
        }
    }

    private void NewGame_Success()
    {
        UnityEngine.Debug.Log("SaveManager.NewGame: New remote game started.");

        NotifySuccess();
    }

    private void NewGame_Failure()
    {
        UnityEngine.Debug.Log("SaveManager.NewGame: Failed to start new remote game.");

        NotifyFailure();
    }

    /// <summary>
    /// Load serialized game. If user is logged in, load saved game from
    /// server. Otherwise, load from local device.
    /// </summary>
    public void LoadGame(Action onSuccess = null, Action onFailure = null)
    {
        // Only the WebManager path is asynchronous: it asks the server to resume and continues in
        // LoadGame_Success. The connector path reads BrainpopConnector.loadedSaveData directly, so
        // that data must already be present, and the local path reads the anonymous slot.
        if (_isBusy)
        {
            UnityEngine.Debug.LogError("SaveManager.LoadGame: Busy!");
            return;
        }

        _isBusy = true;
        _callbackOnSuccess = onSuccess;
        _callbackOnFailure = onFailure;

        // If user is regular civinaut, load remote save.
        if (WebManager.instance.isLoggedIn)
        {
            if (WebManager.instance.hasSave)
            {
                WebManager.instance.ResumeGame(LoadGame_Success, LoadGame_Failure);
            }
            else
            {
                UnityEngine.Debug.LogError("SaveManager.Load: There is no remote braneVan save to load!");
                NotifyFailure();
            }
        }
        // Else if user is brainpop user, load brainpop save.
        else if (BrainpopConnector.instance.isLoggedIn && !WebManager.instance.displayLoginPromo)
        {
            if (BrainpopConnector.instance.hasSave)
            {
                GameSession session = Game.instance.session;
                session.Reset();
                session.Load(BrainpopConnector.instance.loadedSaveData);

                UnityEngine.Debug.Log("SaveManager.Load: Successfully loaded remote Brainpop game!");

                NotifySuccess();
            }
            else
            {
                UnityEngine.Debug.LogError("SaveManager.Load: There is no remote Brainpop save to load!");
                NotifyFailure();
            }
        }
        // Else load local save.
        else
        {
            GameSession session = Game.instance.session;
            session.Reset();
            session.Load(PlayerPrefs.GetString(ANONYMOUS_USER_KEY));

            UnityEngine.Debug.Log("SaveManager.Load: Local game loaded.");

            NotifySuccess();
        }
    }

    /// <summary>
    /// Loads the server copy first. If a local logged-in copy exists with the same uid as the
    /// current user, whichever copy has the later timestamp is kept. Example: a local copy saved
    /// one minute after the server copy, with the same uid, replaces the session; a different uid
    /// keeps the server copy.
    /// </summary>
    private void LoadGame_Success()
    {
        GameSession session = Game.instance.session;
        session.Reset();
        session.Load(WebManager.instance.loadedSaveData);

        if (PlayerPrefs.HasKey(LOGGED_IN_USER_KEY))
        {
            GameSession tempSession = new GameSession();
            tempSession.Load(PlayerPrefs.GetString(LOGGED_IN_USER_KEY));

            UnityEngine.Debug.Log("SaveManager.LoadGame: LOCAL-UID="+tempSession.uid+" | CURRENT-UID=" + WebManager.instance.uid);

            if (tempSession.uid == WebManager.instance.uid)
            {
                // SaveGame writes UTC in the round-trip format, which reads the same in any culture
                // and time zone; an older stamp in local time is read as local. A missing or
                // unreadable stamp counts as the oldest.
                DateTime localTimestamp, remoteTimestamp;
                DateTime.TryParse(tempSession.timeStamp, null, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal, out localTimestamp);
                DateTime.TryParse(session.timeStamp, null, DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal, out remoteTimestamp);
                UnityEngine.Debug.Log("SaveManager.LoadGame: LOCAL-TIME="+localTimestamp+" | REMOTE-TIME="+remoteTimestamp);

                if (localTimestamp > remoteTimestamp)
                {
                    // Replaces the session object itself instead of loading into the existing one.
                    Game.instance.session = tempSession;
                    UnityEngine.Debug.Log("SaveManager.LoadGame: Local game is newer, local game loaded!");
                }
                else
                {
                    UnityEngine.Debug.Log("SaveManager.Load: Remote game is newer, remote game loaded!");
                }
            }
            else
            {
                UnityEngine.Debug.Log("SaveManager.LoadGame: uid of local game does not match current user! Loaded remote game.");
            }
        }
        else
        {
            UnityEngine.Debug.Log("SaveManager.Load: Remote braneVan game loaded.");
        }

        NotifySuccess();
    }

    private void LoadGame_Failure()
    {
        UnityEngine.Debug.LogError("SaveManager.Load: Failed to load remote game!");

        NotifyFailure();
    }

    /// <summary>
    /// Save serialized game. If user is logged in, send save to server.
    /// Otherwise, save to local device.
    /// </summary>
    public void SaveGame(Action onSuccess = null, Action onFailure = null)
    {
        if (_isBusy)
        {
            UnityEngine.Debug.LogError("SaveManager.SaveGame: Busy!");
            return;
        }

        _isBusy = true;
        _callbackOnSuccess = onSuccess;
        _callbackOnFailure = onFailure;

        // Update playtime before saving.
        Game.instance.UpdatePlaytime();

        // Stamps the time and the WebManager uid before serializing so a later load can
        // match and compare copies; the uid is written even for local saves.
        GameSession session = Game.instance.session;
        session.timeStamp = DateTime.UtcNow.ToString("o");
        session.uid = WebManager.instance.uid;

        // Serialize session xml.
        string serializedGame = session.Save();

        // If user is logged in, save to server.
        if (WebManager.instance.isLoggedIn && WebManager.instance.isConnected)
        {
            UnityEngine.Debug.Log("SaveManager.SaveGame: User is logged in, attempting to send save to server...");

            // The logged-in slot is written before the upload, so a local copy remains if the
            // server save fails; LoadGame_Success later compares it by timestamp.
            PlayerPrefs.SetString(LOGGED_IN_USER_KEY, serializedGame);
            PlayerPrefs.Save();

            WebManager.instance.SaveGame(serializedGame, SaveGame_Success, SaveGame_Failure);
        }
        // Else save to local device.
        else
        {
            // When offline or logged out, a WebManager login since Awake with no logout after it
            // sends the save to the logged-in slot, so the anonymous slot is not overwritten.
            if (_wasLoggedIn)
            {
                PlayerPrefs.SetString(LOGGED_IN_USER_KEY, serializedGame);
                PlayerPrefs.Save();

                UnityEngine.Debug.Log("SaveManager.SaveGame: User was PREVIOUSLY logged in, saving to local slot 2 (logged in user).");
            }
            else
            {
                PlayerPrefs.SetString(ANONYMOUS_USER_KEY, serializedGame);
                PlayerPrefs.Save();

                UnityEngine.Debug.Log("SaveManager.SaveGame: User is NOT logged in, saving to local slot 1 (anonymous user).");
            }

            // Local saves finish synchronously, so success is reported before SaveGame returns.
            NotifySuccess();
        }
    }

    private void Brainpop_Save_Success()
    {
        UnityEngine.Debug.Log("SaveManager.SaveGame: Brainpop game saved successfully.");
    }

    private void Brainpop_Save_Failure()
    {
        UnityEngine.Debug.Log("SaveManager.SaveGame: Failed to save Brainpop game.");
    }

    private void SaveGame_Success()
    {
        UnityEngine.Debug.Log("SaveManager.Save: braneVan game saved.");

        NotifySuccess();
    }

    private void SaveGame_Failure()
    {
        UnityEngine.Debug.Log("SaveManager.Save: Failed to save braneVan game.");

        NotifyFailure();
    }

    /// <summary>
    /// Calls SaveGame with no callbacks; if another operation is running, the call is logged as
    /// busy and dropped.
    /// </summary>
    private void HandleReconnection()
    {
        SaveGame();
    }
}

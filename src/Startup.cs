/*
 * Runs the boot sequence as a chain of callbacks, where each step starts the next once it
 * finishes. The steps are: optimize, load the front-canvas views, show the loading view and
 * preload music, load content, load the mid-canvas views, load the web config, reset the session
 * and connect. After connecting, it hides the loading view and either asks an already logged-in
 * user to continue or log out, shows the login view, or opens the title menu when offline. An
 * analytics keep-alive event repeats alongside for the life of this component.
 */
using Filament.Audio;
using UnityEngine;

public class Startup : MonoBehaviour {

	void Start()
    {
        //This should happen before loading resources, in case we want to do some more 
        Optimizer.instance.Optimize();

        // With multitouch off, Unity reports only the first touch, so a second finger cannot start
        // a parallel UI action.
        Input.multiTouchEnabled = false;

        // GenericMessageView is loaded here because Connect_Success_Failure uses it later, and
        // LoadingView must exist before HandleLoadingViewLoaded fetches it.
        ViewManager.instance.LoadViews<System.Type>(HandleLoadingViewLoaded, "FrontCanvas", typeof(DisconnectionView), typeof(GenericMessageView), typeof(LoadingView));
        // InvokeRepeating finds the method by name, so renaming GoogleKeepAlive silently stops the
        // pings; the first ping fires at once, then repeats every googleKeepAliveInterval seconds.
        InvokeRepeating("GoogleKeepAlive", 0, Game.instance.googleKeepAliveInterval);
    }

    private void GoogleKeepAlive()
    {
        Game.instance.googleAnalytics.LogEvent(new EventHitBuilder()
            .SetEventCategory("KeepAlive")
            .SetEventAction("KeepAlive"));
        // Dispatching right away sends each keep-alive now instead of holding it for a later
        // batch.
        Game.instance.googleAnalytics.DispatchHits();
    }

    private void HandleLoadingViewLoaded()
    {
        ViewManager.instance.GetView<LoadingView>().Show();

        //Prepare the music playback system
        SoundManager.configuration.directory = "Sounds/";
        foreach (string music in Game.instance.MUSIC_NAMES)
        {
            SoundManager.PreLoadAsync(music);
        }

        Debug.Log("Loading content...");

        // The loading view stays visible from here until Connect_Success_Failure hides it.
        ContentManager.instance.LoadData(HandleContentLoaded);
    }

    private void HandleContentLoaded()
    {
        Debug.Log("Loading views...");

        ViewManager.instance.LoadViews<System.Type>(HandleViewsLoaded, "MidCanvas", typeof(LoginView), typeof(TitleMenuView), typeof(CreditsView), typeof(AvatarSelectionView));
    }

    private void HandleViewsLoaded()
    {
        // Only success continues the chain; LoadConfig_Failure just logs, so the loading view
        // stays up and no further step starts.
        WebManager.instance.LoadConfig(LoadConfig_Success, LoadConfig_Failure);
    }

    private void LoadConfig_Success()
    {
        Debug.Log("Starting game...");

        // connect and initialize new game session with default avatar
        Game.instance.session.Reset();
        // The same handler serves as both the success and the failure callback, because it chooses
        // what to show from isConnected and isLoggedIn rather than from which callback fired.
        WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
    }

    private void LoadConfig_Failure()
    {
        Debug.LogError("Failed to load config!");
    }

    /// <summary>
    /// A second way into the connect step: when the connector is enabled it logs in first, and both
    /// login outcomes still end in Connect.
    /// </summary>
    private void Brainpop_Init_Success()
    {
        if (BrainpopConnector.instance.isEnabled)
        {
            BrainpopConnector.instance.Login(Brainpop_Login_Success_Failure, Brainpop_Login_Success_Failure);
        }
        else
        {
            WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
        }
    }

    private void BrainPop_Init_Failure()
    {
        // resume with regular login on failure
        WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
    }

    private void Brainpop_Login_Success_Failure()
    {
        WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
    }

    private void Connect_Success_Failure()
    {
        //hide the loading view
        ViewManager.instance.GetView<LoadingView>().Hide();

        if (WebManager.instance.isConnected)
        {
            if (WebManager.instance.isLoggedIn)
            {
                //there already is user logged in. confirm what they are planning to do
                string username = PlayerPrefs.GetString(WebManager.instance.displayNameKey);
                GenericMessageView view = ViewManager.instance.GetView<GenericMessageView>();
                // The LOGOUT label is passed with LoggedIn_Cancel and the CONTINUE label with
                // LoggedIn_Confirm.
                view.Show("Already Logged In", username + " is already logged in. Continue as " + username + "?", "LOGOUT", "CONTINUE", LoggedIn_Cancel, LoggedIn_Confirm, false);
            }
            else
            {
                //new login required
                ViewManager.instance.GetView<LoginView>().Show();
            }
        }
        else
        {
            ViewManager.instance.GetView<TitleMenuView>().Show(true);
        }
    }

    private void LoggedIn_Confirm()
    {
        WebManager.instance.RegisterStats(RegisterStats_Success_Failure, RegisterStats_Success_Failure);
    }

    private void LoggedIn_Cancel()
    {
        // Logout comes before Connect so that the reconnect reads the login status again and
        // returns to Connect_Success_Failure.
        WebManager.instance.Logout();
        WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
    }

    /// <summary>
    /// The outcome of stats registration is ignored; either way the title menu opens.
    /// </summary>
    private void RegisterStats_Success_Failure()
    {
        ViewManager.instance.GetView<TitleMenuView>().Show(true);
    }
}

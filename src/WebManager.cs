/*
 * The game's link to its web server. LoadConfig reads the server address and the login promo flag
 * from Resources/WebConfig.json. Connect asks the server who is signed in on the site and keeps
 * the answer (isConnected, isLoggedIn, uid, hasSave and the display name under
 * PlayerPrefs[displayNameKey]); a server that does not answer leaves the game offline. The other
 * calls register and set stats and start, resume and save the signed-in user's game. Each call
 * ends in its success or its failure callback.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class WebManager : MonoBehaviour
{
    public static WebManager instance { get; private set; }

    /// <summary>
    /// PlayerPrefs key of the signed-in user's display name.
    /// </summary>
    public readonly string displayNameKey = "displayName";

    [SerializeField]
    [Tooltip("Path of the web config under Resources.")]
    private string _configPath = "WebConfig";

    public bool isConnected { get; private set; }
    public bool isLoggedIn { get; private set; }
    public bool hasSave { get; private set; }
    public bool displayLoginPromo { get; private set; }
    public string uid { get; private set; }
    public string loadedSaveData { get; private set; }

    // Actions
    public Action onLogin;
    public Action onLogout;

    private string _serverUrl;
    private WWW _logoutRequest;

    void Awake()
    {
        instance = this;
    }

    public void LoadConfig(Action onSuccess, Action onFailure)
    {
        TextAsset file = Resources.Load<TextAsset>(_configPath);
        JSONNode config = file != null ? JSON.Parse(file.text) : null;
        if (config == null || config["serverUrl"] == null)
        {
            onFailure();
            return;
        }

        _serverUrl = config["serverUrl"];
        displayLoginPromo = config["displayLoginPromo"].AsBool;
        onSuccess();
    }

    public void Connect(Action onSuccess, Action onFailure)
    {
        StartCoroutine(Connect_CR(onSuccess, onFailure));
    }

    private IEnumerator Connect_CR(Action onSuccess, Action onFailure)
    {
        // A logout still on its way must reach the server before it is asked again.
        if (_logoutRequest != null)
        {
            yield return _logoutRequest;
        }

        WWW www = new WWW(_serverUrl + "user");
        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("WebManager.Connect: " + www.error);
            isConnected = false;
            onFailure();
            yield break;
        }

        JSONNode user = JSON.Parse(www.text);
        isConnected = true;
        isLoggedIn = user["loggedIn"].AsBool;
        hasSave = user["hasSave"].AsBool;
        uid = isLoggedIn ? (string)user["uid"] : null;

        if (isLoggedIn)
        {
            PlayerPrefs.SetString(displayNameKey, user["name"]);
            PlayerPrefs.Save();

            if (onLogin != null)
            {
                onLogin();
            }
        }
        onSuccess();
    }

    public void Logout()
    {
        _logoutRequest = new WWW(_serverUrl + "logout", new WWWForm());
        isLoggedIn = false;
        hasSave = false;
        uid = null;

        if (onLogout != null)
        {
            onLogout();
        }
    }

    public void RegisterStats(Action onSuccess, Action onFailure)
    {
        StartCoroutine(Post_CR("stats/register", new WWWForm(), (string text) => onSuccess(), onFailure));
    }

    public void SetStat(string name, string value)
    {
        WWWForm form = new WWWForm();
        form.AddField("name", name);
        form.AddField("value", value);
        StartCoroutine(Post_CR("stats/set", form, null, null));
    }

    /// <summary>
    /// Clears the user's save on the server.
    /// </summary>
    public void StartNewGame(Action onSuccess, Action onFailure)
    {
        StartCoroutine(Post_CR("game/new", new WWWForm(), (string text) =>
        {
            hasSave = false;
            onSuccess();
        }, onFailure));
    }

    /// <summary>
    /// Loads the user's save from the server into loadedSaveData.
    /// </summary>
    public void ResumeGame(Action onSuccess, Action onFailure)
    {
        StartCoroutine(Request_CR(new WWW(_serverUrl + "game"), (string text) =>
        {
            loadedSaveData = text;
            onSuccess();
        }, onFailure));
    }

    public void SaveGame(string data, Action onSuccess, Action onFailure)
    {
        WWWForm form = new WWWForm();
        form.AddField("data", data);
        StartCoroutine(Post_CR("game", form, (string text) =>
        {
            hasSave = true;
            onSuccess();
        }, onFailure));
    }

    private IEnumerator Post_CR(string path, WWWForm form, Action<string> onSuccess, Action onFailure)
    {
        return Request_CR(new WWW(_serverUrl + path, form), onSuccess, onFailure);
    }

    private IEnumerator Request_CR(WWW www, Action<string> onSuccess, Action onFailure)
    {
        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("WebManager: " + www.url + ": " + www.error);
            if (onFailure != null)
            {
                onFailure();
            }
        }
        else if (onSuccess != null)
        {
            onSuccess(www.text);
        }
    }
}

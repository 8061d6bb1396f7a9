/*
 * The link to the BrainPOP service, for players who come from there. Login reads the BrainPOP
 * user and loads the user's save into loadedSaveData; NewGame clears that save. Each call ends in
 * its success or its failure callback.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class BrainpopConnector : MonoBehaviour
{
    public static BrainpopConnector instance { get; private set; }

    [SerializeField]
    private bool _isEnabled;
    [SerializeField]
    [Tooltip("Address of the BrainPOP service.")]
    private string _url;

    public bool isEnabled
    {
        get { return _isEnabled; }
    }

    public bool isLoggedIn { get; private set; }
    public bool hasSave { get; private set; }
    public string loadedSaveData { get; private set; }

    void Awake()
    {
        instance = this;
    }

    public void Login(Action onSuccess, Action onFailure)
    {
        StartCoroutine(Login_CR(onSuccess, onFailure));
    }

    private IEnumerator Login_CR(Action onSuccess, Action onFailure)
    {
        WWW www = new WWW(_url + "user");
        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("BrainpopConnector.Login: " + www.error);
            onFailure();
            yield break;
        }

        JSONNode user = JSON.Parse(www.text);
        isLoggedIn = user["loggedIn"].AsBool;
        hasSave = user["hasSave"].AsBool;
        loadedSaveData = user["save"];
        onSuccess();
    }

    public void NewGame(Action onSuccess, Action onFailure)
    {
        StartCoroutine(NewGame_CR(onSuccess, onFailure));
    }

    private IEnumerator NewGame_CR(Action onSuccess, Action onFailure)
    {
        WWW www = new WWW(_url + "new", new WWWForm());
        yield return www;

        if (www.error != null)
        {
            Debug.LogWarning("BrainpopConnector.NewGame: " + www.error);
            onFailure();
            yield break;
        }

        hasSave = false;
        loadedSaveData = null;
        onSuccess();
    }
}

/*
 * Persisted record of one congress speech, holding its content id, a completion flag and the issue
 * it focuses on. Each value is a key in one SimpleJSON object, which the constructor creates
 * before it sets the defaults.
 */
using UnityEngine;
using SimpleJSON;

public class SpeechState : IState
{

    //constructor
    public SpeechState()
    {
        json = new JSONClass();
        id = string.Empty;
        isCompleted = false;
        issue = IssueType.Deficit;
    }

    //a collection of dynamic members for this class
    public JSONNode json { get; set; }

    //----------------------
    // Properities
    //----------------------
    /// <summary>
    /// the unique ID of the speech that is to be loaded from the content manager
    /// </summary>
    public string id
    {
        get { return json["id"]; }
        set { json["id"] = value; }
    }

    /// <summary>
    /// A flag to remember whether or not this speech has been completed to skip getting the mailbox progress indicator right
    /// </summary>
    public bool isCompleted
    {
        get { return json["isCompleted"].AsBool; }
        set { json["isCompleted"].AsBool = value; }
    }

    /// <summary>
    /// The issue that the player is focusing on so we can display the correct icons in the mailbox view
    /// </summary>
    public IssueType issue
    {
        // IssueType is stored as its integer value, so changing the order of the enum's members
        // changes which issue saved data refers to.
        get { return (IssueType)json["issue"].AsInt; }
        set { json["issue"].AsInt = (int)value; }
    }
}

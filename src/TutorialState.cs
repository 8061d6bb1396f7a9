/*
 * Persisted record of one tutorial, holding its id and whether it is completed as keys of a
 * SimpleJSON object. Both constructors create the node first and start the tutorial as not
 * completed; the parameterless one leaves the id empty until it is set.
 */
using UnityEngine;
using SimpleJSON;

public class TutorialState : IState
{
    //constructor
    public TutorialState(string id)
    {
        json = new JSONClass();
        this.id = id;
        isCompleted = false;
    }

    public TutorialState()
    {
        json = new JSONClass();
        id = string.Empty;
        isCompleted = false;
    }

    //a collection of dynamic members for this class
    public JSONNode json { get; set; }

    //----------------------
    // Properities
    //----------------------
    /// <summary>
    /// the id of the tutorial, which can also be used as the command id for the speech server
    /// </summary>
    public string id
    {
        get { return json["id"]; }
        set { json["id"] = value; }
    }

    /// <summary>
    /// Quick flag to determine whether or not to show the indicator that the tutorial should be
    /// played in the UI.
    /// </summary>
    public bool isCompleted
    {
        get { return json["isCompleted"].AsBool; }
        set { json["isCompleted"].AsBool = value; }
    }
}

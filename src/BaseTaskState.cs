/*
 * Stored state shared by every task kind: content id, task type and lifecycle state, all kept as
 * keys of one SimpleJSON object. Subclasses write their own keys into the same object.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// Task state superclass
/// </summary>
public class BaseTaskState : IState
{
    public enum State { Available, Ready, Complete, Failed };

    //constructor
    public BaseTaskState()
    {
        // Derived constructors run this first, so json already exists when they set their own
        // properties.
        json = new JSONClass();
        id = string.Empty;
        type = TaskType.Bill;
        state = State.Available;
    }

    //a collection of dynamic members for this class
    public virtual JSONNode json { get; set; }

    //----------------------
    // Properities
    //----------------------
    /// <summary>
    /// The content path that gets used to load content in
    /// </summary>
    public string id
    {
        get { return json["id"]; }
        set { json["id"] = value; }
    }

    public TaskType type
    {
        get { return (TaskType)json["type"].AsInt; }
        set { json["type"].AsInt = (int)value; }
    }

    public State state
    {
        get { return (State)json["state"].AsInt; }
        set { json["state"].AsInt = (int)value; }
    }
}

/*
 * Diplomacy task state that records who the player sent, President or Secretary of State, as one
 * more key in the base task's json object.
 */
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A state class that extends a base task state to remember diplomacy specific things
/// </summary>
public class DiplomacyTaskState : BaseTaskState
{
    public enum SelectedDelegate { None, President, SecretaryOfState };

    //constructor with content parameters
    public DiplomacyTaskState()
    {
        // The base constructor has already created json, so this setter has a node to write to;
        // None means no delegate has been picked yet.
        selectedDelegate = SelectedDelegate.None;
    }

    //----------------------
    // Properities
    //----------------------
    /// <summary>
    /// The primary mutable state in a diplomacy task as it contains knowledge of the choice the player has selected as far
    /// as whos the delegate is and what optio was chosen, it helps track the final state of the event.
    /// </summary>
    public SelectedDelegate selectedDelegate
    {
        get { return (SelectedDelegate)json["selectedDelegate"].AsInt; }
        set { json["selectedDelegate"].AsInt = (int)value; }
    }
}

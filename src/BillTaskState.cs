/*
 * Bill task state that adds a list of per-policy states to the base task record and answers two
 * questions from the veto flags: whether every policy was vetoed and whether any was. The policy
 * list is kept outside json, and each PolicyState holds its own json object with an id and a veto
 * flag.
 */
using SimpleJSON;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class BillTaskState : BaseTaskState
{
    //constructor with content parameters
    public BillTaskState(List<PolicyState> policies)
    {
        // Stores the caller's list itself rather than a copy, so policies added to or removed from
        // that list later show up here.
        _policies = policies;
    }

    //constructor for new objects
    public BillTaskState()
    {
        _policies = new List<PolicyState>();
    }

    //----------------------
    // Properities
    //----------------------
    private List<PolicyState> _policies { get; set; }
    /// <summary>
    /// This contains all the states for all the policies this bill task has
    /// </summary>
    public ReadOnlyCollection<PolicyState> policies
    {
        // AsReadOnly wraps the live list: callers cannot add or remove entries, but they see later
        // changes and can still set each PolicyState's isVetoed.
        get { return _policies.AsReadOnly(); }
    }

    /// <summary>
    /// Answers whether all the policies have been vetoed meaning the players didn't pass anything
    /// </summary>
    public bool allPoliciesVetoed
    {
        get
        {
            // Returns true for an empty list. Example: with three policies where one is vetoed,
            // this returns false while isRevised returns true.
            foreach (BillTaskState.PolicyState state in _policies)
            {
                if (!state.isVetoed)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Answers whether a player has vetoed any of the policies -- if so it indicates that they have revised the bill
    /// </summary>
    public bool isRevised
    {
        get
        {
            // Returns false for an empty list, so a bill with no policies counts as all vetoed yet
            // not revised.
            foreach (BillTaskState.PolicyState state in _policies)
            {
                if (state.isVetoed)
                {
                    return true;
                }
            }

            return false;
        }
    }

    //----------------------
    // Inner Classes
    //----------------------
    /// <summary>
    /// A state of a single policy that indexes into Content.policies
    /// </summary>
    public class PolicyState : IState
    {

        //constructor
        public PolicyState()
        {
            json = new JSONClass();
            id = string.Empty;
            isVetoed = false;
        }

        //a collection of dynamic members for this class
        public JSONNode json { get; set; }

        //----------------------
        // Properities
        //----------------------

        public string id
        {
            get { return json["id"]; }
            set { json["id"] = value; }
        }

        public bool isVetoed
        {
            get { return json["isVetoed"].AsBool; }
            set { json["isVetoed"].AsBool = value; }
        }
    }
}

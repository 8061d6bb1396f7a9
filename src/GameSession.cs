/*
 * The state of one game: turn, approval, agenda support, war state, chosen issue and difficulty,
 * the mailbox, the task states and the tutorial flags. Setters of the watched values raise the
 * session's events (old value, new value, showEffect true); Reset and Load set the data without
 * raising them, and keep the subscribers. Save and Load turn the whole session into SimpleJSON
 * text and back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SimpleJSON;

namespace Session
{
    /// <summary>
    /// Save writes this as an int and Load casts the int back, so reordering or inserting members
    /// changes what existing saves mean.
    /// </summary>
    public enum Difficulty
    {
        Normal,
        Hard
    }
}

public class GameSession
{
    /// <summary>
    /// Saved and loaded as an int like Difficulty, so member order is part of the save format.
    /// </summary>
    public enum WarState
    {
        Peace,
        War
    }

    // Events
    public Action<ReadOnlyCollection<string>> onMailboxQueueChanged;
    /// <summary>
    /// Raised only by SetCurrentTask, with the new id and location; the previous ones are not
    /// passed.
    /// </summary>
    public Action<string, TaskLocation?> onCurrentTaskChanged;
    /// <summary>
    /// Arguments are (old, new, true); the setter raises it on every write, even when the value
    /// does not change.
    /// </summary>
    public Action<float, float, bool> onApprovalRatingChanged;
    public Action<float, float, bool> onAgendaSupportChanged;

    public bool muted;
    public string uid;
    public string timeStamp;
    public Session.Difficulty difficulty;
    public IssueType issue;
    public int currentTurn;
    public WarState warState;
    public float playtime;

    /// <summary>
    /// Backing fields are written directly by Reset and Load, which is how those two avoid raising
    /// the change events.
    /// </summary>
    private float _approvalRating;
    private float _agendaSupport;
    private string _currentTaskId;
    private TaskLocation? _currentTaskLocation;
    /// <summary>
    /// A list, so the same id can sit in the mailbox twice.
    /// </summary>
    private List<string> _mailbox = new List<string>();
    /// <summary>
    /// Keyed by each state's id; AddTask and Load overwrite an existing entry with the same id.
    /// </summary>
    private Dictionary<string, BaseTaskState> _tasks = new Dictionary<string, BaseTaskState>();
    /// <summary>
    /// Filled lazily by GetTutorial and from saves; a tutorial never asked about has no entry and
    /// is not saved.
    /// </summary>
    private Dictionary<MessageManager.Tutorial, TutorialState> _tutorials = new Dictionary<MessageManager.Tutorial, TutorialState>();

    public GameSession()
    {
        // Reset here gives a new session its defaults; no subscribers exist yet.
        Reset();
    }

    public float approvalRating
    {
        get { return _approvalRating; }
        set
        {
            // The old value is captured before the write, so going from 40 to 55 raises (40, 55,
            // true).
            float old = _approvalRating;
            _approvalRating = value;
            if (onApprovalRatingChanged != null)
            {
                onApprovalRatingChanged(old, value, true);
            }
        }
    }

    public float agendaSupport
    {
        get { return _agendaSupport; }
        set
        {
            float old = _agendaSupport;
            _agendaSupport = value;
            if (onAgendaSupportChanged != null)
            {
                onAgendaSupportChanged(old, value, true);
            }
        }
    }

    public string currentTaskId
    {
        get { return _currentTaskId; }
    }

    public TaskLocation? currentTaskLocation
    {
        get { return _currentTaskLocation; }
    }

    public ReadOnlyCollection<string> mailbox
    {
        // AsReadOnly wraps the list instead of copying it, so a held reference sees later adds and
        // removes.
        get { return _mailbox.AsReadOnly(); }
    }

    /// <summary>
    /// Makes a task current (null for none) and raises onCurrentTaskChanged.
    /// </summary>
    public void SetCurrentTask(string taskId, TaskLocation? location)
    {
        _currentTaskId = taskId;
        _currentTaskLocation = location;
        if (onCurrentTaskChanged != null)
        {
            // Fires even when the same task is set again.
            onCurrentTaskChanged(taskId, location);
        }
    }

    public void AddMail(string id)
    {
        _mailbox.Add(id);
        if (onMailboxQueueChanged != null)
        {
            // Handlers receive the mailbox after the add.
            onMailboxQueueChanged(mailbox);
        }
    }

    public void RemoveMail(string id)
    {
        // List.Remove drops only the first matching id; the event fires even if the id was absent.
        _mailbox.Remove(id);
        if (onMailboxQueueChanged != null)
        {
            onMailboxQueueChanged(mailbox);
        }
    }

    public void AddTask(BaseTaskState state)
    {
        _tasks[state.id] = state;
    }

    /// <summary>
    /// Returns null when the session holds no task with that id.
    /// </summary>
    public BaseTaskState GetTask(string id)
    {
        BaseTaskState state;
        return id != null && _tasks.TryGetValue(id, out state) ? state : null;
    }

    /// <summary>
    /// The state of a tutorial, created not completed on first use.
    /// </summary>
    public TutorialState GetTutorial(MessageManager.Tutorial tutorial)
    {
        TutorialState state;
        if (!_tutorials.TryGetValue(tutorial, out state))
        {
            // The state is named by the enum member's name, which Load parses back into the key.
            state = new TutorialState(tutorial.ToString());
            _tutorials.Add(tutorial, state);
        }
        return state;
    }

    /// <summary>
    /// Clears the data of the game; event subscribers stay.
    /// </summary>
    public void Reset()
    {
        muted = false;
        uid = null;
        timeStamp = null;
        difficulty = Session.Difficulty.Normal;
        issue = IssueType.Deficit;
        currentTurn = 0;
        warState = WarState.Peace;
        playtime = 0;
        _approvalRating = 0;
        _agendaSupport = 0;
        _currentTaskId = null;
        _currentTaskLocation = null;
        _mailbox.Clear();
        _tasks.Clear();
        _tutorials.Clear();
    }

    public string Save()
    {
        JSONClass json = new JSONClass();
        json["muted"].AsBool = muted;
        json["uid"] = uid;
        json["timeStamp"] = timeStamp;
        json["difficulty"].AsInt = (int)difficulty;
        json["issue"].AsInt = (int)issue;
        json["currentTurn"].AsInt = currentTurn;
        json["warState"].AsInt = (int)warState;
        json["playtime"].AsFloat = playtime;
        json["approvalRating"].AsFloat = _approvalRating;
        json["agendaSupport"].AsFloat = _agendaSupport;
        json["currentTaskId"] = _currentTaskId;
        // Location is stored by enum name, unlike the int enums above; null marks no current task.
        json["currentTaskLocation"] = _currentTaskLocation.HasValue ? _currentTaskLocation.Value.ToString() : null;

        JSONArray mailbox = new JSONArray();
        foreach (string id in _mailbox)
        {
            mailbox.Add(id);
        }
        json["mailbox"] = mailbox;

        // A bill's policies live outside its json, so they are saved beside it.
        JSONArray tasks = new JSONArray();
        foreach (BaseTaskState task in _tasks.Values)
        {
            JSONClass entry = new JSONClass();
            // The task's own node goes under "state"; for a bill the policies follow as a sibling
            // array.
            entry["state"] = task.json;
            BillTaskState bill = task as BillTaskState;
            if (bill != null)
            {
                JSONArray policies = new JSONArray();
                foreach (BillTaskState.PolicyState policy in bill.policies)
                {
                    policies.Add(policy.json);
                }
                entry["policies"] = policies;
            }
            tasks.Add(entry);
        }
        json["tasks"] = tasks;

        JSONArray tutorials = new JSONArray();
        foreach (TutorialState tutorial in _tutorials.Values)
        {
            tutorials.Add(tutorial.json);
        }
        json["tutorials"] = tutorials;

        return json.ToString();
    }

    /// <summary>
    /// Reads what Save wrote; blank or unreadable data leaves the session as it is.
    /// </summary>
    public void Load(string data)
    {
        JSONNode json = JSON.Parse(data);
        if (json == null)
        {
            return;
        }

        muted = json["muted"].AsBool;
        uid = json["uid"];
        timeStamp = json["timeStamp"];
        difficulty = (Session.Difficulty)json["difficulty"].AsInt;
        issue = (IssueType)json["issue"].AsInt;
        currentTurn = json["currentTurn"].AsInt;
        warState = (WarState)json["warState"].AsInt;
        playtime = json["playtime"].AsFloat;
        _approvalRating = json["approvalRating"].AsFloat;
        _agendaSupport = json["agendaSupport"].AsFloat;
        _currentTaskId = json["currentTaskId"];
        string location = json["currentTaskLocation"];
        // A missing location reads back as null; otherwise the name is parsed back into the enum
        // as Save wrote it.
        _currentTaskLocation = location == null ? (TaskLocation?)null : Utils.Util.ParseEnum<TaskLocation>(location);

        _mailbox.Clear();
        foreach (JSONNode id in json["mailbox"].Children)
        {
            _mailbox.Add(id);
        }

        // Tasks are rebuilt from scratch: the integer "type" inside each entry's state picks the
        // state class to create.
        _tasks.Clear();
        foreach (JSONNode entry in json["tasks"].Children)
        {
            BaseTaskState task;
            TaskType type = (TaskType)entry["state"]["type"].AsInt;
            if (type == TaskType.Bill)
            {
                List<BillTaskState.PolicyState> policies = new List<BillTaskState.PolicyState>();
                foreach (JSONNode policyJson in entry["policies"].Children)
                {
                    BillTaskState.PolicyState policy = new BillTaskState.PolicyState();
                    policy.json = policyJson;
                    policies.Add(policy);
                }
                // Policies go to the constructor first; the task's json is assigned afterwards.
                task = new BillTaskState(policies);
            }
            else if (type == TaskType.Diplomacy)
            {
                task = new DiplomacyTaskState();
            }
            else
            {
                task = new BaseTaskState();
            }
            task.json = entry["state"];
            // The key is the id carried by the json just assigned, so json must be set before id
            // is read.
            _tasks[task.id] = task;
        }

        _tutorials.Clear();
        foreach (JSONNode tutorialJson in json["tutorials"].Children)
        {
            TutorialState tutorial = new TutorialState();
            tutorial.json = tutorialJson;
            // The tutorial's id, its enum name from GetTutorial, becomes the key again.
            _tutorials[Utils.Util.ParseEnum<MessageManager.Tutorial>(tutorial.id)] = tutorial;
        }
    }
}

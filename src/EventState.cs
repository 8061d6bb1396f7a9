/*
 * Record of one timed in-turn event, where every property reads and writes a key in a single
 * SimpleJSON object, so that node holds the whole persisted state. A static counter gives each new
 * instance an increasing id, and other session objects can link to it through otherId. Enum
 * properties are stored as their integer values.
 */
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Contains an events current state. Attach it to a Challenge object
/// </summary>
public class EventState : IState
{
    //constructor
    public EventState()
    {
        // json must exist first, because every assignment below goes through a property setter
        // that writes into it.
        json = new JSONClass();
        id = GenerateID();
        contentId = string.Empty;
        taskType = TaskType.Bill;
        type = GameEventType.CongressExpirationEvent;
        hasFired = false;
        isComplete = false;
        // Times are measured from the start of the turn, so -1 falls outside any real time and
        // marks the event as not yet scheduled.
        time = -1;
    }

    /// <summary>
    /// _lastID is static, so all instances share it until the scripting domain reloads; the first
    /// call returns 1 and the next returns 2, so 0 is never generated.
    /// </summary>
    private static int _lastID = 0;
    /// <summary>
    /// Creates a unique id (within the game that is) by counting up. These don't persist when the game ends.
    /// </summary>
    public static int GenerateID()
    {
        //increase by 1 and return it
        _lastID = _lastID + 1;
        return _lastID;
    }

    //a collection of dynamic members for this class
    public JSONNode json { get; set; }

    //----------------------
    // Properities
    //----------------------

    /// <summary>
    /// A unique identifier for this event so it can be linked to something in the session
    /// </summary>
    public int id
    {
        // Assigning a new json node replaces every property at once, including the id given by the
        // constructor.
        get { return json["id"].AsInt; }
        set { json["id"].AsInt = value; }
    }

    /// <summary>
    /// An optional ID of another event to be liked with this event
    /// </summary>
    public int otherId
    {
        get { return json["otherId"].AsInt; }
        set { json["otherId"].AsInt = value; }
    }

    /// <summary>
    /// The type of event this is
    /// </summary>
    public GameEventType type
    {
        // Stored as the enum's integer, so renumbering GameEventType members changes what saved
        // events mean.
        get { return (GameEventType)json["type"].AsInt; }
        set { json["type"].AsInt = (int)value; }
    }

    /// <summary>
    /// Flag to say that this event has already fired so it doesn't get fired twice in the same turn
    /// </summary>
    public bool hasFired
    {
        get { return json["hasFired"].AsBool; }
        set { json["hasFired"].AsBool = value; }
    }

    /// <summary>
    /// The time from the start of the turn at which the event is to fire
    /// </summary>
    public float time
    {
        get { return json["time"].AsFloat; }
        set { json["time"].AsFloat = value; }
    }

    /// <summary>
    /// For byte beats this is a link to content either a task,aide,diplomacy etc
    /// </summary>
    public string contentId
    {
        get { return json["contentId"]; }
        set { json["contentId"] = value; }
    }

    /// <summary>
    /// For byte beats task types are needed in order to differentiate between certain content like bills and approval
    /// </summary>
    public TaskType taskType
    {
        get { return (TaskType)json["taskType"].AsInt; }
        set { json["taskType"].AsInt = (int)value; }
    }

    /// <summary>
    /// State flag for remembering if this event has been completed/done with.
    /// </summary>
    public bool isComplete
    {
        get { return json["isComplete"].AsBool; }
        set { json["isComplete"].AsBool = value; }
    }
        
}

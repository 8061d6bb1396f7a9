/*
 * Holds the tunable balance and flow data for one difficulty as inspector-edited fields on a
 * component. It covers general movement and audio values, impact point awards, intermission
 * grading thresholds, and war, task, agenda and approval modifiers. It also holds the list of
 * yearly turns with their scheduled events. The nested classes are serializable, so Unity stores
 * them inline and shows them as foldouts, and their field initializers only act as defaults for
 * new components. SettingsManager keeps two of these components and returns one based on the
 * session difficulty.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    //the order of variables here needs to be the same as it is in the unity UI //separated for organizationals purposes

    [Header("Settings")]

    [Tooltip("General game settings.")]
    public General generalSettings;
    [Tooltip("ImpactPoint settings.")]
    public ImpactPoints impactPointSettings;
    [Tooltip("Intermission settings.")]
    public Intermission intermissionSettings;
    [Tooltip("War settings.")]
    public War warSettings;
    [Tooltip("Task settings.")]
    public Tasks tasks;
    [Tooltip("Agenda support modifiers for various game events.")]
    public AgendaModifiers agendaModifiers;
    [Tooltip("Approval modifiers for various game events.")]
    public ApprovalModifiers approvalModifiers;
    [Tooltip("The list of game turns.")]
    public Turn[] turns;

    /// <summary>
    /// Unity calls this in the editor only while this object is selected. It draws a red wire
    /// sphere of radius generalSettings.queueMessageDistance around every WaypointCreator in the
    /// loaded scene, so that distance can be tuned by eye; with the default 0.3, each waypoint
    /// shows a sphere of radius 0.3 world units.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        WaypointCreator[] waypoints = WaypointCreator.FindObjectsOfType<WaypointCreator>();
        if (waypoints != null)
        {
            //draw them all
            foreach (WaypointCreator p in waypoints)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawWireSphere(p.transform.position, generalSettings.queueMessageDistance);
            }
        }
    }

    [System.Serializable]
    public class General
    {
        [Tooltip("Volume of music when in buildings.")]
        public float buildingMusicVolume;
        [Tooltip("Duration of the fade.")]
        public float buildingMusicVolumeDuration;
        [Tooltip("The rate at which approval decreases over time.")]
        public float approvalDecay;
        [Tooltip("Maximum agenda support.")]
        public int maxAgendaSupport;
        [Tooltip("Maximum approval rating.")]
        public int maxApprovalRating;
        [Tooltip("The value of approval rating at the start of the game.")]
        public int startApprovalRating;
        [Tooltip("Delay before a revised bill arrives in the mailbox.")]
        public Utils.MinMaxInt updatedBillDelay;
        [Tooltip("Speed at which the player moves around the map.")]
        public float playerSpeed;
        [Tooltip("Number of speech options the player can make before the session ends.")]
        public int numCongressOptions;
        [Tooltip("Duration that a congress invitation lasts.")]
        public int congressInviteDuration;
        [Tooltip("Duration of diplomacy flights.")]
        public float flightDuration;
        /// <summary>
        /// Range(0,1) limits only the inspector slider, so the three thresholds here are fractions
        /// rather than rating points, and values assigned in code are not clamped.
        /// </summary>
        [Range(0, 1)]
        [Tooltip("If the approval rating falls below this threshold, the player will see 'Aide_ApprovalZero' tutorial.")]
        public float zeroApprovalMessageThreshold;
        [Range(0, 1)]
        [Tooltip("If the approval rating falls below this threshold, the player will see 'Aide_ApprovalLow' tutorial.")]
        public float lowApprovalTutorialThreshold = 0.2f;
        [Range(0, 1)]
        [Tooltip("The chance that players will see bills that match their agenda once they reach 100% agenda support.")]
        public float billAgendaChance = 0.3f;
        /// <summary>
        /// The same value sets the gizmo radius drawn in OnDrawGizmosSelected, so the red spheres
        /// show exactly this distance.
        /// </summary>
        [Tooltip("Min distance the player must be from their destination to have aide messages queued until they leave the building or choose a new destination.")]
        public float queueMessageDistance = 0.3f;
        [Tooltip("Threshold for either Aide_SoLong or Aide_SoLongBad to appear.")]
        public float soLongApprovalThreshold = 0.4f;
    }

    /// <summary>
    /// Point awards with code defaults: a newly added component shows these numbers, while existing
    /// serialized data keeps whatever the inspector holds.
    /// </summary>
    [System.Serializable]
    public class ImpactPoints
    {
        //the order of variables here needs to be the same as it is in the unity UI
        public int approval = 25;
        public int agenda = 5;
        public int agendaBonus = 500;
        public int warBonusYear3 = 1000;
        public int warBonusYear4 = 500;
    }

    /// <summary>
    /// year3WarGood and the year-4 agenda and approval pairs are fractions limited to 0..1 by
    /// Range, while the two year-4 war thresholds are plain whole numbers with no inspector limit.
    /// </summary>
    [System.Serializable]
    public class Intermission
    {
        //the order of variables here needs to be the same as it is in the unity UI
        [Range(0, 1)]
        public float year3WarGood;
        public int year4WarGood;
        public int year4WarOk;
        [Range(0, 1)]
        public float year4AgendaGood;
        [Range(0, 1)]
        public float year4AgendaOk;
        [Range(0, 1)]
        public float year4ApprovalGood;
        [Range(0, 1)]
        public float year4ApprovalOk;
    }

    /// <summary>
    /// Every value here is a plain integer with no range limit, so the sign of each change is set
    /// entirely in the inspector.
    /// </summary>
    [System.Serializable]
    public class War
    {
        [Tooltip("Threshold before a diplomacy that ends the war is given.")]
        //the order of variables here needs to be the same as it is in the unity UI
        public int endWarThreshold;

        [Tooltip("When a military task is completed.")]
        public int militaryCompleted;

        [Tooltip("When a military task is failed (wrong force or not completed by end of turn).")]
        public int militaryFailed;

        [Tooltip("When a diplomacy task is completed as president.")]
        public int diplomacyCompletedPresident;

        [Tooltip("When a diplomacy task is completed as Secretary of State.")]
        public int diplomacyCompletedState;

        [Tooltip("When a diplomacy task is failed (player delegated SOS when should have went in person).")]
        public int diplomacyFailed;
    }

    /// <summary>
    /// maxQueuedTasks counts the task in progress, so a value of 5 leaves room for 4 waiting tasks;
    /// reservedMilitarySlots is the number of slots kept for military tasks.
    /// </summary>
    [System.Serializable]
    public class Tasks
    {
        [Tooltip("The number of slots that should be reserved for military tasks.")]
        public int reservedMilitarySlots;

        [Tooltip("Maximum number of tasks that can be in the player's queue (this number includes the current task).")]
        public int maxQueuedTasks;

        /// <summary>
        /// One header style per task kind, each holding a color and a header text.
        /// </summary>
        public Task bill;
        public Task peace;
        public Task war;
        public Task military;

        /// <summary>
        /// With the default 0.75, a military slot that fires outside wartime yields a random bill
        /// three times in four and a random diplomacy otherwise.
        /// </summary>
        [Range(0, 1)]
        [Tooltip("When a military task would normally fire but player is not at war, this is the chance for a random bill, otherwise a random diplomacy is chosen.")]
        public float militaryBillChance = 0.75f;

        [System.Serializable]
        public class Task
        {
            //the order of variables here needs to be the same as it is in the unity UI
            [Tooltip("The header color.")]
            public Color headerColor;

            [Tooltip("The header text.")]
            public string headerText;
        }
    }

    [System.Serializable]
    public class AgendaModifiers
    {
        [Tooltip("When the player says the correct option to congress.")]
        public int speechCorrect;

        [Tooltip("When the player says the wrong option to congress.")]
        public int speechWrong;
    }

    /// <summary>
    /// Approval changes grouped by task kind; no int in these groups has an initializer, so each
    /// starts at 0 until it is set in the inspector.
    /// </summary>
    [System.Serializable]
    public class ApprovalModifiers
    {
        [Tooltip("Modifiers for bills.")]
        public Bills bills;

        [Tooltip("Modifiers for diplomacy.")]
        public Diplomacy diplomacy;

        [Tooltip("Modifiers for military.")]
        public Military military;

        [System.Serializable]
        public class Bills
        {
            [Tooltip("When the player successfully delegates a law.")]
            public int delegateSuccess;

            [Tooltip("When the player fails to delegate a law.")]
            public int delegateFail;

            [Tooltip("When the player passes a bill that is related to their agenda.")]
            public int passAgendaRelated;

            [Tooltip("When the player passes a good policy.")]
            public int passGood;

            [Tooltip("When the player passes a bad policy.")]
            public int passBad;

            [Tooltip("When the player vetos a good policy.")]
            public int vetoGood;

            [Tooltip("When the player vetos a bad policy.")]
            public int vetoBad;
        }

        [System.Serializable]
        public class Diplomacy
        {
            [Tooltip("When the player correctly delegates a diplomacy task as President.")]
            public int delegateSuccessPresident;

            [Tooltip("When the player correctly delegates a diplomacy task as Secretary of State.")]
            public int delegateSuccessState;

            [Tooltip("When the player incorrectly delegates a diplomacy task.")]
            public int delegateFail;
        }

        [System.Serializable]
        public class Military
        {
            [Tooltip("When a military task is completed.")]
            public int militaryCompleted;

            [Tooltip("When a military task is failed (wrong force or not completed by end of turn).")]
            public int militaryFailed;
        }
    }

    /// <summary>
    /// Everything that can change from one yearly turn to the next: timer, displayed year, decay
    /// switch, intermission, building availability, congress content, HUD parts, mailbox and queue
    /// clearing, and the scheduled events.
    /// </summary>
    [System.Serializable]
    public class Turn
    {
        /// <summary>
        /// -1 is also the code default, so a newly added turn has no time limit until a positive
        /// number of seconds is entered.
        /// </summary>
        [Tooltip("Duration of each turn (year) in seconds. Use -1 for infinite time. Original value 90.")]
        public int duration = -1;

        [Tooltip("The displayed year during this turn.")]
        public int displayYear = 1;

        [Tooltip("The displayed year during this turn.")]
        public bool enableApprovalDecay = true;

        [Tooltip("Intermission to show at end of turn.")]
        public IntermissionView.Type intermission;

        [Tooltip("Enable/disable buildings at start.")]
        public Buildings buildings;

        /// <summary>
        /// Every building starts enabled by default except capitol, which has no initializer and so
        /// defaults to false.
        /// </summary>
        [System.Serializable]
        public class Buildings
        {
            public bool capitol;
            public bool defense = true;
            public bool health = true;
            public bool treasury = true;
            public bool education = true;
            public bool energy = true;
            public bool security = true;
            public bool whiteHouse = true;
            public bool state = true;
            public bool airport = true;
        }

        [Tooltip("Determines what is shown when the player visits congress this turn.")]
        public CongressType congressType;
        /// <summary>
        /// Unity serializes enums by their integer value, so reordering these members changes which
        /// congress type existing turns select.
        /// </summary>
        public enum CongressType { Inaguration, AgendaSpeech, Farewell }

        public HudOptions hudOptions;

        public bool clearMailbox;
        public bool clearQueue;

        [System.Serializable]
        public class HudOptions
        {
            public bool enableClock = true;
            public bool enableSidebar = true;
            public bool enableHelp = true;
        }

        [Tooltip("The list of events that will occur during a turn.")]
        public ScheduledEvent[] events;
    }

    /// <summary>
    /// A single timed item in a turn: type selects the kind of content, contentId names the content
    /// entry, and time places the item within the turn.
    /// </summary>
    [System.Serializable]
    public class ScheduledEvent
    {
        public Type type;
        public string contentId;
        public float time;

        /// <summary>
        /// Stored by integer value like CongressType, so new members belong at the end to keep
        /// existing events pointing at the same kind.
        /// </summary>
        public enum Type { Bill, War, Diplomacy, Military, Congress, Aide }
    }
}

/*
 * Instantiates each listed prefab as a child at this object's position, at a time picked by mode:
 * during Awake, during Start, once a delay has passed (checked in Update), or only when Spawn is
 * called. After spawning at least one prefab, it removes this component so it does not run again.
 */
using UnityEngine;

/// <summary>
/// Spawns prefabs at specified positions.
/// </summary>
[AddComponentMenu("Utils/Prefab Spawner")]
public class PrefabListSpawner : MonoBehaviour
{
    [Tooltip("When to spawn the prefabs.")]
    public Mode mode;

    [Tooltip("Prefabs to spawn.")]
    public GameObject[] prefabs;

    [Tooltip("DELAYED MODE ONLY! Delay before spawning prefabs.")]
    public float delay;

    [Tooltip("If true, the spawned prefabs are disabled when spawned.")]
    public bool disableOnSpawn;

    [Tooltip("If true, uses the exact name of the prefab.")]
    public bool usePrefabNames = true;

    [Tooltip("If true, draws position in scene.")]
    public bool drawPosition = true;

    //private fields
    private float _spawnTime;

    //methods
    private void OnDrawGizmos()
    {
        if (drawPosition)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, 0.25f);
        }
    }

    private void Awake()
    {
        if (mode == Mode.Delayed)
        {
            // Example: a delay of 2 with Awake at time 5 sets 7, and the first frame whose time
            // reaches 7 spawns.
            _spawnTime = Time.time + delay;
        }
        else if (mode == Mode.Awake)
        {
            Spawn();
        }
    }

    private void Start()
    {
        if (mode == Mode.Start)
        {
            Spawn();
        }
    }

    private void Update()
    {
        if (mode == Mode.Delayed && Time.time >= _spawnTime)
        {
            Spawn();
        }
    }

    public void Spawn()
    {
        //spawn each prefab
        if (prefabs != null)
        {
            // Destroy(this) in the loop removes only this component, not its GameObject, and takes
            // effect after the current frame, so the remaining prefabs still spawn and the Delayed
            // check in Update stops.
            foreach (GameObject prefab in prefabs)
            {
                //instantiate, active, rename & parent
                GameObject copy = Instantiate(prefab);
                copy.SetActive(!disableOnSpawn);

                // Without this, the copy keeps Unity's (Clone) suffix in its name.
                if (usePrefabNames)
                {
                    copy.name = prefab.name;
                }

                copy.transform.SetParent(transform);
                // SetParent keeps the world position, so the local position is reset here to place
                // the copy exactly on the spawner.
                copy.transform.localPosition = Vector3.zero;

                //finally, destroy this object
                Destroy(this);
            }
        }
    }

    public enum Mode
    {
        Awake,
        Start,
        Delayed,
        Manual
    }
}

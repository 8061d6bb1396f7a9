/*
 * Creates one copy of a prefab at a chosen point in this object's life: in Awake, in Start, on the
 * first Update after a delay, or when Spawn is called from outside. The copy either takes this
 * object's place under the same parent and position, and this object is then destroyed, or it
 * becomes a child at local origin, and only this component is then removed. Removing or destroying
 * itself afterwards is what stops Awake, Start and Update from spawning a second copy.
 */
using UnityEngine;

/// <summary>
/// Spawns prefabs. Mounts this game object onto the parent.
/// </summary>
[AddComponentMenu("Utils/Prefab Spawner")]
public class PrefabSpawner : MonoBehaviour
{
  /// <summary>
  /// Manual spawns nothing by itself and waits for an outside call to Spawn.
  /// </summary>
  public enum Mode
  {
    Awake,
    Start,
    Delayed,
    Manual
  }

  [Tooltip("When to spawn the prefab.")]
  public Mode mode = Mode.Awake;
  [Tooltip("Prefab to spawn.")]
  public GameObject prefab;
  [Tooltip("Name to set the spawned prefab to. A value of null uses the default name.")]
  public string prefabName = null;
  [Tooltip("DELAYED MODE ONLY! Delay before spawning prefab.")]
  public float delay = 0;
  [Tooltip("If true, this game object is replaced with the prefab. If false, the prefab is spawned as a child.")]
  public bool replace = false;
  [Tooltip("If true, this spawned prefab is disabled when spawned.")]
  public bool disableOnSpawn = false;
  [Tooltip("If true, draws position in scene.")]
  public bool drawPosition = true;

  /// <summary>
  /// Time.time at which Delayed mode spawns. It is set once in Awake, so changing delay later has
  /// no effect. Example: Awake at 2.0 with delay 1.5 gives 3.5.
  /// </summary>
  float _spawnTime;

  void OnDrawGizmos()
  {
    if(drawPosition)
    {
      Gizmos.color = Color.red;
      Gizmos.DrawWireSphere(transform.position, 0.25f);
    }
  }

  void Awake()
  {
    if(mode == Mode.Delayed)
    {
      _spawnTime = Time.time + delay;
    }
    else if(mode == Mode.Awake)
    {
      Spawn();
    }
  }

  void Start()
  {
    if(mode == Mode.Start)
    {
      Spawn();
    }
  }

  void Update()
  {
    if(mode == Mode.Delayed && Time.time >= _spawnTime)
    {
      Spawn();
    }
  }

  public void Spawn()
  {
    if(prefab != null)
    {
      // The active flag is set on the prefab before cloning, so the copy starts active or inactive
      // to match. The prefab's own flag is put back right after.
      bool wasActive = prefab.activeSelf;
      prefab.SetActive(!disableOnSpawn);

      GameObject instance = Instantiate<GameObject>(prefab);
      prefab.SetActive(wasActive);

      // Change name if prefab name is given.
      if(prefabName != null && prefabName.Length > 0)
      {
        instance.name = prefabName;
      }

      // Replace self
      if(replace == true)
      {
        instance.transform.SetParent(transform.parent);
        instance.transform.position = transform.position;
        // The copy was already moved under this object's parent, so destroying this object, along
        // with any children it has, leaves the copy in place.
        DestroyImmediate(gameObject);
      }
      // Nest self
      else
      {
        instance.transform.SetParent(transform);
        instance.transform.localPosition = Vector3.zero;
        // Only the component is destroyed, because the copy is now a child and destroying the
        // object would take it along. Without this, Delayed mode would spawn again on every frame.
        Destroy(this);
      }
    }
  }
}

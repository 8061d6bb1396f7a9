/*
 * Loads view prefabs from Resources onto named canvases and keeps one instance per view type,
 * reachable through the static instance set in Awake. For each type, the LoadViews coroutine loads
 * the prefab under Views, clones it inactive, parents it to the canvas, records it, and turns it
 * on for one frame before switching it off. UnloadViews, GetView and HideAllViews then work on the
 * recorded instances by type. onViewLoaded and onViewUnloaded let other code follow the set of
 * loaded views. Other components must not use instance before this Awake has run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class ViewManager : MonoBehaviour
{
  public static ViewManager instance
  {
    get;
    private set;
  }

  [SerializeField]
  private Camera _preloadCamera;
  [SerializeField]
  private Canvas[] canvases;

  // Maintains a list of loaded views.
  private Dictionary<Type, BaseView> _loadedViews;

  // Actions
  public Action<BaseView> onViewLoaded;
  public Action<BaseView> onViewUnloaded;

  void Awake()
  {
    instance = this;
    _loadedViews = new Dictionary<Type, BaseView>();
  }

  /// <summary>
  /// Load views into memory.
  /// </summary>
  public void LoadViews<T>(Action onComplete, string canvasName, params T[] viewTypes) where T : Type
  {
    // onComplete runs only after every listed type has been handled, and it is never called when
    // the canvas name is not found.
    StartCoroutine(LoadViews_CR(viewTypes, canvasName, onComplete));
  }

  private IEnumerator LoadViews_CR(Type[] viewTypes, string canvasName, Action onComplete)
  {
    // Find the preloaded canvas.
    Canvas canvas = canvases.FirstOrDefault(x => x.name == canvasName);
    if(canvas == null)
    {
      Debug.LogError("Canvas '" + canvasName + "' not found!");
      yield break;
    }

    // The canvas's camera is swapped for the preload camera during loading and put back at the
    // end, so the views render with that camera while they are primed. A load already running on
    // this canvas is waited for, so that its real camera is the one kept.
    while(canvas.worldCamera == _preloadCamera)
    {
      yield return null;
    }
    Camera oldCam = canvas.worldCamera;

    // Replace camera on canvas with pre-load camera so we can render views.
    _preloadCamera.gameObject.SetActive(true);
    canvas.worldCamera = _preloadCamera;

    foreach(Type viewType in viewTypes)
    {
      // An already loaded type is logged and skipped, so each type has at most one instance.
      if(_loadedViews.ContainsKey(viewType) == true)
      {
        Debug.LogError(viewType.ToString() + " is already already loaded!");
        continue;
      }

      // The path uses Type.ToString, which includes any namespace, so the prefab's name under the
      // Views resources folder must match the full type name. The request is polled once per frame
      // until done.
      ResourceRequest request = Resources.LoadAsync("Views/" + viewType.ToString());
      while(!request.isDone)
      {
        yield return new WaitForEndOfFrame();
      }

      if(request.asset == null)
      {
        Debug.LogError("Unable to find view at Views/" + viewType.ToString());
        continue;
      }

      // Instantiate prefab.
      GameObject prefab = request.asset as GameObject;
      // Cloning from an inactive prefab keeps the copy from waking before it is parented. The
      // prefab asset's own flag is put back right after.
      bool wasActive = prefab.activeSelf;
      prefab.SetActive(false);
      GameObject obj = Instantiate<GameObject>(prefab);
      prefab.SetActive(wasActive);

      // Set parent to canvas transform.
      BaseView view = obj.GetComponent<BaseView>();
      // The local pose is reset, keeping only z, and then parented with worldPositionStays false,
      // so these values hold relative to the canvas.
      view.transform.localPosition = new Vector3(0, 0, view.transform.localPosition.z);
      view.transform.localScale = Vector3.one;
      view.transform.localRotation = Quaternion.Euler(Vector3.zero);
      view.transform.SetParent(canvas.transform, false);

      // Add to loaded views.
      _loadedViews.Add(viewType, view);

      // Prime the view once.
      view.gameObject.SetActive(true);
      // The view was recorded before activation, so code running as it wakes can already find it
      // through GetView. It stays active through one frame end and then starts hidden.
      yield return new WaitForEndOfFrame();
      view.gameObject.SetActive(false);

      if(onViewLoaded != null)
      {
        onViewLoaded(view);
      }
    }

    // Return camera to previous state.
    canvas.worldCamera = oldCam;
    _preloadCamera.gameObject.SetActive(false);

    if(onComplete != null)
    {
      onComplete();
    }
  }

  /// <summary>
  /// Unload a view from memory.
  /// </summary>
  public void UnloadViews<T>(params T[] viewTypes) where T : Type
  {
    foreach(Type viewType in viewTypes)
    {
      if(_loadedViews.ContainsKey(viewType) == false)
      {
        Debug.LogError(viewType.ToString() + " is not loaded!");
        continue;
      }

      // onViewUnloaded fires before Destroy, so listeners still receive a live view. Destroy
      // itself takes effect at the end of the frame.
      BaseView view = _loadedViews[viewType];
      _loadedViews.Remove(viewType);
      if(onViewUnloaded != null)
      {
        onViewUnloaded(view);
      }
      Destroy(view.gameObject);
    }
  }

  /// <summary>
  /// Get a view from the list of loaded views. Returns null if not found.
  /// </summary>
  public T GetView<T>() where T : BaseView
  {
    Type type = typeof(T);
    // Lookup is by the exact type T, so asking for a base type does not find a derived view.
    return _loadedViews.ContainsKey(type) ? (T)_loadedViews[type] : null;
  }

  /// <summary>
  /// Hides all loaded views.
  /// </summary>
  public void HideAllViews()
  {
    foreach(BaseView view in _loadedViews.Values)
    {
      view.Hide();
    }
  }

  /// <summary>
  /// Returns all loaded views.
  /// </summary>
  public BaseView[] GetAllViews()
  {
    return _loadedViews.Values.ToArray();
  }
}

/*
 * Stateless static helpers, plus two serializable min/max pairs for inspector ranges. Mount
 * instantiates a prefab under a transform with a zeroed local pose. The other helpers parse enums,
 * evaluate cubic Bezier curves, search or switch a transform's children, build and shuffle index
 * lists, and draw weighted random picks with UnityEngine.Random. The helpers share no state, so
 * they can be called in any order.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Utils
{
  /// <summary>
  /// No check keeps min at or below max.
  /// </summary>
  [System.Serializable]
  public class MinMax
  {
    public float min;
    public float max;
  }

  [System.Serializable]
  public class MinMaxInt
  {
    public int min;
    public int max;
  }

  public class Util
  {
    public static GameObject Mount(GameObject prefab, Transform mount)
    {
      GameObject instance = GameObject.Instantiate<GameObject>(prefab);
      // The local pose is reset before SetParent with worldPositionStays false, so those local
      // values hold relative to mount. The copy sits at mount's origin with unit scale and no
      // rotation, whatever the prefab's own pose.
      instance.transform.localPosition = Vector3.zero;
      instance.transform.localScale = Vector3.one;
      instance.transform.localRotation = Quaternion.Euler(Vector3.zero);
      instance.transform.SetParent(mount, false);

      return instance;
    }

    public static T Mount<T>(T prefab, Transform mount) where T : MonoBehaviour
    {
      // Same as the GameObject overload, but it clones a component's object and returns the
      // matching component on the copy.
      T instance = GameObject.Instantiate<T>(prefab);
      instance.transform.localPosition = Vector3.zero;
      instance.transform.localScale = Vector3.one;
      instance.transform.localRotation = Quaternion.Euler(Vector3.zero);
      instance.transform.SetParent(mount, false);

      return instance;
    }

    public static T ParseEnum<T>(string name)
    {
      // Enum.Parse with this overload is case-sensitive and throws for a name that is not a member
      // of T.
      return (T)Enum.Parse(typeof(T), name);
    }

    public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
    {
      // Bernstein form of a cubic curve with weights (1-t)^3, 3(1-t)^2 t, 3(1-t) t^2 and t^3. t =
      // 0 gives p0, t = 1 gives p3, and t = 0.5 gives (p0 + 3p1 + 3p2 + p3) / 8. t is not clamped.
      float u = (1f - t);
      float tt = (t * t);
      float uu = u * u;
      float uuu = uu * u;
      float ttt = tt * t;

      Vector3 p = uuu * p0;
      p += 3f * uu * t * p1;
      p += 3f * u * tt * p2;
      p += ttt * p3;

      return p;
    }

    public static Transform FindChildRecursively(Transform transform, string name)
    {
      // Depth-first, checking each node before its children, so the root itself can match and the
      // first match in child order wins. Returns null when nothing matches.
      if(transform.name == name)
      {
        return transform;
      }

      foreach(Transform child in transform)
      {
        Transform t = FindChildRecursively(child, name);
        if(t != null)
        {
          return t;
        }
      }

      return null;
    }

    /// <summary>
    /// Enables / Disables all children of a transform.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="isActive">If set to <c>true</c> enables children.</param>
    public static void ToggleChildren(Transform parent, bool isActive)
    {
      // Only direct children change; grandchildren keep their own active flags.
      foreach(Transform child in parent)
      {
        child.gameObject.SetActive(isActive);
      }
    }

    /// <summary>
    /// Returns an index based on the values within a list.
    /// A higher value increases the likelihood the index will be chosen.
    /// Example: A list of {1, 3, 3, 2, 1} are weights.
    /// </summary>
    /// <returns>The weighted index.</returns>
    /// <param name="weights">Weights.</param>
    public static int WeightedIndex(List<int> weights)
    {
      int total = 0;
      foreach(int weight in weights)
      {
        total += weight;
      }

      // The int overload of Random.Range excludes its upper bound, so random lies in 0 to total -
      // 1 and each index owns a band as wide as its weight. Example: weights {1, 3, 3, 2, 1} give
      // total 10; random 5 passes index 0 (4 left) and index 1 (1 left), then 1 < 3 picks index 2.
      int random = UnityEngine.Random.Range(0, total);

      // Starting at 0 means a loop that never breaks still returns the first index.
      int index = 0;
      for(int i = 0; i < weights.Count; ++i)
      {
        if(random < weights[i])
        {
          index = i;
          break;
        }
        else
        {
          random -= weights[i];
        }
      }

      return index;
    }

    /// <summary>
    /// Returns an object from the list based on it's IWeighted values.
    /// A higher value increases the likelihood that the index will be chosen.
    /// </summary>
    public static T WeightedChoice<T>(List<T> items) where T : IWeighted
    {
      int total = 0;
      foreach(IWeighted obj in items)
      {
        total += obj.GetWeight();
      }

      int random = UnityEngine.Random.Range(0, total);

      // items[0] is the fallback when no band is hit, and it makes an empty list throw. Picking
      // works as in WeightedIndex. GetWeight is called again on each pass, so it must return the
      // same value every time.
      T item = items[0];
      foreach(T obj in items)
      {
        if(random < obj.GetWeight())
        {
          item = obj;
          break;
        }
        else
        {
          random -= obj.GetWeight();
        }
      }

      return item;
    }

    /// <summary>
    /// Returns a list of ints.
    /// </summary>
    /// <returns>The list of ints.</returns>
    /// <param name="size">Size.</param>
    public static List<int> GetIntList(int size)
    {
      // Holds 0 to size - 1 in order; a size of zero or less gives an empty list.
      List<int> list = new List<int>();

      for(int i = 0; i < size; ++i)
      {
        list.Add(i);
      }

      return list;
    }

    /// <summary>
    /// Shuffles the IList using Fisher-Yates algorithm.
    /// </summary>
    /// <param name="list">List.</param>
    public static void ShuffleList<T>(IList<T> list)
    {
      int i = list.Count;
      while(i > 0)
      {
        --i;
        // j runs from 0 to i inclusive because the int upper bound is exclusive. Each slot from
        // the end therefore takes a uniformly chosen element from the still-unshuffled front part,
        // which includes itself.
        int j = UnityEngine.Random.Range(0, i + 1);
        T item = list[i];
        list[i] = list[j];
        list[j] = item;
      }
    }

    /// <summary>
    /// Returns number of active children.
    /// </summary>
    /// <returns>The active child count.</returns>
    /// <param name="transform">Transform.</param>
    public static int GetActiveChildCount(Transform transform)
    {
      int count = 0;
      foreach(Transform child in transform)
      {
        // activeSelf counts children switched on themselves, even when this transform's own object
        // is inactive.
        if(child.gameObject.activeSelf == true)
        {
          ++count;
        }
      }
      return count;
    }


  }
}

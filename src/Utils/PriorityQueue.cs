/*
 * Keeps items in a list sorted by a float priority, so the smallest priority is always at index 0
 * and Dequeue and Peek just read the front. Enqueue scans linearly for the insert point, and
 * removal shifts the rest of the list down by one.
 */
using System.Collections.Generic;

namespace Utils
{
  /// <summary>
  /// Queue with priority. Lower priority items are dequeued first.
  /// </summary>
  public class PriorityQueue<T>
  {
    private List<PriorityItem<T>> _items;

    public PriorityQueue()
    {
      _items = new List<PriorityItem<T>>();
    }

    public PriorityQueue(int capacity)
    {
      _items = new List<PriorityItem<T>>(capacity);
    }

    /// <summary>
    /// Adds an item to the queue.
    /// </summary>
    /// <param name="item">Item.</param>
    /// <param name="priority">Lower priority values are removed first.</param>
    public void Enqueue(T item, float priority)
    {
      PriorityItem<T> pItem = new PriorityItem<T>(item, priority);

      for(int i = 0; i < _items.Count; i++)
      {
        // A new item goes in before the first item whose priority is equal or higher, so ties come
        // out newest first. Example: enqueue A at 2, then B at 2; B lands at index 0 and is
        // dequeued first.
        if(pItem.CompareTo(_items[i]) <= 0)
        {
          _items.Insert(i, pItem);
          return;
        }
      }

      _items.Add(pItem);
    }

    /// <summary>
    /// Removes the lowest priority item.
    /// </summary>
    /// <returns>The lowest priority item.</returns>
    public T Dequeue()
    {
      // On an empty queue the list indexer throws, so check Count before calling this or Peek.
      T value = _items[0].item;
      _items.RemoveAt(0);
      return value;
    }

    /// <summary>
    /// Returns the lowest priority item.
    /// </summary>
    /// <returns>The lowest priority item.</returns>
    public T Peek()
    {
      return _items[0].item;
    }

    /// <summary>
    /// Returns the number of items.
    /// </summary>
    /// <value>The number of items contained.</value>
    public int Count
    {
      get { return _items.Count; }
    }

    /// <summary>
    /// Item for priority queue.
    /// </summary>
    private struct PriorityItem<I> : System.IComparable<PriorityItem<I>>
    {
      public I item;
      public float priority;

      public PriorityItem(I item, float priority)
      {
        this.item = item;
        this.priority = priority;
      }

      public int CompareTo(PriorityItem<I> other)
      {
        // A three-way compare on priority only; the item itself plays no part in ordering.
        return priority < other.priority ? -1 : priority > other.priority ? 1 : 0;
      }
    }
  }
}

/*
 * Keeps the manager's items in the order they were added and links each new item back to this
 * collection through SetCollection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ObroVik.PP
{
  /// <summary>
  /// The ordered list of items of an ADXPowerPointTaskPanesManager.
  /// </summary>
  public class ADXPowerPointTaskPanesCollection : IEnumerable
  {
    private readonly ADXPowerPointTaskPanesManager owner;
    private readonly List<ADXPowerPointTaskPanesCollectionItem> items = new List<ADXPowerPointTaskPanesCollectionItem>();

    internal ADXPowerPointTaskPanesCollection(ADXPowerPointTaskPanesManager owner)
    {
      this.owner = owner;
    }

    public ADXPowerPointTaskPanesManager Owner
    {
      get { return this.owner; }
    }

    public int Count
    {
      get { return this.items.Count; }
    }

    public ADXPowerPointTaskPanesCollectionItem this[int index]
    {
      get { return this.items[index]; }
    }

    /// <summary>
    /// There is no duplicate check: adding an item twice lists it twice, and Remove then takes out
    /// only the first occurrence.
    /// </summary>
    public ADXPowerPointTaskPanesCollectionItem Add(ADXPowerPointTaskPanesCollectionItem item)
    {
      this.items.Add(item);
      item.SetCollection(this);
      return item;
    }

    /// <summary>
    /// Takes the item out of the list; the item clears its own reference.
    /// </summary>
    public void Remove(ADXPowerPointTaskPanesCollectionItem item)
    {
      this.items.Remove(item);
    }

    public int IndexOf(ADXPowerPointTaskPanesCollectionItem item)
    {
      // Returns -1 when the item is not listed.
      return this.items.IndexOf(item);
    }

    public IEnumerator GetEnumerator()
    {
      // ToArray gives a snapshot, so removing items while looping does not throw; items added
      // meanwhile are not visited.
      return this.items.ToArray().GetEnumerator();
    }
  }
}

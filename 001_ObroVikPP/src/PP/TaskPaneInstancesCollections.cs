using System;
using System.Collections;
using System.Collections.Generic;

namespace ObroVik.PP
{
  /// <summary>
  /// The panes an item has created, one per PowerPoint window. Null entries are counted and
  /// indexed but skipped by the enumerator.
  /// </summary>
  public class ADXPowerPointCachedTaskPanesCollection : IEnumerable, IDisposable
  {
    private List<ADXPowerPointTaskPane> instances = new List<ADXPowerPointTaskPane>();

    public ADXPowerPointCachedTaskPanesCollection()
    {
    }

    public List<ADXPowerPointTaskPane> Instances
    {
      get { return this.instances; }
    }

    public int Count
    {
      get { return this.instances.Count; }
    }

    public ADXPowerPointTaskPane this[int index]
    {
      get { return this.instances[index]; }
    }

    public void Add(ADXPowerPointTaskPane taskPane)
    {
      this.instances.Add(taskPane);
    }

    /// <summary>
    /// Removes the entry and discards its pane: hidden, taken out of its window and disposed.
    /// </summary>
    public void RemoveAt(int index)
    {
      ADXPowerPointTaskPane taskPane = this.instances[index];
      this.instances.RemoveAt(index);
      Discard(taskPane);
    }

    public IEnumerator GetEnumerator()
    {
      return ADXPowerPointTaskPaneInstancesCollection.Enumerate(this.instances);
    }

    public void Dispose()
    {
      if (this.instances != null)
      {
        foreach (ADXPowerPointTaskPane taskPane in this.instances.ToArray())
        {
          Discard(taskPane);
        }
        this.instances.Clear();
        this.instances = null;
      }
    }

    private static void Discard(ADXPowerPointTaskPane taskPane)
    {
      if (taskPane != null && !taskPane.IsDisposed)
      {
        taskPane.AdxPPHide(true);
        taskPane.Dispose();
      }
    }
  }

  /// <summary>
  /// A read-only view of the panes an item has created.
  /// </summary>
  public class ADXPowerPointTaskPaneInstancesCollection : IEnumerable, IDisposable
  {
    private IList<ADXPowerPointTaskPane> instances;

    public ADXPowerPointTaskPaneInstancesCollection(IList<ADXPowerPointTaskPane> instances)
    {
      this.instances = instances;
    }

    public int Count
    {
      get { return this.instances.Count; }
    }

    public ADXPowerPointTaskPane this[int index]
    {
      get { return this.instances[index]; }
    }

    public IEnumerator GetEnumerator()
    {
      return Enumerate(this.instances);
    }

    internal static IEnumerator Enumerate(IList<ADXPowerPointTaskPane> instances)
    {
      foreach (ADXPowerPointTaskPane taskPane in instances)
      {
        if (taskPane != null)
          yield return taskPane;
      }
    }

    public void Dispose()
    {
      this.instances = null;
    }
  }
}

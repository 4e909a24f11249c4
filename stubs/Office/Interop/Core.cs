// Stand-in for the Office shared library (office.dll, namespace Microsoft.Office.Core): a document's
// custom properties, as the add-ins read and write them through Word.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
  public enum MsoDocProperties
  {
    msoPropertyTypeString = 4
  }

  /// <summary>
  /// The custom properties of one document, in the order they were added.
  /// </summary>
  public class DocumentProperties : IEnumerable
  {
    private readonly List<DocumentProperty> items = new List<DocumentProperty>();
    private readonly Action changed;

    internal DocumentProperties(Action changed)
    {
      this.changed = changed;
    }

    /// <summary>
    /// The property with that name; throws when there is none.
    /// </summary>
    public DocumentProperty this[object Index]
    {
      get
      {
        var name = Convert.ToString(Index);
        var property = this.items.Find(p => p.Name == name);
        if (property == null)
        {
          throw new ArgumentException("Invalid procedure call or argument: no property named " + name);
        }
        return property;
      }
    }

    public DocumentProperty Add(string Name, bool LinkToContent, MsoDocProperties Type, object Value, object LinkSource)
    {
      if (this.items.Exists(p => p.Name == Name))
      {
        throw new ArgumentException("A property named " + Name + " already exists");
      }
      var property = new DocumentProperty(this, Name, Type, Value);
      this.items.Add(property);
      this.changed();
      return property;
    }

    internal void Remove(DocumentProperty property)
    {
      this.items.Remove(property);
      this.changed();
    }

    public IEnumerator GetEnumerator()
    {
      return this.items.ToArray().GetEnumerator();
    }
  }

  public class DocumentProperty
  {
    private readonly DocumentProperties parent;

    internal DocumentProperty(DocumentProperties parent, string name, MsoDocProperties type, object value)
    {
      this.parent = parent;
      this.Name = name;
      this.Type = type;
      this.Value = value;
    }

    public string Name { get; private set; }

    public MsoDocProperties Type { get; private set; }

    public object Value { get; private set; }

    public void Delete()
    {
      this.parent.Remove(this);
    }
  }
}

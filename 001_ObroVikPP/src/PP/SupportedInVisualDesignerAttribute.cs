using System;

namespace ObroVik.PP
{
  /// <summary>
  /// Marks a property that the visual designer shows.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class SupportedInVisualDesignerAttribute : Attribute
  {
  }
}

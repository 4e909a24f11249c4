using ObroVik.PP;

namespace ObroVik.WD
{
  /// <summary>
  /// A form docked into a Word window beside the document, as the PowerPoint panes are; the add-in
  /// module shows it in the active window with ADXAddinModule.ShowTaskPane.
  /// </summary>
  public class ADXWordTaskPane : ADXForm
  {
  }
}

using System.Windows.Forms;

namespace ObroVik.MSO
{
  /// <summary>
  /// Base of the controls an ADXTaskPane shows; the host creates one per window from the pane's
  /// ControlProgID.
  /// </summary>
  public class ADXCustomTaskPane : UserControl
  {
  }
}

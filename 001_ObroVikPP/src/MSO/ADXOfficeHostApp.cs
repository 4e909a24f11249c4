using System;

namespace ObroVik.MSO
{
  /// <summary>
  /// The Office applications an add-in, a task pane or a ribbon runs in.
  /// </summary>
  [Flags]
  public enum ADXOfficeHostApp
  {
    ohaNone = 0,
    ohaWord = 1,
    ohaExcel = 2,
    ohaPowerPoint = 4
  }

  /// <summary>
  /// The ribbons a ribbon control is shown on.
  /// </summary>
  [Flags]
  public enum ADXRibbons
  {
    msrNone = 0,
    msrWordDocument = 1,
    msrExcelWorkbook = 2,
    msrPowerPointPresentation = 4
  }

  public enum ADXRibbonXControlSize
  {
    Regular,
    Large
  }

  /// <summary>
  /// The ribbon control a click came from.
  /// </summary>
  public interface IRibbonControl
  {
    string Id { get; }
  }
}

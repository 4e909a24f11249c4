/*
 * Enumerations for pane placement and region state. The manager maps a Position to drop-position
 * flags and to a DockStyle, and Unknown maps to none.
 */
using System;

namespace ObroVik.PP
{
  public enum ADXPowerPointTaskPanePosition
  {
    Unknown = 0,
    Left = 1,
    Right = 2,
    Top = 3,
    Bottom = 4
  }

  /// <summary>
  /// Values are powers of two so that sides can be combined. Conversion goes through a switch, so
  /// Position Top (3) becomes 4 here.
  /// </summary>
  [Flags]
  public enum ADXPowerPointAllowedDropPositions
  {
    Unknown = 0,
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8
  }

  public enum ADXRegionState
  {
    Normal = 0,
    Minimized = 1,
    Hidden = 2
  }

  public enum ADXRegionBorderStyle
  {
    None = 0,
    FixedSingle = 1
  }

  // Converted from ADXRegionBorderStyle by value, so both enums keep the same values.
  public enum ADXInternalRegionBorderStyle
  {
    None = 0,
    FixedSingle = 1
  }

  public enum ADXPowerPointSplitter
  {
    None = 0,
    Standard = 1
  }

  public enum EmbeddedFormStates
  {
    Visible = 0,
    Active = 1
  }

  public enum AdxItemType
  {
    Unknown = 0,
    PowerPointTaskPane = 1
  }
}

using System;

namespace ObroVik.PP
{
  /// <summary>
  /// Describes one region of an application window into which a pane is embedded.
  /// </summary>
  public struct AppWindowProperty
  {
    public IntPtr HostHandle;
    public IntPtr WindowHandle;
    public int ItemType;
    public int Offset;
    public int Layout;
    public int ContainerType;
    public int HostVersion;
    public int Splitter;
    public bool AlwaysShowHeader;
    public bool CloseButton;
    public bool SplitterButton;
    public ADXInternalRegionBorderStyle RegionBorder;
  }
}

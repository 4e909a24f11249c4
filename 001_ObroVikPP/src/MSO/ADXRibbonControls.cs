using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObroVik.MSO
{
  public delegate void ADXRibbonOnClickEventHandler(object sender, IRibbonControl control, bool pressed);

  /// <summary>
  /// Base of the ribbon components. The host draws them and listens to PropertyChanged, so a change
  /// made at run time shows on the ribbon.
  /// </summary>
  [ToolboxItem(false)]
  public abstract class ADXRibbonControl : Component, IRibbonControl, INotifyPropertyChanged
  {
    private string caption = string.Empty;
    private bool visible = true;

    protected ADXRibbonControl(IContainer container)
    {
      if (container != null)
      {
        container.Add(this);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public string Id { get; set; }

    public ADXRibbons Ribbons { get; set; }

    public string Caption
    {
      get { return this.caption; }
      set { this.SetValue(ref this.caption, value, "Caption"); }
    }

    public bool Visible
    {
      get { return this.visible; }
      set { this.SetValue(ref this.visible, value, "Visible"); }
    }

    protected void SetValue<T>(ref T field, T value, string propertyName)
    {
      if (!Equals(field, value))
      {
        field = value;
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }

  /// <summary>
  /// The controls of a ribbon tab or group, in the order they are shown.
  /// </summary>
  public class ADXRibbonControlCollection : Collection<ADXRibbonControl>
  {
  }

  public class ADXRibbonTab : ADXRibbonControl
  {
    public ADXRibbonTab(IContainer container) : base(container)
    {
      this.Controls = new ADXRibbonControlCollection();
    }

    public ADXRibbonControlCollection Controls { get; private set; }
  }

  public class ADXRibbonGroup : ADXRibbonControl
  {
    public ADXRibbonGroup(IContainer container) : base(container)
    {
      this.Controls = new ADXRibbonControlCollection();
    }

    public ADXRibbonControlCollection Controls { get; private set; }

    public Color ImageTransparentColor { get; set; }

    public bool AutoScale { get; set; }
  }

  public class ADXRibbonSeparator : ADXRibbonControl
  {
    public ADXRibbonSeparator(IContainer container) : base(container)
    {
    }
  }

  public class ADXRibbonButton : ADXRibbonControl
  {
    private bool enabled = true;
    private int image = -1;
    private ImageList imageList;
    private string imageMso = string.Empty;

    public ADXRibbonButton(IContainer container) : base(container)
    {
    }

    public event ADXRibbonOnClickEventHandler OnClick;

    public bool Enabled
    {
      get { return this.enabled; }
      set { this.SetValue(ref this.enabled, value, "Enabled"); }
    }

    /// <summary>
    /// Index of the button's picture in ImageList; -1 for none.
    /// </summary>
    public int Image
    {
      get { return this.image; }
      set { this.SetValue(ref this.image, value, "Image"); }
    }

    public ImageList ImageList
    {
      get { return this.imageList; }
      set { this.SetValue(ref this.imageList, value, "Image"); }
    }

    /// <summary>
    /// Name of a built-in Office picture; used when no ImageList picture is set.
    /// </summary>
    public string ImageMso
    {
      get { return this.imageMso; }
      set { this.SetValue(ref this.imageMso, value, "Image"); }
    }

    public Color ImageTransparentColor { get; set; }

    public ADXRibbonXControlSize Size { get; set; }

    /// <summary>
    /// Called by the host when the button is clicked on its ribbon.
    /// </summary>
    public void Click()
    {
      this.OnClick?.Invoke(this, this, false);
    }
  }
}

using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Core;
using ObroVik.PP;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace PowerPointPanes
{
  /// <summary>
  /// The pane the example docks into the PowerPoint window.
  /// </summary>
  public class NotesPane : ADXPowerPointTaskPane
  {
    public NotesPane()
    {
      this.Text = "Notes";
      this.Size = new Size(220, 160);
      this.BackColor = Color.AliceBlue;
      Label label = new Label();
      label.Name = "label";
      label.Dock = DockStyle.Fill;
      label.TextAlign = ContentAlignment.MiddleCenter;
      label.Text = "Task pane of the example";
      this.Controls.Add(label);
    }
  }

  /// <summary>
  /// Opens a presentation in a stand-in PowerPoint window, shows a task pane docked on the side
  /// saved last time, then moves it to the next side, which is saved for the next start.
  /// Usage: PowerPointPanes.exe [presentation] [--exit-after seconds]
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      string path = null;
      int exitAfter = 0;
      for (int i = 0; i < args.Length; i++)
      {
        // "--exit-after" takes the next argument as seconds, and int.Parse throws when it is not a
        // number. As the last argument it becomes the path instead. Any other argument becomes the
        // path, and the last one wins.
        if (args[i] == "--exit-after" && i + 1 < args.Length) exitAfter = int.Parse(args[++i]);
        else path = args[i];
      }
      if (path == null)
      {
        // With no path given, an example file in the temp folder is used. It is written only when
        // missing, so an existing file is kept.
        string folder = Path.Combine(Path.GetTempPath(), "PowerPointPanes");
        Directory.CreateDirectory(folder);
        path = Path.Combine(folder, "Example.pptx");
        if (!File.Exists(path)) File.WriteAllText(path, "Example presentation");
      }

      PowerPoint.Application application = new PowerPoint.Application();
      PowerPoint.Presentation presentation = application.Presentations.Open(path,
          MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
      Form window = application.ActiveWindow.Form;
      Label document = new Label();
      document.Dock = DockStyle.Fill;
      document.TextAlign = ContentAlignment.MiddleCenter;
      document.Text = presentation.Name + " (" + presentation.Content.Length + " bytes)";
      window.Controls.Add(document);

      ADXPowerPointTaskPanesManager manager = new ADXPowerPointTaskPanesManager();
      ADXPowerPointTaskPanesCollectionItem item = new ADXPowerPointTaskPanesCollectionItem();
      item.TaskPaneClassName = "NotesPane";
      item.IsDragDropAllowed = true;
      item.Position = ADXPowerPointTaskPanePosition.Right;
      manager.Items.Add(item);

      window.Shown += (sender, e) =>
      {
        manager.Initialize(application);
        Console.WriteLine("Position loaded: " + item.Position);
        item.ShowTaskPane();
        Report(item);

        // A Windows Forms timer ticks on the UI thread. Stopping it in its first tick moves the
        // pane once, one second after the window is shown.
        Timer move = new Timer();
        move.Interval = 1000;
        move.Tick += (s, a) =>
        {
          move.Stop();
          // Next cycles Left, Top, Right, Bottom, then Left again. A pane on Right moves to
          // Bottom.
          item.Position = Next(item.Position);
          Console.WriteLine("Position changed and saved: " + item.Position);
          Report(item);
        };
        move.Start();

        // With zero or a negative value, the window stays open until the user closes it.
        if (exitAfter > 0)
        {
          Timer exit = new Timer();
          // The interval is in milliseconds, so "--exit-after 5" gives 5000. Closing the window
          // ends Application.Run, and the manager is disposed after it.
          exit.Interval = exitAfter * 1000;
          exit.Tick += (s, a) =>
          {
            exit.Stop();
            window.Close();
          };
          exit.Start();
        }
      };

      Application.Run(window);
      manager.Dispose();
      return 0;
    }

    private static ADXPowerPointTaskPanePosition Next(ADXPowerPointTaskPanePosition position)
    {
      switch (position)
      {
        case ADXPowerPointTaskPanePosition.Left: return ADXPowerPointTaskPanePosition.Top;
        case ADXPowerPointTaskPanePosition.Top: return ADXPowerPointTaskPanePosition.Right;
        case ADXPowerPointTaskPanePosition.Right: return ADXPowerPointTaskPanePosition.Bottom;
        // Bottom and any other value wrap round to Left.
        default: return ADXPowerPointTaskPanePosition.Left;
      }
    }

    private static void Report(ADXPowerPointTaskPanesCollectionItem item)
    {
      // TaskPaneInstance can be null, and this is reported as no pane in the active window.
      ADXPowerPointTaskPane pane = item.TaskPaneInstance;
      if (pane == null)
        Console.WriteLine("No pane in the active window.");
      else
        Console.WriteLine("Pane docked " + pane.Dock + " at " + pane.Bounds + ", visible: " + pane.Visible);
    }
  }
}

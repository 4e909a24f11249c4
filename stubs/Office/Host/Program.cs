// Stand-in for Word, Excel and PowerPoint as programs: one window program that plays the named
// application, loads an add-in module as Office's loader does, shows the module's ribbon tabs as rows
// of buttons, docks its task panes beside each document, and has File Open, Save and Close.
//
//   OfficeHost <word|excel|powerpoint> <add-in assembly> [files...]
//
// The add-in runs in an application domain whose configuration file is its own <add-in>.dll.config,
// as Office gives each add-in its own.
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace OfficeHost
{
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("usage: OfficeHost <word|excel|powerpoint> <add-in assembly> [files...]");
        return 2;
      }
      var addinPath = Path.GetFullPath(args[1]);
      if (AppDomain.CurrentDomain.IsDefaultAppDomain())
      {
        var setup = new AppDomainSetup
        {
          ApplicationBase = Path.GetDirectoryName(addinPath) + Path.DirectorySeparatorChar,
          ConfigurationFile = addinPath + ".config"
        };
        var domain = AppDomain.CreateDomain(Path.GetFileName(addinPath), null, setup);
        return domain.ExecuteAssembly(Assembly.GetEntryAssembly().Location, args);
      }
      var hostDirectory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
      {
        var file = Path.Combine(hostDirectory, new AssemblyName(e.Name).Name + ".dll");
        return File.Exists(file) ? Assembly.LoadFrom(file) : null;
      };
      // As Office does, an error in an add-in's handler is shown and the program carries on.
      Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
      Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.ToString(), "OfficeHost");
      var host = new Host(args[0], Assembly.LoadFrom(addinPath));
      for (var i = 2; i < args.Length; i++)
      {
        host.Open(args[i]);
      }
      if (args.Length == 2)
      {
        host.OpenNew();
      }
      Application.Run(host.Context);
      return 0;
    }
  }
}

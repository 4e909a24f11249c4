// Stand-in for the .NET Framework's installutil.exe. Mono's installutil accepts no /name=value
// parameters and gives the installers no context, so an installer that reads
// Context.Parameters cannot run there. This one runs every [RunInstaller(true)] installer of the
// assembly with the parameters in its context: Install then Commit, or Uninstall with /u.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace InstallUtil
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var uninstall = false;
            string assemblyPath = null;
            var context = new InstallContext();
            foreach (var arg in args)
            {
                if (arg == "/u" || arg == "/uninstall")
                    uninstall = true;
                else if (arg.StartsWith("/") || arg.StartsWith("-"))
                {
                    var separator = arg.IndexOf('=');
                    var name = separator < 0 ? arg.Substring(1) : arg.Substring(1, separator - 1);
                    context.Parameters[name] = separator < 0 ? "" : arg.Substring(separator + 1);
                }
                else
                    assemblyPath = arg;
            }
            if (assemblyPath == null)
            {
                Console.Error.WriteLine("Usage: InstallUtil [/u] [/name=value ...] assembly");
                return 1;
            }

            var assembly = Assembly.LoadFrom(assemblyPath);
            var installers = assembly.GetTypes()
                .Where(t => typeof(Installer).IsAssignableFrom(t) &&
                            t.GetCustomAttributes(typeof(RunInstallerAttribute), false)
                             .Cast<RunInstallerAttribute>().Any(a => a.RunInstaller))
                .Select(t => (Installer)Activator.CreateInstance(t));
            foreach (var installer in installers)
            {
                installer.Context = context;
                var state = new Hashtable();
                if (uninstall)
                    installer.Uninstall(state);
                else
                {
                    installer.Install(state);
                    installer.Commit(state);
                }
                Console.WriteLine((uninstall ? "Uninstalled " : "Installed ") + installer.GetType().FullName);
            }
            return 0;
        }
    }
}

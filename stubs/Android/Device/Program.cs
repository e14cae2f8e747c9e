// Stand-in for the phone's screen and touch: a console that installs an Android head and runs it.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Loader;

namespace AndroidDevice
{
    static class Program
    {
        const string Usage = "usage: BarberBooking.Device HEAD.dll [--data DIR] [--locale it-IT]\n"
            + "commands: tap X | type X = TEXT | pick X = ITEM | check X [= on|off] | date X = YYYY-MM-DD | time X = HH:MM\n"
            + "          hold X | drag ROW = ROW2|N | tab NAME | back | answer BUTTON|TEXT | photo PATH | push TITLE|BODY | show | quit\n"
            + "X is an x:Name, a text or a placeholder; ROW > X looks in a row; X#2 takes the second match.";

        static int Main(string[] args)
        {
            string head = args.Where((a, i) => !a.StartsWith("--") && (i == 0 || !args[i - 1].StartsWith("--"))).FirstOrDefault();
            string Option(string name) => Array.IndexOf(args, name) is int i && i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
            if (head == null || !File.Exists(head))
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            head = Path.GetFullPath(head);
            string folder = Path.GetDirectoryName(head);
            // The head's own libraries sit beside it, as in an app's package.
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                string path = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(path) ? context.LoadFromAssemblyPath(path) : null;
            };
            AssemblyLoadContext.Default.ResolvingUnmanagedDll += (assembly, name) =>
            {
                foreach (string file in new[] { name, "lib" + name + ".so", name + ".so", name + ".dll", "lib" + name + ".dylib" })
                    foreach (string dir in new[] { folder, Path.Combine(folder, "runtimes", RuntimeInformation.RuntimeIdentifier, "native") })
                        if (File.Exists(Path.Combine(dir, file)))
                            return NativeLibrary.Load(Path.Combine(dir, file));
                return IntPtr.Zero;
            };
            var phone = Phone.Start(AssemblyLoadContext.Default.LoadFromAssemblyPath(head), Option("--data"), Option("--locale"));
            Console.WriteLine("(files: " + phone.DataDirectory + ")");
            Console.WriteLine(phone.Screen);
            bool echo = Console.IsInputRedirected;
            while (phone.Running)
            {
                if (!echo)
                    Console.Write("> ");
                string line = Console.ReadLine();
                if (line == null)
                    break;
                if (echo)
                    Console.WriteLine("> " + line);
                if (line.Trim() == "help" || line.Trim() == "?")
                {
                    Console.WriteLine(Usage);
                    continue;
                }
                Console.WriteLine(phone.Run(line));
            }
            phone.Leave();
            return 0;
        }
    }
}

// The start program: plays Outlook and no more. "register" / "unregister" call the add-in's
// registration functions as regasm would; a start on a mailbox folder loads every add-in whose Outlook
// key has LoadBehavior 3 and then reads typed commands (see Host.Help).
using System;
using System.Linq;

namespace OutlookHost
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length >= 1 && (args[0] == "register" || args[0] == "unregister"))
            {
                foreach (string line in Host.Register(args[0] == "register", args.Length > 1 ? args[1] : null))
                    Console.WriteLine(line);
                return 0;
            }
            if (args.Length < 1)
            {
                Console.WriteLine("usage: OutlookHost register|unregister [add-in.dll]");
                Console.WriteLine("       OutlookHost <mailbox folder> [--version <Outlook major version, 16>]");
                return 2;
            }
            int i = Array.IndexOf(args, "--version");
            int version = i >= 0 ? int.Parse(args[i + 1]) : 16;
            using (var host = new Host(args[0], version, Console.Out, Console.ReadLine))
            {
                host.Start();
                string line;
                do
                {
                    Console.Write("outlook> ");
                    line = Console.ReadLine();
                    if (line != null && Console.IsInputRedirected)
                        Console.WriteLine(line);
                }
                while (line != null && host.Execute(line));
                host.Quit();
            }
            return 0;
        }
    }
}

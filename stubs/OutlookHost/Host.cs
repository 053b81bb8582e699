// Plays Outlook for the add-ins: loads them as Outlook does and runs one typed command at a time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Win32;
using Stubs.King;
using Stubs.Office;

namespace OutlookHost
{
    public class Host : IDisposable
    {
        public const string Help =
            "commands: folders | folder <path> | mails | select <n> [<n> ...] | open <n> | new | send\n" +
            "          controls | click <caption> [explorer|inspector|context] | menu | view | props\n" +
            "          king start | king stop | king install <version> <build> <data path> [<package>]\n" +
            "          addin install <build> <belongs to> [<test 0|1>] [<show problem folders 0|1>]\n" +
            "          king <command>[,<text>]  (King sends a command to the add-in) | logoff | quit";

        public readonly OutlookApplication App;
        public readonly King King;
        public readonly List<ADXAddinModule> Addins = new List<ADXAddinModule>();
        readonly TextWriter output;
        readonly DialogAnswerer dialogs;

        public Host(string mailbox, int version, TextWriter output, Func<string> answers)
        {
            this.output = output;
            App = new OutlookApplication(mailbox, version);
            King = new King(Print);
            dialogs = new DialogAnswerer(answers, Print);
        }

        void Print(string line) { output.WriteLine(line); }

        /// <summary>Calls the [ComRegisterFunction] / [ComUnregisterFunction] of each type, as regasm does.</summary>
        public static IEnumerable<string> Register(bool register, string assemblyPath)
        {
            Assembly assembly = Assembly.LoadFrom(assemblyPath ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TelnoTia.dll"));
            Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
            foreach (Type t in assembly.GetExportedTypes().Where(t => t.IsClass && !t.IsAbstract))
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.IsDefined(attribute)))
                {
                    // Only the marked functions run, each given its type as regasm does; the CLSID
                    // and ProgId keys that regasm itself writes are not written here.
                    m.Invoke(null, new object[] { t });
                    yield return (register ? "registered " : "unregistered ") + t.FullName;
                }
        }

        /// <summary>Creates each add-in whose Outlook key has LoadBehavior 3 by its ProgId, then connects it.</summary>
        public void Start()
        {
            foreach (RegistryKey hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
                using (RegistryKey addins = hive.OpenSubKey(ADXAddinModule.OutlookAddinsKey))
                    foreach (string progId in addins?.GetSubKeyNames() ?? new string[0])
                        using (RegistryKey key = addins.OpenSubKey(progId))
                        {
                            // Only LoadBehavior 3 is loaded, at start; Outlook also loads add-ins
                            // with other values when they are needed, such as those set to load on
                            // demand.
                            if (Convert.ToInt32(key.GetValue("LoadBehavior", 0)) != 3)
                                continue;
                            // The class is found by ProgIdAttribute in the DLLs beside the host,
                            // where Outlook goes from the ProgId through its COM registration.
                            Type type = FindProgId(progId);
                            if (type == null)
                            {
                                Print("add-in " + progId + ": no class has this ProgId");
                                continue;
                            }
                            var module = (ADXAddinModule)Activator.CreateInstance(type);
                            module.OnConnection(App);
                            Addins.Add(module);
                            Print("loaded add-in " + type.GetCustomAttribute<ProgIdAttribute>().Value + " (" + key.GetValue("FriendlyName") + ") in Outlook " + App.MajorVersion);
                        }
            foreach (ADXAddinModule module in Addins)
                module.OnStartupComplete();
        }

        static Type FindProgId(string progId)
        {
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(dll).GetExportedTypes(); }
                catch (Exception) { continue; }
                Type type = types.FirstOrDefault(t => string.Equals(t.GetCustomAttribute<ProgIdAttribute>()?.Value, progId, StringComparison.OrdinalIgnoreCase));
                if (type != null)
                    return type;
            }
            return null;
        }

        public void Quit()
        {
            // Only OnBeginShutdown is called; Outlook follows it with OnDisconnection for each
            // add-in.
            foreach (ADXAddinModule module in Addins)
                module.OnBeginShutdown();
            Addins.Clear();
        }

        public void Dispose()
        {
            dialogs.Dispose();
            King.Stop();
        }

        /// <summary>Runs one command; false for quit.</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            string rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "quit":
                        return false;
                    case "folders":
                        foreach (OutlookFolder f in App.NameSpace.Root.AllFolders())
                            Print(f.Path + "  [" + f.EntryID + "]  " + f.Items.List.Count + " items" + (f == App.Explorer.Folder ? "  (current)" : ""));
                        break;
                    case "folder":
                        App.Explorer.Folder = App.NameSpace.FindFolder(rest) ?? throw new ArgumentException("no folder " + rest);
                        Print("current folder: " + App.Explorer.Folder.Path);
                        break;
                    case "mails":
                        List<OutlookItem> items = App.Explorer.Folder.Items.List;
                        for (int i = 0; i < items.Count; i++)
                            Print(Describe(i, items[i]));
                        break;
                    case "select":
                        App.Explorer.Selected = words.Skip(1).Select(n => App.Explorer.Folder.Items.List[int.Parse(n)]).ToList();
                        Print("selected " + App.Explorer.Selected.Count + " item(s)");
                        break;
                    case "open":
                        App.Display(App.Explorer.Folder.Items.List[int.Parse(rest)]);
                        Print("inspector: " + App.Inspector.Item.Subject);
                        break;
                    case "new":
                        App.Display(new OutlookMail { NameSpace = App.NameSpace, Subject = rest, Body = "" });
                        Print("inspector: new mail");
                        break;
                    case "send":
                        var mail = App.Inspector?.Item as OutlookMail ?? throw new InvalidOperationException("no mail in an inspector");
                        Print(App.Send(mail) ? "sent: " + mail.Subject + " [" + mail.EntryID + "]" : "sending cancelled");
                        break;
                    case "controls":
                        foreach (OutlookControl c in App.Controls.Where(c => c.Visible()))
                            Print(c.Place + ": " + c.Caption() + (c.Enabled() ? "" : " (disabled)") + (c.Pressed() ? " (pressed)" : ""));
                        break;
                    case "click":
                        Click(rest);
                        break;
                    case "menu":
                        App.ShowContextMenu();
                        foreach (OutlookControl c in App.Controls.Where(c => c.Place == "context menu" && c.Visible()))
                            Print("context menu: " + c.Caption() + (c.Pressed() ? " (pressed)" : ""));
                        break;
                    case "view":
                        Print(App.Explorer.Folder.View.XML);
                        break;
                    case "props":
                        Print("properties closed: " + App.ShowFolderProperties(App.Explorer.Folder));
                        break;
                    case "logoff":
                        App.NameSpace.Logoff();
                        Print("MAPI session ended");
                        break;
                    case "addin":
                        King.InstallAddin(words[2], words[3], words.Length > 4 ? int.Parse(words[4]) : 0, words.Length > 5 ? int.Parse(words[5]) : 0);
                        Print("add-in install keys written");
                        break;
                    case "king":
                        KingCommand(words, rest);
                        break;
                    default:
                        Print(Help);
                        break;
                }
            }
            catch (Exception e)
            {
                Print("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            Application.DoEvents();
            return true;
        }

        void KingCommand(string[] words, string rest)
        {
            switch (words.Length > 1 ? words[1] : "")
            {
                case "start":
                    King.Start();
                    Print("King is running");
                    break;
                case "stop":
                    King.Stop();
                    Print("King stopped");
                    break;
                case "install":
                    King.InstallKing(words.Length > 5 ? words[5] : "King", words[2], words[3], words[4]);
                    Print("King install keys written");
                    break;
                default:
                    int comma = rest.IndexOf(',');
                    int command = int.Parse(comma < 0 ? rest : rest.Substring(0, comma));
                    Print("King sends " + command + ", result " + King.SendCommand(command, comma < 0 ? "" : rest.Substring(comma + 1)));
                    break;
            }
        }

        void Click(string rest)
        {
            string[] places = { "explorer", "inspector", "context" };
            string place = places.FirstOrDefault(p => rest.EndsWith(" " + p));
            string caption = place == null ? rest : rest.Substring(0, rest.Length - place.Length - 1).Trim();
            OutlookControl control = App.Controls.FirstOrDefault(c => c.Visible() && string.Equals(c.Caption(), caption, StringComparison.OrdinalIgnoreCase)
                && (place == null || c.Place.StartsWith(place)));
            if (control == null)
                Print("no visible control " + rest);
            else if (!control.Enabled())
                Print(control.Place + ": " + control.Caption() + " is disabled");
            else
            {
                Print("click " + control.Place + ": " + control.Caption());
                control.Click();
            }
        }

        static string Describe(int index, OutlookItem item)
        {
            var mail = item as OutlookMail;
            string text = "[" + index + "] " + item.EntryID + "  " + (mail == null ? item.Class + "  " : "") + "\"" + item.Subject + "\"";
            if (mail != null)
                text += "  from " + mail.SenderName + " <" + mail.SenderEmailAddress + ">";
            foreach (OutlookUserProperty p in item.UserProperties.List)
                text += "\n      " + p.Name + " = " + Convert.ToString(p.Value).Replace("\r\n", "\\r\\n");
            return text;
        }
    }
}

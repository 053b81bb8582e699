/*
 * Sets up each test from scratch: a temporary mailbox with two .msg mails in box/Inbox and cleared
 * Quadrant and Outlook add-in registry keys. Start then writes King's install keys, registers the
 * add-in and starts an OutlookHost whose dialog input comes from Answers and whose output goes to
 * Output. Helpers reach into the running host for folders, mails, user properties, folder setting
 * keys and King's received messages. Tests run one at a time because they share the machine
 * registry and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using MsgKit;
using MsgKit.Enums;
using Stubs.King;
using Stubs.Office;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelnoTia.Tests
{
    /// <summary>
    /// Runs the add-in as the start program does: registered, loaded by OutlookHost on a mailbox made
    /// here, with King's install keys written by the King stand-in. Dialogs are answered from Answers.
    /// </summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly string Mailbox = Path.Combine(Path.GetTempPath(), "telnotia-" + Guid.NewGuid().ToString("N"));
        protected readonly string DataPath;
        protected readonly Queue<string> Answers = new Queue<string>();
        protected readonly StringWriter Output = new StringWriter();
        protected OutlookHost.Host Host;

        protected HostTest()
        {
            DataPath = Path.Combine(Mailbox, "kingdata");
            Directory.CreateDirectory(DataPath);
            // Passing false makes DeleteSubKeyTree skip a missing key instead of throwing, so a
            // clean machine works too; clearing both hives and the Addins key keeps settings and
            // registrations of earlier tests out.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Quadrant", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Quadrant", false);
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Microsoft\Office\Outlook\Addins", false);
            Mail("Inbox/1.msg", "Offerte", "jan@klant.nl", "Jan", "piet@q.nl|Piet", "kees@q.nl|Kees", "cc:els@q.nl|Els");
            Mail("Inbox/2.msg", "Factuur", "ans@bouw.nl", "Ans", "piet@q.nl|Piet");
        }

        /// <summary>Writes a .msg with MsgKit; "cc:" marks a Cc recipient.</summary>
        protected void Mail(string path, string subject, string from, string fromName, params string[] recipients)
        {
            string file = Path.Combine(Mailbox, "box", path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var email = new Email(new Sender(from, fromName), subject))
            {
                foreach (string r in recipients)
                {
                    string[] parts = r.Replace("cc:", "").Split('|');
                    if (r.StartsWith("cc:"))
                        email.Recipients.AddCc(parts[0], parts[1]);
                    else
                        email.Recipients.AddTo(parts[0], parts[1]);
                }
                email.BodyText = "Body of " + subject;
                email.Save(file);
            }
        }

        /// <summary>Installs the keys, registers the add-in and starts the host with King running.</summary>
        protected void Start(int version = 16, int test = 0, string kingBuild = "200", bool kingRunning = true, int showProblemFolders = 0)
        {
            King.InstallKing("King", "5.45", kingBuild, DataPath);
            King.InstallAddin("200", "King", test, showProblemFolders);
            OutlookHost.Host.Register(true, null).ToList();
            // An empty queue gives null, the same value Console.ReadLine returns at end of input
            // in the start program.
            Host = new OutlookHost.Host(Path.Combine(Mailbox, "box"), version, Output, () => Answers.Count > 0 ? Answers.Dequeue() : null);
            Host.Start();
            if (kingRunning)
                Host.King.Start();
            Run("folder box\\Inbox");
        }

        protected void Run(string command) { Host.Execute(command); }

        protected OutlookFolder Folder(string path) { return Host.App.NameSpace.FindFolder("box\\" + path); }

        protected OutlookMail MailAt(string folder, int index) { return (OutlookMail)Folder(folder).Items.List[index]; }

        protected static string Prop(OutlookItem item, string name)
        {
            return item.UserProperties.List.FirstOrDefault(p => p.Name == name)?.Value as string;
        }

        protected void FolderSettings(string folder, string admin, string archive, int direction, bool sync)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FolderKey(folder)))
            {
                key.SetValue("Admin", admin);
                key.SetValue("ArchiefSoort", archive);
                key.SetValue("EmailRichting", direction);
                // SetValue stores the int as a DWORD and the bool as the string "True" or "False",
                // which is what the folder page tests read back.
                key.SetValue("SyncFolder", sync);
            }
        }

        /// <summary>
        /// Settings are keyed by the folder's EntryID under the current user, so the host must
        /// already be started when this is called.
        /// </summary>
        protected string FolderKey(string folder) { return @"SOFTWARE\Quadrant\TelnoTia\Folders\" + Folder(folder).EntryID; }

        protected List<KingMessage> KingGot(int command) { return Host.King.Received.Where(m => m.Command == command).ToList(); }

        protected bool WarningsOff
        {
            get
            {
                // Reads the add-in's non-public SecurityManager field by reflection; Single fails
                // the test unless exactly one add-in was loaded.
                var manager = (AddinExpress.Outlook.SecurityManager)typeof(AddinModule)
                    .GetField("SecurityManager", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Host.Addins.Single());
                return manager.DisableOOMWarnings;
            }
        }

        /// <summary>
        /// King texts start with the GUID and a comma; both are cut off, so GUID + ",x,1" gives
        /// "x,1".
        /// </summary>
        protected static string Args(KingMessage m) { return m.Text.Substring(King.Guid.Length + 1); }

        public void Dispose()
        {
            if (Host != null)
            {
                Host.Quit();
                Host.Dispose();
            }
            // Forms left open by a dialog are disposed so they don't stay in Application.OpenForms
            // for the next test.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            Directory.Delete(Mailbox, true);
        }
    }
}

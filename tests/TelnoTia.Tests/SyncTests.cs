/*
 * These tests cover Synchroniseren. It gathers mails marked "In King" = "Sync" from folders whose
 * sync setting is true and sends them to King grouped by administration. It then shows a summary,
 * a no-data dialog that can list folders it could not open, or a warning when King is not running.
 * Mail files are created before Start so the stub mailbox holds them.
 */
using System.Linq;
using Stubs.Office;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TelnoTia.Tests
{
    /// <summary>"Synchroniseren" over every sync folder.</summary>
    public class SyncTests : HostTest
    {
        /// <summary>
        /// Writes the "Sync" mark that Synchroniseren picks up.
        /// </summary>
        void Flag(OutlookItem item)
        {
            item.UserProperties.Add("In King", Outlook.OlUserPropertyType.olText).Value = "Sync";
        }

        [Fact]
        public void FlaggedMailsGoToKingPerAdministration()
        {
            Mail("Projecten/1.msg", "Plan", "ans@bouw.nl", "Ans", "piet@q.nl|Piet");
            Mail("Projecten/Archief/1.msg", "Oud", "oud@bouw.nl", "Oud", "piet@q.nl|Piet");
            Mail("Privé/1.msg", "Prive", "x@y.nl", "X", "piet@q.nl|Piet");
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 0, true);
            // The lower-case "adm" is expected to fall in the ADM batch, as a second line without
            // an administration prefix.
            FolderSettings("Projecten\\Archief", "adm", "Archief", 1, true);
            FolderSettings("Projecten", "BOUW", "Plan", 1, true);
            // Sync is false for this folder, so its marked mail must not be sent.
            FolderSettings("Privé", "ADM", "Prive", 0, false);
            Flag(MailAt("Inbox", 1));
            Flag(MailAt("Projecten\\Archief", 0));
            Flag(MailAt("Projecten", 0));
            Flag(MailAt("Privé", 0));
            // An appointment marked "Sync" in a sync folder must still be left out, because only
            // mails are expected in the batch.
            var appointment = new OutlookItem { Class = Outlook.OlObjectClass.olAppointment, Subject = "Afspraak" };
            Folder("Inbox").Items.List.Add(appointment);
            Flag(appointment);
            Answers.Enqueue("OK");
            Run("click Synchro- niseren");
            // These lines are joined with Environment.NewLine, while the summary check below uses
            // "\r\n".
            string nl = System.Environment.NewLine;
            // The ADM batch arrives as command 116 and the BOUW batch as command 117, each with
            // its own administration prefix on the first line.
            Assert.Equal("ADM,0,Inkoop," + MailAt("Inbox", 1).EntryID + nl + "1,Archief," + MailAt("Projecten\\Archief", 0).EntryID + nl,
                Args(KingGot(116).Single()));
            Assert.Equal("BOUW,1,Plan," + MailAt("Projecten", 0).EntryID + nl, Args(KingGot(117).Single()));
            Assert.Contains("ADM: 2 e-mails.\r\n  BOUW: 1 e-mails.", Output.ToString());
        }

        [Fact]
        public void NoFlaggedMailsGiveNoDataDialogWithProblemFolders()
        {
            // A .msg file holding plain text makes the Kapot folder fail to open, so it should
            // appear in the problem list.
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Mailbox, "box", "Kapot"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(Mailbox, "box", "Kapot", "1.msg"), "geen msg");
            Start(showProblemFolders: 1);
            FolderSettings("Inbox", "ADM", "Inkoop", 0, true);
            FolderSettings("Kapot", "ADM", "Inkoop", 0, true);
            Answers.Enqueue("OK");
            Run("click Synchro- niseren");
            Assert.Contains("Er zijn geen te synchroniseren gegevens.", Output.ToString());
            Assert.Contains("De volgende folders konden niet gecontroleerd worden:\r\n  \r\n  box\\Kapot : Cannot open the folder", Output.ToString());
            // Only command 118 may reach King here; no mail batch is sent.
            Assert.Empty(Host.King.Received.Where(m => m.Command != 118));
        }

        [Fact]
        public void KingNotRunningOnlyWarns()
        {
            Start(kingRunning: false);
            FolderSettings("Inbox", "ADM", "Inkoop", 0, true);
            Flag(MailAt("Inbox", 0));
            Answers.Enqueue("OK");
            Run("click Synchro- niseren");
            Assert.Contains("Start King voordat u gaat synchroniseren.", Output.ToString());
            Assert.Empty(Host.King.Received);
        }
    }
}

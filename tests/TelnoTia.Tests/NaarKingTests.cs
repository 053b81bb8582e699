/*
 * These tests drive the host through text commands and check how "Naar King" works from the
 * explorer selection, the context menu and an open inspector. Each test calls Start first, sets a
 * folder's King settings, selects or opens mails by index, then clicks the button. Where a dialog
 * is expected, its answer is queued before the click. The tests then check what King received as
 * command 106, which user properties were written on the mails, the folder's registry values and
 * the dialog text in Output.
 */
using System.Linq;
using Microsoft.Win32;
using Stubs.Office;
using Xunit;

namespace TelnoTia.Tests
{
    /// <summary>"Naar King" on the explorer selection and on an open mail.</summary>
    public class NaarKingTests : HostTest
    {
        [Fact]
        public void SelectionGoesToKingWithAddressProperties()
        {
            Start();
            // The numeric setting 1 comes back as the second field of the first line sent to King.
            FolderSettings("Inbox", "ADM", "Inkoop", 1, false);
            Run("select 0 1");
            Run("click Naar King explorer");
            OutlookMail first = MailAt("Inbox", 0), second = MailAt("Inbox", 1);
            // The expected text has one line per selected mail, and only the first line starts
            // with the administration. With ids A and B it reads
            // "ADM,1,Inkoop,A\r\n1,Inkoop,B\r\n", so later lines carry only the number, the
            // archive type and the entry id.
            Assert.Equal("ADM,1,Inkoop," + first.EntryID + "\r\n1,Inkoop," + second.EntryID + "\r\n", Args(KingGot(106).Single()));
            Assert.Equal("Sync", Prop(first, "In King"));
            Assert.Equal("Jan [jan@klant.nl]", Prop(first, "KingSenderData"));
            Assert.Equal("jan@klant.nl", Prop(first, "KingSenderAdres"));
            // The display list holds two named recipients, each followed by "; ", while the
            // address list below holds three addresses.
            Assert.Equal("Piet [piet@q.nl]; Kees [kees@q.nl]; ", Prop(first, "KingRecipientData"));
            Assert.Equal("piet@q.nl\r\nkees@q.nl\r\nels@q.nl\r\n", Prop(first, "KingRecipientAdres"));
            Assert.Equal("Piet [piet@q.nl]", Prop(second, "KingRecipientData"));
        }

        [Fact]
        public void EmptyFolderSettingsWarnAndSendNothing()
        {
            Start();
            Run("select 0");
            // Queued so the warning about empty folder settings has an answer; without it the
            // dialog would have no reply to take.
            Answers.Enqueue("OK");
            Run("click Naar King context");
            Assert.Contains("eerst de administratie en archiefsoort in te vullen", Output.ToString());
            Assert.Empty(KingGot(106));
            // No "In King" property means no mail was marked when the settings were missing.
            Assert.Null(Prop(MailAt("Inbox", 0), "In King"));
        }

        [Fact]
        public void KingNotRunningMarksMailsAndTurnsFolderSyncOn()
        {
            Start(kingRunning: false);
            FolderSettings("Inbox", "ADM", "Inkoop", 0, false);
            Run("select 0 1");
            Answers.Enqueue("OK");
            Run("click Naar King explorer");
            Assert.Contains("deze map voortaan bij elke synchronisatie laten controleren", Output.ToString());
            Assert.Equal("Sync", Prop(MailAt("Inbox", 1), "In King"));
            // The folder is switched to sync in the registry, so the marked mails can be sent by a
            // later Synchroniseren.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FolderKey("Inbox")))
                Assert.Equal("True", key.GetValue("SyncFolder"));
            Assert.Empty(Host.King.Received);
        }

        [Fact]
        public void MailsAlreadyInKingAreLeftOutWhenNotSentAgain()
        {
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 0, false);
            // Mail 0 is already marked "Ja", so sending it again triggers the question about
            // resending.
            MailAt("Inbox", 0).UserProperties.Add("In King", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText).Value = "Ja";
            Run("select 0 1");
            // Answering "No" keeps mail 0 out of the batch, so only mail 1 is sent and mail 0
            // keeps its "Ja" value.
            Answers.Enqueue("No");
            Run("click Naar King explorer");
            Assert.Contains("Wilt u deze nogmaals naar King sturen?", Output.ToString());
            Assert.Equal("ADM,0,Inkoop," + MailAt("Inbox", 1).EntryID + "\r\n", Args(KingGot(106).Single()));
            Assert.Equal("Ja", Prop(MailAt("Inbox", 0), "In King"));
        }

        [Fact]
        public void BuildMismatchShowsVersionDialogAndSendsNothing()
        {
            // King reports build 201, and the dialog shows that number as the add-in version it
            // needs.
            Start(kingBuild: "201");
            FolderSettings("Inbox", "ADM", "Inkoop", 0, false);
            Run("select 0");
            Answers.Enqueue("OK");
            Run("click Naar King explorer");
            Assert.Contains("de juiste versie (201) van de TelnoTia add-in nodig", Output.ToString());
            Assert.Empty(Host.King.Received);
        }

        [Fact]
        public void InspectorButtonSendsTheOpenMailAndIsEnabledOnlyForAStoredMail()
        {
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 1, false);
            Run("open 1");
            Run("click Naar King inspector");
            Assert.Equal("ADM,1,Inkoop," + MailAt("Inbox", 1).EntryID + "\r\n", Args(KingGot(106).Single()));
            // A new mail has never been saved, so the inspector button is expected to be disabled
            // for it.
            Run("new");
            // Output is cleared so the check below sees only the list printed by "controls".
            Output.GetStringBuilder().Clear();
            Run("controls");
            Assert.Contains("inspector ribbon: Naar King (disabled)", Output.ToString());
        }

        [Fact]
        public void InspectorButtonWithKingNotRunningMarksTheMailAndLeavesWarningsOn()
        {
            Start(kingRunning: false);
            // The last setting is true here, and the test checks that WarningsOff is still false
            // afterwards.
            FolderSettings("Inbox", "ADM", "Inkoop", 0, true);
            Run("open 0");
            Answers.Enqueue("OK");
            Run("click Naar King inspector");
            Assert.Contains("zullen bij de volgende synchronisatie naar King gestuurd worden", Output.ToString());
            Assert.Equal("Sync", Prop(MailAt("Inbox", 0), "In King"));
            Assert.False(WarningsOff);
        }

        [Fact]
        public void NewMailHidesInspectorCommandBarBeforeOutlook2007()
        {
            // With version 11 the inspector shows a command bar, not a ribbon, and after "new" no
            // inspector control is listed at all.
            Start(version: 11);
            Run("open 0");
            Run("controls");
            Assert.Contains("inspector command bar: Naar King", Output.ToString());
            Run("new");
            Output.GetStringBuilder().Clear();
            Run("controls");
            Assert.DoesNotContain("inspector", Output.ToString());
        }
    }
}

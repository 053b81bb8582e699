/*
 * Drives the add-in's folder property page through the host's "props" command and checks both the
 * fields the page shows and the values left under the folder's registry key. Field edits and
 * button presses are queued in Answers before the command runs, and the dialog consumes them in
 * order. Each test starts the host on box\Inbox, optionally seeds stored settings with
 * FolderSettings, then opens the page.
 */
using Microsoft.Win32;
using Xunit;

namespace TelnoTia.Tests
{
    /// <summary>The "King opties" folder property page.</summary>
    public class FolderPageTests : HostTest
    {
        [Fact]
        public void PageLoadsStoredSettingsAndApplySavesChanges()
        {
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 1, true);
            Answers.Enqueue("txtArchiefSoort=Verkoop");
            Answers.Enqueue("cmbRichting=Ontvangen");
            // Apply stores the two edits, and the Cancel that follows only closes the page, so the
            // registry must still hold the applied values afterwards.
            Answers.Enqueue("Apply");
            Answers.Enqueue("Cancel");
            Run("props");
            string shown = Output.ToString();
            Assert.Contains("King opties voor Inbox", shown);
            Assert.Contains("field txtAdmin = ADM", shown);
            // The stored direction 1 appears as Verzonden, and choosing Ontvangen is saved as
            // EmailRichting 0.
            Assert.Contains("field cmbRichting = Verzonden", shown);
            Assert.Contains("field cbSync = True", shown);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FolderKey("Inbox")))
            {
                Assert.Equal("Verkoop", key.GetValue("ArchiefSoort"));
                Assert.Equal(0, key.GetValue("EmailRichting"));
                Assert.Equal("True", key.GetValue("SyncFolder"));
            }
        }

        [Fact]
        public void CancelAfterEditingKeepsStoredSettings()
        {
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 1, true);
            Answers.Enqueue("txtArchiefSoort=Verkoop");
            Answers.Enqueue("Cancel");
            Run("props");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FolderKey("Inbox")))
                Assert.Equal("Inkoop", key.GetValue("ArchiefSoort"));
        }

        [Fact]
        public void ApplyWithoutAdministrationStoresSyncOff()
        {
            Start();
            Answers.Enqueue("cbSync=True");
            Answers.Enqueue("OK");
            Run("props");
            // With nothing stored the administration field is empty and the direction combo starts
            // blank; ticking cbSync still stores SyncFolder as False because no administration is
            // set.
            Assert.Contains("field txtAdmin = " + System.Environment.NewLine, Output.ToString());
            Assert.Contains("field cmbRichting =   (", Output.ToString());
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FolderKey("Inbox")))
            {
                Assert.Equal("", key.GetValue("Admin"));
                Assert.Equal("False", key.GetValue("SyncFolder"));
            }
        }
    }
}

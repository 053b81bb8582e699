/*
 * Checks that registration writes and removes the add-in's Outlook key, that loading reads King's
 * install keys into the add-in's build numbers and data path and shows the controls for the
 * Outlook version, and that shutdown stops sent items from reaching King.
 */
using System.Linq;
using AddinExpress.MSO;
using Microsoft.Win32;
using Xunit;

namespace TelnoTia.Tests
{
    /// <summary>Register, load, initialize, startup and shutdown.</summary>
    public class LoadTests : HostTest
    {
        const string Key = @"Software\Microsoft\Office\Outlook\Addins\TelnoTia.AddinModule";

        [Fact]
        public void RegisterWritesOutlookKeyAndUnregisterRemovesIt()
        {
            Assert.Equal(new[] { "registered TelnoTia.AddinModule" }, OutlookHost.Host.Register(true, null).ToArray());
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Key))
            {
                Assert.Equal("TelnoTia", key.GetValue("FriendlyName"));
                Assert.Equal(3, key.GetValue("LoadBehavior"));
            }
            OutlookHost.Host.Register(false, null).ToList();
            Assert.Null(Registry.LocalMachine.OpenSubKey(Key));
        }

        [Theory]
        [InlineData(16, 1, "explorer ribbon: Test - Uit King")]
        [InlineData(12, 0, "explorer command bar: Naar King")]
        public void InitializeReadsInstallKeysAndShowsTestButtonsOnlyInTestMode(int version, int test, string shown)
        {
            Start(version, test);
            Assert.Contains("loaded add-in TelnoTia.AddinModule (TelnoTia) in Outlook " + version, Output.ToString());
            Assert.Equal("200", AddinModule.addinBuildNr);
            Assert.Equal("200", AddinModule.kingBuildNr);
            Assert.Equal(DataPath, ((AddinModule)Host.Addins.Single()).kingAppDataPath);
            Output.GetStringBuilder().Clear();
            Run("controls");
            Assert.Contains(shown, Output.ToString());
            Assert.Equal(test == 1, Output.ToString().Contains("Test - Uit King"));
        }

        [Fact]
        public void ShutdownDisconnectsSentItems()
        {
            Start();
            // Opens a reply draft through command 110; once the host has quit, sending it must
            // give King no 108 message.
            Run("king 110,0," + MailAt("Inbox", 1).EntryID + ",,1,ADM,Inkoop,K1,x");
            Host.Quit();
            Run("send");
            Assert.Empty(KingGot(108));
        }
    }
}

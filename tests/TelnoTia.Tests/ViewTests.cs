/*
 * These tests cover two buttons. "Toon King kolom" adds or removes an "In King" column in the
 * current folder's view XML and keeps the button's pressed state in step with that view. "Test -
 * Uit King" strips King's user properties from the selected mails.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Stubs.Office;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TelnoTia.Tests
{
    /// <summary>"Toon King kolom" and "Test - Uit King".</summary>
    public class ViewTests : HostTest
    {
        /// <summary>
        /// Counts "In King" headings in the saved view XML; a view that was never saved counts as
        /// 0.
        /// </summary>
        int KingColumns() { return Regex.Matches(Folder("Inbox").View.SavedXML ?? "", "<heading>In King</heading>").Count; }

        [Fact]
        public void ToggleAddsThenRemovesTheKingColumn()
        {
            Start();
            OutlookView view = Folder("Inbox").View;
            string original = view.XML;
            Run("click Toon King kolom context");
            Assert.Equal(1, KingColumns());
            // The new column is expected right after the Size column and before orderby. It is 48
            // wide and centered.
            Assert.Contains("<heading>Size</heading><prop>http://schemas.microsoft.com/mapi/id/{00020328-0000-0000-C000-000000000046}/8ff00003</prop><type>i4</type><width>30</width></column><column><heading>In King</heading>" +
                "<prop>http://schemas.microsoft.com/mapi/string/{00020329-0000-0000-C000-000000000046}/In%20King</prop><type>string</type><width>48</width>" +
                "<style>padding-left:3px;;text-align:center</style></column><orderby>", view.XML);
            Run("menu");
            Assert.Contains("context menu: Toon King kolom (pressed)", Output.ToString());
            Run("click Toon King kolom context");
            Assert.Equal(0, KingColumns());
            // The XML declaration is removed before comparing, so only the view body must match
            // its first state.
            Assert.Equal(Regex.Replace(original, @"<\?xml[^>]*>\s*", ""), Regex.Replace(view.XML, @"<\?xml[^>]*>\s*", ""));
            Assert.False(Host.App.Controls.First(c => c.Caption() == "Toon King kolom").Pressed());
        }

        [Fact]
        public void MenuOpeningTakesStateFromTheView()
        {
            Start();
            Run("click Toon King kolom context");
            // The box folder's view has no King column, so opening the menu there must show the
            // button as not pressed.
            Run("folder box");
            Run("menu");
            Assert.False(Host.App.Controls.First(c => c.Caption() == "Toon King kolom").Pressed());
        }

        [Fact]
        public void UitKingRemovesOnlyKingProperties()
        {
            Start(test: 1);
            FolderSettings("Inbox", "ADM", "Inkoop", 0, false);
            Run("select 0 1");
            Run("click Naar King explorer");
            OutlookMail mail = MailAt("Inbox", 0);
            // KingSyncParams is a King property, while "Eigen" belongs to no King feature and must
            // survive the removal.
            mail.UserProperties.Add("KingSyncParams", Outlook.OlUserPropertyType.olText).Value = "1,ADM";
            mail.UserProperties.Add("Eigen", Outlook.OlUserPropertyType.olText).Value = "blijft";
            Run("click Test - Uit King explorer");
            Assert.Equal(new[] { "Eigen" }, mail.UserProperties.List.Select(p => p.Name));
            // Mail 1 had only the properties written by Naar King, so none remain.
            Assert.Empty(MailAt("Inbox", 1).UserProperties.List);
        }
    }
}

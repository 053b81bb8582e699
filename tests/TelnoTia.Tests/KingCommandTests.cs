using System.IO;
using System.Linq;
using MsgKit;
using Stubs.Office;
using Xunit;

namespace TelnoTia.Tests
{
    /// <summary>King's commands to the receiver window, and the error log.</summary>
    public class KingCommandTests : HostTest
    {
        string Out(string name) { return Path.Combine(Mailbox, name); }

        [Fact]
        public void PingAnswersPong()
        {
            Start();
            Assert.Equal(7179, Host.King.SendCommand(118, ""));
        }

        [Fact]
        public void SaveAsMsgWritesTheMailAndAnswers101()
        {
            Start();
            // Fields are entry ID, a source .msg file used when the entry ID is empty, the target
            // path and the tag.
            Host.King.SendCommand(100, MailAt("Inbox", 0).EntryID + ",," + Out("a.msg") + ",77");
            Assert.Equal(Out("a.msg") + ",77", Args(KingGot(101).Single()));
            using (var saved = new MsgReader.Outlook.Storage.Message(Out("a.msg")))
            {
                Assert.Equal("Offerte", saved.Subject);
                Assert.Equal(3, saved.Recipients.Count);
            }
            // The target folder does not exist, so saving fails; the answer then has an empty path
            // but still carries the tag.
            Host.King.SendCommand(100, "," + Out("a.msg") + "," + Out("missing/b.msg") + ",78");
            Assert.Equal(",78", Args(KingGot(101)[1]));
        }

        [Fact]
        public void SaveAsMhtmlWritesTheBodyAndAnswers103()
        {
            Start();
            Host.King.SendCommand(102, MailAt("Inbox", 1).EntryID + ",," + Out("a.mht") + ",77");
            Assert.Contains("Body of Factuur", File.ReadAllText(Out("a.mht")));
            Assert.Equal(Out("a.mht") + ",77", Args(KingGot(103).Single()));
        }

        [Fact]
        public void SaveAttachmentsWritesEachFileAndAnswers113()
        {
            File.WriteAllText(Out("bijlage.txt"), "inhoud");
            using (var email = new Email(new Sender("jan@klant.nl", "Jan"), "Met bijlage"))
            {
                email.Attachments.Add(Out("bijlage.txt"));
                email.Save(Out("met.msg"));
            }
            Start();
            // Attachments are saved under their own names into the folder given with a trailing
            // slash, and the answer starts with the third field and the tag.
            Host.King.SendCommand(112, Out("met.msg") + "," + Out("att") + "/,open.txt,77");
            Assert.Equal("inhoud", File.ReadAllText(Out("att/bijlage.txt")));
            Assert.Equal("open.txt,77,1,", Args(KingGot(113).Single()));
        }

        [Fact]
        public void DropRequestAnswers105WithTheSelection()
        {
            Start();
            FolderSettings("Inbox", "ADM", "Inkoop", 1, false);
            Run("select 1");
            Host.King.SendCommand(104, "DRAG7");
            // "select 1" selects the second mail; the answer joins the request ID, the folder's
            // direction and archive type, and that mail's entry ID ended by CRLF.
            Assert.Equal("DRAG7,1,Inkoop," + MailAt("Inbox", 1).EntryID + "\r\n", Args(KingGot(105).Single()));
            Assert.Equal("Sync", Prop(MailAt("Inbox", 1), "In King"));
        }

        [Theory]
        [InlineData(0, "RE: Offerte", "jan@klant.nl")]
        [InlineData(1, "RE: Offerte", "jan@klant.nl;piet@q.nl;kees@q.nl;els@q.nl")]
        [InlineData(2, "FW: Offerte", "")]
        public void MailActionOpensANewMailWithSyncParameters(int action, string subject, string recipients)
        {
            Start();
            string id = MailAt("Inbox", 0).EntryID;
            // After action and entry ID come an empty .msg path and the sync parameters, which end
            // up on the new mail as KingSyncParams.
            Host.King.SendCommand(110, action + "," + id + ",,1,ADM,Inkoop,K9,x");
            var mail = (OutlookMail)Host.App.Inspector.Item;
            Assert.Equal(subject, mail.Subject);
            Assert.Equal(recipients, string.Join(";", mail.Recipients.Select(r => r.Address)));
            Assert.Equal("1,ADM,Inkoop,K9,x", Prop(mail, "KingSyncParams"));
            Assert.NotNull(Host.App.NameSpace.FindItem(mail.EntryID));
            Assert.Equal(id + ",1,", Args(KingGot(111).Single()));
        }

        [Fact]
        public void MailActionFromMsgFileWithCommaAnswersWithTheNameAsSent()
        {
            Mail("../offerte, klant.msg", "Offerte", "jan@klant.nl", "Jan", "piet@q.nl|Piet");
            Start();
            // The file on disk has a comma in its name; it is sent with a pipe in its place since
            // commas split the arguments, and the answer repeats the name as sent.
            string sent = Out("offerte| klant.msg");
            Host.King.SendCommand(110, "0,," + sent + ",1,ADM,Inkoop,K9,x");
            Assert.Equal("RE: Offerte", ((OutlookMail)Host.App.Inspector.Item).Subject);
            Assert.Equal(sent + ",1,", Args(KingGot(111).Single()));
        }

        [Fact]
        public void SecurityWarningsFollowCommands114And115()
        {
            Start();
            Host.King.SendCommand(115, "");
            Assert.True(WarningsOff);
            Host.King.SendCommand(114, "");
            Assert.False(WarningsOff);
        }

        [Fact]
        public void MessagesWithoutGuidOrOutOfRangeAreIgnored()
        {
            Start();
            // Without the GUID prefix, or with a first argument outside the accepted range (119
            // and 99 here), the receiver returns 0 and acts on nothing.
            Assert.Equal(0, Host.King.Send(118, 118, "geen guid," + new string('x', 40)));
            Assert.Equal(0, Host.King.Send(119, 118, Stubs.King.King.Guid + ","));
            Host.King.Send(99, 100, Stubs.King.King.Guid + "," + MailAt("Inbox", 0).EntryID + ",," + Out("a.msg") + ",77");
            Assert.False(File.Exists(Out("a.msg")));
            Assert.Empty(Host.King.Received);
        }

        [Fact]
        public void SessionFailureIsLoggedAndShown()
        {
            Start();
            Run("logoff");
            Answers.Enqueue("OK");
            Host.King.SendCommand(100, MailAt("Inbox", 0).EntryID + ",," + Out("a.msg") + ",77");
            Assert.Contains("Message: MAPIOBJECT is no MAPI session", File.ReadAllText(Path.Combine(DataPath, "AddinFout.log")));
            Assert.Contains("Fout bij aansturing add-in [Session]", Output.ToString());
            Assert.Empty(KingGot(101));
        }
    }
}

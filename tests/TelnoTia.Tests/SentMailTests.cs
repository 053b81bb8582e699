/*
 * These tests check that a mail sent as a King reply reaches King. King first stores parameters
 * for a mail's entry id with command 110. Sending a mail then returns them as command 108, with
 * the entry id of the copy in Sent Items added on the end.
 */
using System.Linq;
using Stubs.Office;
using Xunit;

namespace TelnoTia.Tests
{
    /// <summary>A mail sent from a King reply reaches King.</summary>
    public class SentMailTests : HostTest
    {
        [Fact]
        public void SentReplyGoesToKingWithItsParameters()
        {
            Start();
            // Fields are 0, entry id, empty, 0, ADM, Verkoop, K1, x. The expected 108 arguments
            // drop the first three and add the copy's id: "0,ADM,Verkoop,K1,x,<copy id>".
            Host.King.SendCommand(110, "0," + MailAt("Inbox", 1).EntryID + ",,0,ADM,Verkoop,K1,x");
            Run("send");
            OutlookMail copy = (OutlookMail)Host.App.NameSpace.SentMail.Items.List.Single();
            Assert.Equal("0,ADM,Verkoop,K1,x," + copy.EntryID, Args(KingGot(108).Single()));
            // The parameters are not kept on the sent copy, but King's sender and recipient data
            // are.
            Assert.Null(Prop(copy, "KingSyncParams"));
            Assert.Equal("Sync", Prop(copy, "In King"));
            Assert.Equal("Ans [ans@bouw.nl]", Prop(copy, "KingRecipientData"));
            Assert.Equal(Host.App.NameSpace.UserName + " [" + Host.App.NameSpace.UserAddress + "]", Prop(copy, "KingSenderData"));
        }

        [Fact]
        public void MailWithoutParametersGivesKingNothing()
        {
            Start();
            Run("new Gewoon");
            Run("send");
            Assert.Single(Host.App.NameSpace.SentMail.Items.List);
            Assert.Empty(KingGot(108));
        }

        [Fact]
        public void EachStoredEntryIsUsedOnce()
        {
            Start();
            string id = MailAt("Inbox", 1).EntryID;
            // Two parameter sets are stored for the same entry id, and each send uses up one of
            // them.
            Host.King.SendCommand(110, "0," + id + ",,0,ADM,Verkoop,K1,x");
            Host.King.SendCommand(110, "0," + id + ",,0,ADM,Verkoop,K2,x");
            Run("send");
            Run("folder box\\Drafts");
            Run("open 0");
            Run("send");
            // The first send takes K2, the set stored last, and the later send of the Drafts mail
            // takes K1.
            Assert.Equal(new[] { "K2", "K1" }, KingGot(108).Select(m => Args(m).Split(',')[3]));
        }
    }
}

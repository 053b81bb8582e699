// Stand-in for the Redemption library: RDO objects over the Outlook stand-in's store that MAPIOBJECT
// hands over. GetMessageFromID is the Outlook mail itself (one message, two views); .msg files are read
// with MsgReader and written with MsgKit; olMHTMLNoHeaders writes the body as MHTML.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using Stubs.Office;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    public static class RedemptionLoader
    {
        /// <summary>
        /// Neither location is read in this stub, and new_RDOSession always builds an in-process
        /// session; the real RedemptionLoader loads the Redemption DLL from these paths.
        /// </summary>
        public static string DllLocation32Bit { get; set; }
        public static string DllLocation64Bit { get; set; }

        public static RDOSession new_RDOSession() { return new RDOSessionClass(); }
    }

    class RDOSessionClass : RDOSession
    {
        OutlookNameSpace store;

        public object MAPIOBJECT
        {
            get { return store; }
            set { store = value as OutlookNameSpace ?? throw new COMException("MAPIOBJECT is no MAPI session", unchecked((int)0x80070057)); }
        }

        public RDOMail GetMessageFromID(string EntryIDMessage, object EntryIDStore, object Flags)
        {
            if (store.FindItem(EntryIDMessage) is OutlookMail mail)
                return new RDOMailClass(mail);
            throw new COMException("Error in IMAPISession.OpenEntry: MAPI_E_NOT_FOUND", unchecked((int)0x8004010F));
        }

        /// <summary>
        /// CreateNew is ignored: Redemption creates a new empty .msg file when it is true, but this
        /// stub only reads an existing file and throws when it holds no mail.
        /// </summary>
        public RDOMail GetMessageFromMsgFile(string FileName, bool CreateNew = false)
        {
            if (OutlookMail.FromMsgFile(FileName, store) is OutlookMail mail)
                return new RDOMailClass(mail);
            throw new COMException("Not a mail: " + FileName);
        }
    }

    class RDOMailClass : RDOMail
    {
        readonly OutlookMail mail;

        public RDOMailClass(OutlookMail mail) { this.mail = mail; }

        public void Save() { mail.Save(); }
        public string EntryID { get { return mail.EntryID; } }
        public string SenderEmailAddress { get { return mail.SenderEmailAddress; } set { mail.SenderEmailAddress = value; } }
        public string SenderEmailType { get { return mail.SenderEmailType; } set { mail.SenderEmailType = value; } }
        public string SenderName { get { return mail.SenderName; } set { mail.SenderName = value; } }
        public string SentOnBehalfOfName { get { return mail.SentOnBehalfOfName; } set { mail.SentOnBehalfOfName = value; } }
        public string SentOnBehalfOfEmailAddress { get { return mail.SentOnBehalfOfEmailAddress; } set { mail.SentOnBehalfOfEmailAddress = value; } }
        public RDOAttachments Attachments { get { return new RDOAttachmentsClass(mail); } }
        public RDORecipients Recipients { get { return new RDORecipientsClass(mail); } set { throw new NotSupportedException(); } }
        public RDOAccount Account { get; set; }
        public RDOUserProperties UserProperties { get { return new RDOUserPropertiesClass(mail.UserProperties); } }

        public RDOAddressEntry Sender
        {
            get { return string.IsNullOrEmpty(mail.SenderName + mail.SenderEmailAddress) ? null : new RDOAddressEntryClass(mail.SenderName, mail.SenderEmailType, mail.SenderSmtpAddress); }
            set { throw new NotSupportedException(); }
        }

        public void SaveAs(string Path, object Type)
        {
            switch ((rdoSaveAsType)Convert.ToInt32(Type))
            {
                case rdoSaveAsType.olMSG:
                    MsgWriter.Write(mail, Path);
                    break;
                case rdoSaveAsType.olMHTMLNoHeaders:
                    File.WriteAllText(Path, Mhtml(), Encoding.UTF8);
                    break;
                // Only olMSG and olMHTMLNoHeaders are written here and every other rdoSaveAsType
                // throws NotSupportedException, while Redemption also saves formats such as text,
                // RTF and HTML.
                default:
                    throw new NotSupportedException("SaveAs type " + Type);
            }
        }

        string Mhtml()
        {
            string html = mail.HTMLBody ?? "<html><body><pre>" + WebUtility.HtmlEncode(mail.Body) + "</pre></body></html>";
            return "MIME-Version: 1.0\r\nContent-Type: multipart/related; boundary=\"----=_NextPart_000\"; type=\"text/html\"\r\n\r\n" +
                   "------=_NextPart_000\r\nContent-Type: text/html; charset=\"utf-8\"\r\nContent-Transfer-Encoding: 8bit\r\n\r\n" +
                   html + "\r\n------=_NextPart_000--\r\n";
        }

        public RDOMail Reply() { return Respond("RE: ", false, false); }
        public RDOMail ReplyAll() { return Respond("RE: ", true, false); }
        public RDOMail Forward() { return Respond("FW: ", false, true); }

        /// <summary>A new unsaved draft, addressed as Outlook addresses a reply, reply all or forward.</summary>
        RDOMail Respond(string prefix, bool all, bool forward)
        {
            OutlookNameSpace ns = mail.NameSpace;
            var draft = new OutlookMail
            {
                NameSpace = ns,
                Subject = prefix + mail.Subject,
                Body = "\r\n\r\n-----Original Message-----\r\nFrom: " + mail.SenderName + "\r\nSent: " + mail.SentOn +
                       "\r\nTo: " + mail.To + "\r\nSubject: " + mail.Subject + "\r\n\r\n" + mail.Body
            };
            if (forward)
                draft.Attachments.AddRange(mail.Attachments);
            else
            {
                string from = mail.SentOnBehalfOfEmailAddress ?? mail.SenderEmailAddress;
                draft.Recipients.Add(new OutlookRecipient { Name = mail.SentOnBehalfOfName, Address = from, SmtpAddress = from });
                if (all)
                    draft.Recipients.AddRange(mail.Recipients.Where(r => r.Type != Outlook.OlMailRecipientType.olBCC
                        && !string.Equals(r.SmtpAddress, ns.UserAddress, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(r.SmtpAddress, from, StringComparison.OrdinalIgnoreCase)));
            }
            return new RDOMailClass(draft);
        }
    }

    class RDOAttachmentsClass : RDOAttachments
    {
        readonly OutlookMail mail;
        public RDOAttachmentsClass(OutlookMail mail) { this.mail = mail; }
        public int Count { get { return mail.Attachments.Count; } }
        public RDOAttachment Item(object Index) { return new RDOAttachmentClass(mail.Attachments[Convert.ToInt32(Index) - 1]); }
    }

    class RDOAttachmentClass : RDOAttachment
    {
        readonly OutlookAttachment attachment;
        public RDOAttachmentClass(OutlookAttachment attachment) { this.attachment = attachment; }
        public string FileName { get { return attachment.FileName; } }
        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, attachment.Data); }
    }

    class RDORecipientsClass : RDORecipients
    {
        readonly OutlookMail mail;
        public RDORecipientsClass(OutlookMail mail) { this.mail = mail; }
        public int Count { get { return mail.Recipients.Count; } }
        public RDORecipient Item(object Index) { return new RDORecipientClass(mail.Recipients[Convert.ToInt32(Index) - 1]); }
    }

    class RDORecipientClass : RDORecipient
    {
        readonly OutlookRecipient recipient;
        public RDORecipientClass(OutlookRecipient recipient) { this.recipient = recipient; }
        public string Address { get { return recipient.Address; } }
        public string Name { get { return recipient.Name; } }
        public int Type { get { return (int)recipient.Type; } }

        /// <summary>Only a resolved recipient, one with an address, has an address entry.</summary>
        public RDOAddressEntry AddressEntry
        {
            get { return string.IsNullOrEmpty(recipient.Address) ? null : new RDOAddressEntryClass(recipient.Name, recipient.AddressType, recipient.SmtpAddress); }
        }
    }

    class RDOAddressEntryClass : RDOAddressEntry
    {
        public RDOAddressEntryClass(string name, string type, string smtpAddress)
        {
            Name = name;
            Type = type;
            SMTPAddress = smtpAddress;
        }

        public string Name { get; }
        public string Type { get; }
        public string SMTPAddress { get; }
    }

    class RDOUserPropertiesClass : RDOUserProperties
    {
        readonly OutlookUserProperties properties;
        public RDOUserPropertiesClass(OutlookUserProperties properties) { this.properties = properties; }

        public RDOUserProperty Add(string Name, rdoUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            // Type, AddToFolderFields and DisplayFormat are ignored and every property is created
            // as olText, whereas Redemption creates the property with the type asked for.
            return new RDOUserPropertyClass((Outlook.UserProperty)properties.Add(Name, Outlook.OlUserPropertyType.olText));
        }

        public IEnumerator GetEnumerator()
        {
            return properties.List.Select(p => (object)new RDOUserPropertyClass(p)).ToList().GetEnumerator();
        }
    }

    class RDOUserPropertyClass : RDOUserProperty
    {
        readonly Outlook.UserProperty property;
        public RDOUserPropertyClass(Outlook.UserProperty property) { this.property = property; }
        public object Value { get { return property.Value; } set { property.Value = value; } }
    }
}

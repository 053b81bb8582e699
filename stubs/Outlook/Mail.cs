// Stand-in for Outlook's MailItem: the mail's fields as MAPI holds them, read from a .msg file with
// MsgReader. Redemption's stand-in shows the same object (one message, two views).
using System;
using System.Collections.Generic;
using System.Linq;
using MsgReader.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Stubs.Office
{
    public class OutlookRecipient
    {
        public string Name;
        public string Address;
        public string AddressType = "SMTP";
        public string SmtpAddress;
        public Outlook.OlMailRecipientType Type = Outlook.OlMailRecipientType.olTo;
    }

    public class OutlookAttachment
    {
        public string FileName;
        public byte[] Data;
    }

    public class OutlookMail : OutlookItem, Outlook.MailItem
    {
        public string Body { get; set; }
        public string HTMLBody;
        public string SenderName { get; set; }
        public string SenderEmailAddress;
        public string SenderEmailType;
        public string SenderSmtpAddress;
        public string SentOnBehalfOfName;
        public string SentOnBehalfOfEmailAddress;
        /// <summary>Outlook's "none" date for a mail that was never sent.</summary>
        public DateTime SentOn { get; set; } = new DateTime(4501, 1, 1);
        public List<OutlookRecipient> Recipients = new List<OutlookRecipient>();
        public List<OutlookAttachment> Attachments = new List<OutlookAttachment>();

        public OutlookMail() { Class = Outlook.OlObjectClass.olMail; }

        public object Parent { get { return Folder; } }

        /// <summary>The display names of the To recipients, as Outlook's To field.</summary>
        public string To
        {
            get { return string.Join("; ", Recipients.Where(r => r.Type == Outlook.OlMailRecipientType.olTo).Select(r => r.Name)); }
        }

        Outlook.UserProperties Outlook._MailItem.UserProperties { get { return UserProperties; } }

        /// <summary>
        /// Modal is ignored: the mail opens through the application's single inspector and the call
        /// returns at once, whereas Outlook with Modal true waits until the window is closed.
        /// </summary>
        public void Display(object Modal) { NameSpace.Application.Display(this); }

        /// <summary>Reads a .msg file; an item that is no mail keeps only its class and subject.</summary>
        public static OutlookItem FromMsgFile(string file, OutlookNameSpace ns)
        {
            using (var msg = new Storage.Message(file))
            {
                // Only appointments are told apart; any other .msg, such as a contact or a task,
                // is read as a mail here, where Outlook gives each class its own item type.
                if (msg.Type.ToString().StartsWith("Appointment"))
                    return new OutlookItem { NameSpace = ns, Class = Outlook.OlObjectClass.olAppointment, Subject = msg.Subject };
                var mail = new OutlookMail { NameSpace = ns, Subject = msg.Subject ?? "", Body = msg.BodyText ?? "", HTMLBody = msg.BodyHtml };
                mail.SenderEmailType = msg.GetMapiProperty("0C1E") as string ?? "SMTP";
                mail.SenderName = msg.GetMapiProperty("0C1A") as string ?? msg.Sender?.DisplayName ?? "";
                mail.SenderEmailAddress = msg.GetMapiProperty("0C1F") as string ?? msg.Sender?.Email ?? "";
                mail.SenderSmtpAddress = msg.GetMapiProperty("5D01") as string ?? (mail.SenderEmailType == "EX" ? "" : mail.SenderEmailAddress);
                mail.SentOnBehalfOfName = msg.GetMapiProperty("0042") as string ?? mail.SenderName;
                mail.SentOnBehalfOfEmailAddress = msg.GetMapiProperty("0065") as string ?? mail.SenderEmailAddress;
                if (msg.SentOn.HasValue)
                    mail.SentOn = msg.SentOn.Value.LocalDateTime;
                foreach (Storage.Recipient r in msg.Recipients)
                {
                    string type = r.AddressType ?? "SMTP";
                    mail.Recipients.Add(new OutlookRecipient
                    {
                        Name = r.DisplayName ?? r.Email,
                        Address = r.Email,
                        AddressType = type,
                        SmtpAddress = r.GetMapiProperty("39FE") as string ?? r.Email,
                        Type = r.Type == RecipientType.Cc ? Outlook.OlMailRecipientType.olCC
                             : r.Type == RecipientType.Bcc ? Outlook.OlMailRecipientType.olBCC : Outlook.OlMailRecipientType.olTo
                    });
                }
                foreach (object a in msg.Attachments)
                    if (a is Storage.Attachment att)
                        mail.Attachments.Add(new OutlookAttachment { FileName = att.FileName, Data = att.Data });
                return mail;
            }
        }
    }
}

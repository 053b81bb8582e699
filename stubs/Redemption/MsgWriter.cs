// Part of the Redemption stand-in: writes a mail as a .msg file with MsgKit.
using System;
using System.IO;
using MsgKit;
using MsgKit.Enums;
using Stubs.Office;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Redemption
{
    static class MsgWriter
    {
        /// <summary>
        /// Real Redemption saves every MAPI property to the .msg file; this writes only sender,
        /// recipients, subject, bodies, sent time and attachments, so user properties are lost.
        /// </summary>
        public static void Write(OutlookMail mail, string path)
        {
            string temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(temp);
            try
            {
                using (var email = new Email(
                    new Sender(mail.SenderEmailAddress ?? "", mail.SenderName ?? "", Type(mail.SenderEmailType)),
                    new Representing(mail.SentOnBehalfOfEmailAddress ?? "", mail.SentOnBehalfOfName ?? "", Type(mail.SenderEmailType)),
                    mail.Subject ?? ""))
                {
                    foreach (OutlookRecipient r in mail.Recipients)
                        email.Recipients.AddRecipient(r.Address, r.Name, Type(r.AddressType),
                            r.Type == Outlook.OlMailRecipientType.olCC ? RecipientType.Cc : r.Type == Outlook.OlMailRecipientType.olBCC ? RecipientType.Bcc : RecipientType.To);
                    email.BodyText = mail.Body;
                    email.BodyHtml = mail.HTMLBody;
                    if (mail.SentOn.Year < 4501)
                        email.SentOn = mail.SentOn.ToUniversalTime();
                    foreach (OutlookAttachment a in mail.Attachments)
                    {
                        string file = Path.Combine(temp, a.FileName);
                        File.WriteAllBytes(file, a.Data);
                        email.Attachments.Add(file);
                    }
                    email.Save(path);
                }
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        static AddressType Type(string type)
        {
            return type == "EX" ? AddressType.Ex : AddressType.Smtp;
        }
    }
}

/*
 * Keeps a list of mails with their King sync parameters, and looks an entry up later by matching
 * body and subject against an Outlook mail item. A successful lookup removes the entry, so each
 * entry can be matched at most once.
 */
using System.Collections.Generic;

namespace TelnoTia
{
    public class SentItemHelper
    {
        public struct SentItemStruct
        {
            public string Body;
            public string Subject;
            public string KingSyncParams;
        }
        public List<SentItemStruct> ListSent = new List<SentItemStruct>();

        public void addMail(string subject, string body, string syncParams)
        {
            SentItemStruct Mailitem = new SentItemStruct();
            Mailitem.Body = body;
            Mailitem.Subject = subject;
            Mailitem.KingSyncParams = syncParams;
            ListSent.Add(Mailitem);
        }

        /// <summary>
        /// Scans in insertion order and takes the first entry whose body and subject both match
        /// exactly. Duplicates are therefore used oldest first. Removing the entry inside the
        /// foreach is allowed only because the method returns right away.
        /// </summary>
        public bool getKingSyncParams(Microsoft.Office.Interop.Outlook._MailItem aMail, ref string syncParams)
        {
                foreach (SentItemStruct sentItem in ListSent)
                {
                    if ((sentItem.Body == aMail.Body) && (sentItem.Subject == aMail.Subject))
                    {
                        syncParams = sentItem.KingSyncParams;
                        ListSent.Remove(sentItem);
                        return true;
                    }
                }
            return false;
        }


    }
}

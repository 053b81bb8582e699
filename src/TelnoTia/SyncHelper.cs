/*
 * Walks every Outlook folder tree, collects the e-mails marked for sync in folders whose stored
 * settings have sync switched on, and sends them per administration to the other process. Items
 * are grouped by administration name: each group is a list whose element 0 is the name and whose
 * other elements describe one mail each. Folders that throw are recorded in probleemFolders and
 * skipped, so the walk goes on. After the walk, empty groups are dropped and each remaining group
 * is sent as one copy-data message; the last one is marked as final. COM objects are released as
 * soon as each is used.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Redemption;
using System.Security.AccessControl;
using AddinExpress.MSO;
using System.Security;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Security.Permissions;
using Microsoft.VisualBasic;

namespace TelnoTia
{
    public class SyncHelper
    {

        private AddinModule AddIn = null;
        private Outlook.NameSpace ns = null;
        /// <summary>
        /// Each inner list starts with the administration name; its other entries have the form
        /// "direction,archive type,EntryID". The field is not cleared between doSync calls.
        /// </summary>
        private List<List<string>> admins = new List<List<string>>();

        public SyncHelper(AddinExpress.MSO.ADXAddinModule module)
        {
            AddIn = module as AddinModule;
        }

		/// <summary>
		/// Returns false only when an exception escapes the folder walk or the sending, in which
		/// case syncSummary is replaced by the exception message. Each group sent adds one line to
		/// syncSummary.
		/// </summary>
		public bool doSync(ref string syncSummary, ref string probleemFolders)
        {
			bool excThrown = false;
            ns = AddIn.OutlookApp.Session;
            try
            {
            Outlook.Folders folders = ns.Folders;
            try
            {
                foreach (Outlook.MAPIFolder folder in folders)
                {
                    try
                    {
                        loopFolders("", folder, ref probleemFolders);
                    }
                    finally
                    {
                        if (folder != null) Marshal.ReleaseComObject(folder);
                    }
                }
            }
            finally
            {
                if (folders != null) Marshal.ReleaseComObject(folders);
            }

            // The loop runs backwards so that RemoveAt does not shift entries that have not been
            // checked yet. A count of 1 means the group holds only its name and no mails.
            for (int i = admins.Count - 1; i >= 0; i--)
            {
                if (admins[i].Count <= 1)
                    admins.RemoveAt(i);
            }

            foreach (List<string> admsList in admins)
            {
                String metadata = "";
                String administratie = admsList[0];
                // The name is removed so that only mail entries remain to be counted and joined.
                admsList.RemoveAt(0);

                var sb = new StringBuilder();
                // For example, a group with the name ADM and two mails adds "ADM: 2 e-mails."
                // followed by a line break.
                syncSummary += administratie + ": " + Convert.ToString(admsList.Count) + " e-mails." + '\r' + '\n';
                foreach (var item in admsList)
                {
                    sb.AppendLine(item);
                }
                // The result is the name, then a comma, then one mail entry per line, each line
                // ending in a line break.
                metadata = administratie + "," + sb.ToString();

                // Events are disabled before every send, not just once.
                AddIn.disableOOMS();
                // The last administration is sent with olcSyncFinal and all others with olcSync.
                if (admins.IndexOf(admsList) == admins.Count - 1)
                    AddIn.msg.sendCopyDataMessage(AddinModule.olcSyncFinal, metadata, 0);
                else
                    AddIn.msg.sendCopyDataMessage(AddinModule.olcSync, metadata, 0);
                
            }
            }
            catch (Exception e) 
            {
                // Logging also shows the error dialog through ExceptionHelper.
                ExceptionHelper.logException(AddIn.kingAppDataPath, "SyncFolders", e);
				excThrown = true;
            
                syncSummary = e.Message;
            }
            finally
            { if (ns != null) Marshal.ReleaseComObject(ns); }
			
			return !excThrown;
        }


        /// <summary>
        /// Builds a backslash-separated path from the store name down, for use in error text. Any
        /// exception in a folder or its subtree is recorded here and stops the walk only for that
        /// branch.
        /// </summary>
        private void loopFolders(string path, Outlook.MAPIFolder folder, ref string probleemFolders)
        {
            String admin = "";
            String archSoort = "";
            Int32 emailInUit = -1;
            bool sync = false;
            try
            {
                if (path == "")
                    path = folder.Name;
                else
                    path = path + "\\" + folder.Name;


                List<string> adminList = null;

				// Mails are collected only when stored settings exist for the folder and their
				// sync flag is set.
				if (RegHelper.readFolder(folder.EntryID, ref admin, ref archSoort, ref emailInUit, ref sync))
				{ if (sync)
				  {
				foreach (var lst in admins)
				{
					// Administration names are matched case-insensitively, so "adm" and "ADM"
					// share one group, and the group keeps the spelling seen first.
					if (lst[0].ToUpper() == admin.ToUpper())
					{
						adminList = lst;
						break;
					}
				}
				if (adminList == null)
				{
					adminList = new List<string>();
					adminList.Add(admin);
					admins.Add(adminList);
				}
                   findSyncItemsFilter(folder, adminList, archSoort, emailInUit);
    
                   }
                }

                // Subfolders are visited whether or not this folder takes part in sync.
                Outlook.Folders subFolders = folder.Folders;

                try
                {
                    foreach (Outlook.MAPIFolder subFolder in subFolders)
                    {
                        try
                        {
                            loopFolders(path, subFolder, ref probleemFolders);
                        }
                        finally
                        {
                            if (subFolder != null) Marshal.ReleaseComObject(subFolder);
                        }
                    }
                }
                finally
                {
                    if (subFolders != null) Marshal.ReleaseComObject(subFolders);
                }
            }
            catch (Exception ex)
            {

                // Each failure adds two line breaks, then the path and the message; this is the
                // form the summary texts expect.
                probleemFolders = probleemFolders + "\r\n\r\n" + path + " : " + ex.Message;
            }
            
        }

        /// <summary>
        /// Adds one entry to adminList for each mail item in the folder whose "In King" property
        /// equals 'Sync'. Items found by the filter that are not mail items are skipped.
        /// </summary>
        private void findSyncItemsFilter(Outlook.MAPIFolder folder, List<string> adminList, string archSoort, int emailInUit)
        {
            Outlook.Items folderItems = folder.Items;
            object mailItemObj = null;
            try
            {
                // If Find throws, the folder is treated as having no matching items.
                mailItemObj = folderItems.Find("[In King] = 'Sync'");
            }
            catch
            {
                mailItemObj = null;
            }

            try
            {
                while (mailItemObj != null)
                {
                    // The Class property is read late-bound through reflection, so it can be read
                    // on any item type before the cast to MailItem.
                    uint itemClass = Convert.ToUInt32(mailItemObj.GetType().InvokeMember("Class", System.Reflection.BindingFlags.GetProperty, null /*The binder*/, mailItemObj, null));
                    // Test if its a regular msg (email)
                    if (itemClass == (uint)Outlook.OlObjectClass.olMail)
                    {
                        Outlook.MailItem MI = mailItemObj as Outlook.MailItem;
                        try
                        {
                            adminList.Add(Convert.ToString(emailInUit) + ',' + archSoort + ',' + MI.EntryID);
                        }
                        finally
                        { if (MI != null) Marshal.ReleaseComObject(MI); }

                    }
                    // A non-mail item is released here, before FindNext replaces the reference.
                    else
                        Marshal.ReleaseComObject(mailItemObj);
                    // FindNext returns null when no more items match, which ends the loop.
                    mailItemObj = folderItems.FindNext();
                }
            }
            finally
            {
                // This runs only when the loop leaves with an object still held, which happens if
                // an exception is thrown mid-loop.
                if (mailItemObj != null) Marshal.ReleaseComObject(mailItemObj);
                if (folderItems != null) Marshal.ReleaseComObject(folderItems);
            }
        }
    }
}

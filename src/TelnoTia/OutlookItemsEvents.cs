using System;

namespace TelnoTia
{
    public class OutlookItemsEvents : AddinExpress.MSO.ADXOutlookItemsEvents
    {
        public AddinModule AddIn = null;
        public OutlookItemsEvents(AddinExpress.MSO.ADXAddinModule module) : base(module)
        {
            // AddIn is null unless the module is a TelnoTia.AddinModule, and ProcessItemAdd relies
            // on it being set.
            AddIn = module as TelnoTia.AddinModule;
        }

        public override void ProcessItemAdd(object item)
        {
            // Class is read by late binding because the added item can be of any Outlook type;
            // only mail items are handled, all others are ignored.
            UInt32 itemClass = Convert.ToUInt32(item.GetType().InvokeMember("Class", System.Reflection.BindingFlags.GetProperty, null, item, null));
            if (itemClass == (uint)Microsoft.Office.Interop.Outlook.OlObjectClass.olMail)
            {
                Microsoft.Office.Interop.Outlook._MailItem outlookMailItem = item as Microsoft.Office.Interop.Outlook._MailItem;
                try
                {
                    if (outlookMailItem != null)
                    {
                        string parameters = "";
                        // Check if the e-mail has all the sync parameters:
                        if (AddIn.SentHelper.getKingSyncParams(outlookMailItem, ref parameters))
                        {
                            // Set the OnlineProperties, for markermodule
                            try
                            {
                                Redemption.RDOSession rdSession = null;
                                // If no session can be created, the address properties are skipped
                                // but the mail is still saved and handed over.
                                if (AddIn.createRdSession(ref rdSession))
                                {
                                    try
                                    {
                                        AddIn.setAdresProps(rdSession, outlookMailItem, false);
                                    }
                                    finally
                                    {
                                        // Released even when setAdresProps throws, so the session
                                        // is not held.
                                        if (rdSession != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(rdSession);
                                    }
                                }

                                // Save the mail in the folder
                                outlookMailItem.Save();
                                // Hand the mail and its parameters over for further processing
                                AddIn.outlookMailSent(outlookMailItem, parameters);
                            }
                            catch
                            {
                                // Problem with: setting the OnlineProperties, for markermodule
                                // Saving the mail
                                KingMeldingen.meldFoutMarkerenVerzenden(Convert.ToString(outlookMailItem.SentOn), outlookMailItem.To, outlookMailItem.Subject);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs on every path, including a failing sync-parameter check, whose
                    // exception is not caught here and leaves this method.
                    if (outlookMailItem != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(outlookMailItem);
                }
            }
        }

        public override void ProcessItemChange(object item)
        {
        }

        public override void ProcessItemRemove()
        {
        }

        public override void ProcessBeforeFolderMove(object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
        {
        }

        public override void ProcessBeforeItemMove(object item, object moveTo, AddinExpress.MSO.ADXCancelEventArgs e)
        {
        }
    }
}

/*
 * A hidden window receives WM_COPYDATA messages and turns each one into a call on the add-in. A
 * message is acted on only when WParam falls in the add-in's command range and the string starts
 * with COPYDATAGUID. After those checks, the string is split on commas and dwData picks the
 * action. A ping is answered through m.Result; every other command is passed to AddIn with
 * positional fields from the split string. Any exception inside the handler is caught and dropped,
 * so a bad message never leaves WndProc.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.VisualBasic;

namespace TelnoTia
{
public class FrmMsgReceiver : Form
    {

        /// <summary>
        /// Must be assigned before the first command arrives; every case except ping dereferences
        /// it.
        /// </summary>
        public AddinModule AddIn;

        private System.ComponentModel.IContainer components = null;

        public FrmMsgReceiver()
        {
            // Showing and then hiding the form makes WinForms create its window handle, so it can
            // receive messages while it never appears on screen.
            InitializeComponent();
            this.Visible = true;
            this.Visible = false;
        }
        protected override void WndProc(ref Message m)
        {
        // The empty catch means an exception in any command handler is swallowed. A WM_COPYDATA
        // that throws then returns with its default result and is not passed to the base WndProc.
        try
        {
            // Only WM_COPYDATA is handled here. All other messages go to the base WndProc.
            if (m.Msg == MsgHelper.WM_COPYDATA)
                {
                    //CopyDataStruct received from the extension or the menu add-in
                    MsgHelper.COPYDATASTRUCT CD = (MsgHelper.COPYDATASTRUCT)m.GetLParam(typeof(MsgHelper.COPYDATASTRUCT));
                    // The string data is read from the marshalled structure that LParam points to.
                    string receivedString = CD.lpData;
                    // The command number is read from dwData. WParam only has to fall in the range
                    // of King's commands.
                    if (((int)m.WParam) >= AddinModule.olcRequestSaveToMsg && ((int)m.WParam) <= AddinModule.olcPing)
                    {
                        // The string must start with COPYDATAGUID and be longer than it.
                        // Otherwise the message is ignored.
                        if (receivedString.Length > AddinModule.COPYDATAGUID.Length && receivedString.Substring(0, AddinModule.COPYDATAGUID.Length) == AddinModule.COPYDATAGUID)
                        {
                            // Field 0 is the part that holds the GUID prefix, so real arguments
                            // start at index 1. For example, "GUID,a,b,c,d" gives five fields,
                            // with a to d at indexes 1 to 4. If a message has too few fields, the
                            // indexing below throws and the message is dropped by the outer catch.
                            string[] messageParameters = receivedString.Split(new[] { ',' });
                            // The switch uses dwData, not WParam, so both must carry a valid
                            // command for an action to run.
                            switch((int)CD.dwData)
                            {
                                case AddinModule.olcPing:
                                    // Only ping sets a reply value, which the sender gets back as
                                    // the result of its send call.
                                    m.Result = (IntPtr)AddinModule.PONG;
	                                break;
                                case AddinModule.olcRequestSaveToMsg:
                                    // Fields 1 to 4 go to saveMailToFile in order; the .msg and
                                    // HTM cases differ only in the save format.
                                    AddIn.saveMailToFile(Redemption.rdoSaveAsType.olMSG, messageParameters[1], messageParameters[2], messageParameters[3], messageParameters[4]);
                                    break;
                                case AddinModule.olcRequestSaveToHTM:
                                    AddIn.saveMailToFile(Redemption.rdoSaveAsType.olMHTMLNoHeaders, messageParameters[1], messageParameters[2], messageParameters[3], messageParameters[4]);
                                    break;
                                case AddinModule.olcRequestSaveAttachments:
                                    AddIn.saveAttachmentsToFile(messageParameters[1], messageParameters[2], messageParameters[3], messageParameters[4]);
                                    break;
                                case AddinModule.olcRequestSelectie:
                                AddIn.sendSelection(AddinModule.SelMsgType.smtDropReq, messageParameters[1]);
                                    break;
                                case AddinModule.olcRequestMailActie:
                                    // Arguments: 1=Type; 2=EntryID; 3=.msg file name; 4 to 8=SyncParams (Dus: In of uit; Administratie; Archiefsoort en/of Kenmerk)
                                    AddIn.performMailAction((AddinModule.MailActionType)Convert.ToInt32(messageParameters[1]), messageParameters[2], messageParameters[3], (messageParameters[4] + "," + messageParameters[5] + "," + messageParameters[6] + "," + messageParameters[7] + "," + messageParameters[8]));
                                    break;
                                case AddinModule.olcEnableOOMS: // Enable Events
                                    AddIn.enableOOMS();
                                    break;
                                case AddinModule.olcDisableOOMS: // Disable Events
                                    AddIn.disableOOMS();
                                    break;
                                // The final-sync command is accepted but does nothing here.
                                case AddinModule.olcSyncFinal: // EindeSync
                                    break;
                            }
                        }
                    }

                }
                else
                            base.WndProc(ref m);
        
        } catch { }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FrmMsgReceiver
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(160, 93);
            this.Name = "FrmMsgReceiver";
            this.ShowInTaskbar = false;
            this.Text = "TelnoTiaAddinReceiver";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.ResumeLayout(false);

        }

        #endregion
    }
}

/*
 * An Outlook folder property page shows and edits the King settings stored for one folder:
 * administration, archive type, mail direction and a sync flag. On load, it reads the current
 * folder's name and EntryID and fills the controls from RegHelper. Edits after loading mark the
 * page as changed, and Apply writes the values back through RegHelper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using AddinExpress.MSO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Drawing.Design;
using Microsoft.VisualBasic;

namespace TelnoTia
{
    /// <summary>
    /// Add-in Express Outlook Property Page for C#
    /// </summary>
    [Guid("9C7F8170-0B88-42B3-A9C2-2A11A37C3CA9")]
    [ProgId("TelnoTia.KingOpties")]
    public class KingFolderOpties : AddinExpress.MSO.ADXOlPropertyPage
    {
        public KingFolderOpties()
        {
            //
            // Required for Windows Forms Designer support
            //

            InitializeComponent();
        }

        /// <summary>
        /// folderName and folderID are filled in during Load and reused by both write paths, so
        /// Apply depends on Load having run first.
        /// </summary>
        public string folderName;

        private System.Windows.Forms.ComboBox cmbRichting;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbSync;
        /// <summary>
        /// Stays false while Load fills the controls, so those programmatic changes do not mark the
        /// page as changed.
        /// </summary>
        private bool loaded = false;
        public string folderID;
        private System.Windows.Forms.Label lblKing;
        private System.Windows.Forms.TextBox txtAdmin;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txtArchiefSoort;
        private System.Windows.Forms.Button button1;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #region Windows Form Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblKing = new System.Windows.Forms.Label();
            this.txtAdmin = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.txtArchiefSoort = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.cmbRichting = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbSync = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblKing
            // 
            this.lblKing.AutoSize = true;
            this.lblKing.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblKing.Location = new System.Drawing.Point(15, 24);
            this.lblKing.Name = "lblKing";
            this.lblKing.Size = new System.Drawing.Size(195, 17);
            this.lblKing.TabIndex = 0;
            this.lblKing.Text = "King opties voor <Folder>";
            // 
            // txtAdmin
            // 
            this.txtAdmin.Location = new System.Drawing.Point(123, 63);
            this.txtAdmin.Name = "txtAdmin";
            this.txtAdmin.Size = new System.Drawing.Size(268, 20);
            this.txtAdmin.TabIndex = 0;
            this.txtAdmin.TextChanged += new System.EventHandler(this.txtAdmin_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 70);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Administratie";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 94);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Archiefsoort";
            // 
            // txtArchiefSoort
            // 
            this.txtArchiefSoort.Location = new System.Drawing.Point(123, 87);
            this.txtArchiefSoort.Name = "txtArchiefSoort";
            this.txtArchiefSoort.Size = new System.Drawing.Size(268, 20);
            this.txtArchiefSoort.TabIndex = 1;
            this.txtArchiefSoort.TextChanged += new System.EventHandler(this.txtAdmin_TextChanged);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(113, 163);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(70, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // cmbRichting
            // 
            this.cmbRichting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRichting.FormattingEnabled = true;
            this.cmbRichting.Items.AddRange(new object[] {
            "Ontvangen",
            "Verzonden"});
            this.cmbRichting.Location = new System.Drawing.Point(123, 111);
            this.cmbRichting.Name = "cmbRichting";
            this.cmbRichting.Size = new System.Drawing.Size(268, 21);
            this.cmbRichting.TabIndex = 5;
            this.cmbRichting.SelectedIndexChanged += new System.EventHandler(this.txtAdmin_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 114);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(61, 13);
            this.label1.TabIndex = 6;
            this.label1.Text = "E-mail soort";
            // 
            // cbSync
            // 
            this.cbSync.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cbSync.Location = new System.Drawing.Point(13, 133);
            this.cbSync.Name = "cbSync";
            this.cbSync.Size = new System.Drawing.Size(123, 24);
            this.cbSync.TabIndex = 7;
            this.cbSync.Text = "Synchroniseren";
            this.cbSync.UseVisualStyleBackColor = true;
            this.cbSync.CheckedChanged += new System.EventHandler(this.txtAdmin_TextChanged);
            // 
            // KingFolderOpties
            // 
            this.Controls.Add(this.cbSync);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtAdmin);
            this.Controls.Add(this.txtArchiefSoort);
            this.Controls.Add(this.cmbRichting);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblKing);
            this.Name = "KingFolderOpties";
            this.Size = new System.Drawing.Size(407, 353);
            this.Dirty += new AddinExpress.MSO.ADXDirty_EventHandler(this.KingFolderOpties_Dirty);
            this.Apply += new System.EventHandler(this.KingFolderOpties_Apply);
            this.Load += new System.EventHandler(this.KingFolderOpties_Load);
            this.Validated += new System.EventHandler(this.KingFolderOpties_Validated);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The hidden button writes the same values as Apply but skips Apply's rule that an
            // empty administration clears the sync flag.
            RegHelper.writeFolder(folderName, folderID, txtAdmin.Text, txtArchiefSoort.Text, cmbRichting.SelectedIndex, cbSync.Checked);
        }

        private void KingFolderOpties_Load(object sender, EventArgs e)
        {

            // The folder name and EntryID are read from static fields on AddinModule, which must be
            // set before the page loads.
            folderName = AddinModule.currentOptionFolderName;
            folderID = AddinModule.currentOptionFolderID;

            lblKing.Text = "King opties voor " + folderName;

            string admin = "";
            string archSoort = "";
            // -1 is the value used when nothing is stored; assigned to SelectedIndex, it leaves
            // the direction list with no selection.
            int richting = -1;
            bool sync = false;

            RegHelper.readFolder(folderID, ref admin, ref archSoort, ref richting, ref sync);

            txtAdmin.Text = admin;
            txtArchiefSoort.Text = archSoort;
            cmbRichting.SelectedIndex = richting;
            cbSync.Checked = sync;

            loaded = true;
        }

        private void KingFolderOpties_Apply(object sender, EventArgs e)
        {
            // A folder with no administration can never be saved with sync enabled.
            if (txtAdmin.Text == "")
                cbSync.Checked = false;
            RegHelper.writeFolder(folderName, folderID, txtAdmin.Text, txtArchiefSoort.Text, cmbRichting.SelectedIndex, cbSync.Checked);
        }

        private void KingFolderOpties_Validated(object sender, EventArgs e)
        {
            // Leaving the page writes nothing: only Apply (OK or Apply) saves, so Cancel discards
            // the edits.
        }

        private void KingFolderOpties_Dirty(object sender, ADXDirtyEventArgs e)
        {
            // The page always reports itself as dirty whenever the host asks.
            e.Dirty = true; 
        }

        /// <summary>
        /// The text boxes, the direction list and the sync checkbox all share this handler, so a
        /// change to any of them raises a status change once loading is done.
        /// </summary>
        private void txtAdmin_TextChanged(object sender, EventArgs e)
        {
            if (loaded) OnStatusChange();
        }
    }
}

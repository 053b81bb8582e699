// Stand-in for Outlook's folder Properties dialog: one tab a property page, with OK, Cancel and
// Apply. A page reports a change through PropertyPageSite; Apply is enabled while a page is dirty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Stubs.Office
{
    /// <summary>
    /// Only the tabs that add-ins add through Add appear. Outlook's own tabs of the folder
    /// Properties dialog, such as General, are absent.
    /// </summary>
    public class FolderPropertiesDialog : Form, Outlook.PropertyPages, Outlook.PropertyPageSite
    {
        readonly TabControl tabs = new TabControl { Dock = DockStyle.Fill };
        readonly Button apply = new Button { Text = "Apply", Enabled = false };
        readonly List<Outlook.PropertyPage> pages = new List<Outlook.PropertyPage>();

        public FolderPropertiesDialog(OutlookFolder folder)
        {
            Text = folder.Name + " Properties";
            ClientSize = new System.Drawing.Size(440, 420);
            var ok = new Button { Text = "OK" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            ok.Click += (s, e) => { ApplyPages(); DialogResult = DialogResult.OK; };
            apply.Click += (s, e) => ApplyPages();
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { apply, cancel, ok });
            Controls.Add(tabs);
            Controls.Add(buttons);
        }

        public void Add(object Page, string Title)
        {
            var tab = new TabPage(Title);
            var control = (Control)Page;
            control.Dock = DockStyle.Fill;
            tab.Controls.Add(control);
            tabs.TabPages.Add(tab);
            pages.Add((Outlook.PropertyPage)Page);
        }

        public void OnStatusChange()
        {
            apply.Enabled = pages.Any(p => p.Dirty);
        }

        void ApplyPages()
        {
            foreach (Outlook.PropertyPage page in pages.Where(p => p.Dirty).ToList())
                page.Apply();
            apply.Enabled = false;
        }
    }
}

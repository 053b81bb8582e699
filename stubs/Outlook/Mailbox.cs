// Stand-in for Outlook's object model: plain in-memory classes behind the interfaces of Interop.cs.
// The mailbox is a folder on disk: each subfolder is an Outlook folder, each .msg file an item, read
// with MsgReader. Changes stay in memory. Sending moves a mail to "Sent Items" and raises its ItemAdd.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace Stubs.Office
{
    public delegate void ItemSendHandler(object item, ref bool cancel);

    public class OutlookApplication : Outlook.Application
    {
        public readonly int MajorVersion;
        public readonly OutlookNameSpace NameSpace;
        public readonly OutlookExplorer Explorer;
        public OutlookInspector Inspector;
        /// <summary>The add-ins' controls as this Outlook shows them.</summary>
        public readonly List<OutlookControl> Controls = new List<OutlookControl>();

        public event ItemSendHandler ItemSend;
        public event Action<object> InspectorActivate;
        public event Action<Outlook.PropertyPages, Outlook.MAPIFolder> OptionPagesAdd;
        public event Action<object, object> ItemContextMenuDisplay;

        public OutlookApplication(string mailboxFolder, int majorVersion)
        {
            ReleaseComObjectPatch.Install();
            MajorVersion = majorVersion;
            NameSpace = new OutlookNameSpace(this, mailboxFolder);
            Explorer = new OutlookExplorer { Folder = NameSpace.Root };
        }

        /// <summary>Read late-bound by the add-in host library, as Outlook's Application.Version.</summary>
        public string Version { get { return MajorVersion + ".0.0.0"; } }

        public Outlook.Explorer ActiveExplorer() { return Explorer; }
        public Outlook.Inspector ActiveInspector() { return Inspector; }
        public Outlook.NameSpace Session { get { return NameSpace; } }

        public OutlookInspector Display(OutlookItem item)
        {
            // One inspector at a time here: opening an item replaces the last one and raises
            // InspectorActivate at once, where Outlook keeps a window for each open item.
            Inspector = new OutlookInspector { Item = item };
            InspectorActivate?.Invoke(Inspector);
            return Inspector;
        }

        public void ShowContextMenu()
        {
            ItemContextMenuDisplay?.Invoke(Controls.Where(c => c.Place == "context menu").ToList(), Explorer.Selection);
        }

        public System.Windows.Forms.DialogResult ShowFolderProperties(OutlookFolder folder)
        {
            var pages = new FolderPropertiesDialog(folder);
            OptionPagesAdd?.Invoke(pages, folder);
            using (pages)
                return pages.ShowDialog();
        }

        /// <summary>
        /// Raises ItemSend; unless cancelled the mail goes out from the mailbox's user and lands in Sent
        /// Items as a new item there.
        /// </summary>
        public bool Send(OutlookMail mail)
        {
            bool cancel = false;
            ItemSend?.Invoke(mail, ref cancel);
            if (cancel)
                return false;
            if (Inspector != null && Inspector.Item == mail)
                Inspector = null;
            mail.SenderName = mail.SentOnBehalfOfName = NameSpace.UserName;
            mail.SenderEmailAddress = mail.SentOnBehalfOfEmailAddress = mail.SenderSmtpAddress = NameSpace.UserAddress;
            mail.SenderEmailType = "SMTP";
            mail.SentOn = DateTime.Now;
            // Outlook sends through the Outbox and files the copy in Sent Items later; here the
            // move is immediate, and clearing EntryID lets Items.Add give the sent copy a fresh
            // one.
            mail.Folder?.Items.Remove(mail);
            mail.EntryID = null;
            NameSpace.SentMail.Items.Add(mail);
            return true;
        }
    }

    /// <summary>An add-in's button as it stands in a ribbon, command bar or context menu.</summary>
    public class OutlookControl
    {
        public string Place;
        public Func<string> Caption;
        public Func<bool> Visible;
        public Func<bool> Enabled;
        public Func<bool> Pressed;
        public Action Click;
    }

    public class OutlookNameSpace : Outlook.NameSpace
    {
        public readonly OutlookApplication Application;
        public readonly OutlookFolder Root;
        public string UserName = Environment.UserName;
        public string UserAddress = Environment.UserName + "@localhost";

        public OutlookNameSpace(OutlookApplication application, string mailboxFolder)
        {
            Application = application;
            string full = Path.GetFullPath(mailboxFolder).TrimEnd('/', '\\');
            Root = OutlookFolder.Load(this, null, full, Path.GetFileName(full));
        }

        /// <summary>
        /// MAPIOBJECT gives this namespace object itself, where Outlook gives the COM pointer of
        /// its MAPI session.
        /// </summary>
        bool loggedOn = true;

        /// <summary>The raw session that Redemption takes over; read late-bound by the add-in.</summary>
        public object MAPIOBJECT { get { return loggedOn ? this : null; } }

        /// <summary>Ends the MAPI session, as Outlook's Logoff does: MAPIOBJECT is gone.</summary>
        public void Logoff() { loggedOn = false; }

        public Outlook.Folders Folders { get { return new OutlookFolders(new[] { Root }); } }

        /// <summary>
        /// Found by name and made empty if absent, where Outlook's default folders are fixed in the
        /// store whatever their display name.
        /// </summary>
        public OutlookFolder SentMail { get { return Root.SubFolder("Sent Items"); } }
        public OutlookFolder Drafts { get { return Root.SubFolder("Drafts"); } }

        /// <summary>
        /// EntryIDStore is ignored and every folder of the one mailbox is searched; an ID that is
        /// not found throws a COMException, as Outlook does.
        /// </summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore)
        {
            OutlookItem item = FindItem(EntryIDItem);
            if (item == null)
                throw new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
            return item;
        }

        public OutlookItem FindItem(string entryId)
        {
            return Root.AllFolders().SelectMany(f => f.Items.List).FirstOrDefault(i => i.EntryID == entryId);
        }

        public OutlookFolder FindFolder(string path)
        {
            return Root.AllFolders().FirstOrDefault(f => string.Equals(f.Path, path, StringComparison.OrdinalIgnoreCase));
        }

        public static string NewEntryID()
        {
            return "00000000" + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        /// <summary>
        /// IDs here are hex text built from a hash of the path, so one mailbox gives the same IDs
        /// on every run; Outlook's IDs come from the store.
        /// </summary>
        public static string EntryIDFor(string kind, string path)
        {
            using (var md5 = MD5.Create())
                return kind + BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(path))).Replace("-", "");
        }
    }

    public class OutlookFolders : Outlook.Folders
    {
        readonly List<OutlookFolder> folders;
        public OutlookFolders(IEnumerable<OutlookFolder> folders) { this.folders = folders.ToList(); }
        public IEnumerator GetEnumerator() { return folders.GetEnumerator(); }
    }

    public class OutlookFolder : Outlook.MAPIFolder
    {
        public string Name { get; set; }
        public string EntryID { get; set; }
        public string Path;
        public OutlookFolder ParentFolder;
        public readonly List<OutlookFolder> SubFolders = new List<OutlookFolder>();
        public readonly OutlookItems Items;
        public readonly OutlookView View = new OutlookView();
        /// <summary>Why a file of this folder could not be read; Outlook then cannot open its items.</summary>
        public Exception LoadError;

        public OutlookFolder(OutlookFolder parent, string name)
        {
            ParentFolder = parent;
            Name = name;
            Path = parent == null ? name : parent.Path + "\\" + name;
            EntryID = OutlookNameSpace.EntryIDFor("00000000C0", Path);
            Items = new OutlookItems(this);
        }

        Outlook.Items Outlook.MAPIFolder.Items
        {
            get
            {
                if (LoadError != null)
                    throw new COMException("Cannot open the folder: " + LoadError.Message);
                return Items;
            }
        }
        public Outlook.Folders Folders { get { return new OutlookFolders(SubFolders); } }

        public static OutlookFolder Load(OutlookNameSpace ns, OutlookFolder parent, string dir, string name)
        {
            var folder = new OutlookFolder(parent, name);
            foreach (string file in Directory.GetFiles(dir, "*.msg").OrderBy(f => f, StringComparer.Ordinal))
            {
                OutlookItem item;
                try { item = OutlookMail.FromMsgFile(file, ns); }
                catch (Exception e)
                {
                    folder.LoadError = e;
                    continue;
                }
                item.EntryID = OutlookNameSpace.EntryIDFor("00000000", folder.Path + "\\" + System.IO.Path.GetFileName(file));
                folder.Items.List.Add(item);
                item.Folder = folder;
            }
            foreach (string sub in Directory.GetDirectories(dir).OrderBy(f => f, StringComparer.Ordinal))
                folder.SubFolders.Add(Load(ns, folder, sub, System.IO.Path.GetFileName(sub)));
            return folder;
        }

        public IEnumerable<OutlookFolder> AllFolders()
        {
            return new[] { this }.Concat(SubFolders.SelectMany(f => f.AllFolders()));
        }

        /// <summary>A folder right under this one by name; made when the mailbox has none.</summary>
        public OutlookFolder SubFolder(string name)
        {
            OutlookFolder folder = SubFolders.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
            if (folder == null)
                SubFolders.Add(folder = new OutlookFolder(this, name));
            return folder;
        }
    }

    public class OutlookItems : Outlook.Items
    {
        public readonly List<OutlookItem> List = new List<OutlookItem>();
        readonly OutlookFolder folder;
        string findName, findValue;
        int findPos;

        public event Action<object> ItemAdd;

        public OutlookItems(OutlookFolder folder) { this.folder = folder; }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

        /// <summary>Adds an item, as a move or save into this folder does, and raises ItemAdd.</summary>
        public void Add(OutlookItem item)
        {
            item.Folder = folder;
            if (item.EntryID == null)
                item.EntryID = OutlookNameSpace.NewEntryID();
            List.Add(item);
            ItemAdd?.Invoke(item);
        }

        public void Remove(OutlookItem item)
        {
            List.Remove(item);
            item.Folder = null;
        }

        /// <summary>Takes a filter of the form [Property] = 'value' on a user property.</summary>
        public object Find(string Filter)
        {
            // Only an equality on one property read from UserProperties is understood; other
            // filters that Outlook accepts throw here or find nothing, such as a built-in
            // property, another operator or And/Or.
            Match m = Regex.Match(Filter, @"^\s*\[([^\]]+)\]\s*=\s*'([^']*)'\s*$");
            if (!m.Success)
                throw new COMException("Cannot parse condition. Error at \"" + Filter + "\".");
            findName = m.Groups[1].Value;
            findValue = m.Groups[2].Value;
            findPos = 0;
            return FindNext();
        }

        public object FindNext()
        {
            while (findName != null && findPos < List.Count)
            {
                OutlookItem item = List[findPos++];
                Outlook.UserProperty p = item.UserProperties.Find(findName);
                if (p != null && Convert.ToString(p.Value) == findValue)
                    return item;
            }
            return null;
        }
    }

    public class OutlookSelection : Outlook.Selection
    {
        public readonly List<OutlookItem> Items;
        public OutlookSelection(IEnumerable<OutlookItem> items) { Items = items.ToList(); }
        public IEnumerator GetEnumerator() { return Items.GetEnumerator(); }
    }

    public class OutlookExplorer : Outlook.Explorer
    {
        OutlookFolder folder;
        public List<OutlookItem> Selected = new List<OutlookItem>();

        public OutlookFolder Folder
        {
            get { return folder; }
            set { folder = value; Selected.Clear(); }
        }

        public Outlook.Selection Selection { get { return new OutlookSelection(Selected); } }
        public Outlook.MAPIFolder CurrentFolder { get { return folder; } }
        public object CurrentView { get { return folder.View; } }
    }

    /// <summary>A folder's table view; XML starts as the columns Outlook shows a mail folder.</summary>
    public class OutlookView : Outlook.View
    {
        public string XML { get; set; } =
            "<?xml version=\"1.0\"?>\r\n<view type=\"table\"><viewname>Compact</viewname>" +
            "<column><heading>From</heading><prop>urn:schemas:httpmail:fromname</prop><type>string</type><width>60</width></column>" +
            "<column><heading>Subject</heading><prop>urn:schemas:httpmail:subject</prop><type>string</type><width>150</width></column>" +
            "<column><heading>Received</heading><prop>urn:schemas:httpmail:datereceived</prop><type>datetime</type><width>60</width></column>" +
            "<column><heading>Size</heading><prop>http://schemas.microsoft.com/mapi/id/{00020328-0000-0000-C000-000000000046}/8ff00003</prop><type>i4</type><width>30</width></column>" +
            "<orderby><order><heading>Received</heading><prop>urn:schemas:httpmail:datereceived</prop><type>datetime</type><sort>desc</sort></order></orderby></view>";
        public string SavedXML;
        public void Save() { SavedXML = XML; }
    }

    public class OutlookInspector : Outlook.Inspector
    {
        public OutlookItem Item;
        public object CurrentItem { get { return Item; } }
    }

    public class OutlookUserProperties : Outlook.UserProperties
    {
        public readonly List<OutlookUserProperty> List = new List<OutlookUserProperty>();

        public Outlook.UserProperty Find(string Name, object Custom = null)
        {
            return List.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public Outlook.UserProperty Add(string Name, Outlook.OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            var p = (OutlookUserProperty)Find(Name);
            if (p == null)
                List.Add(p = new OutlookUserProperty { Name = Name, Owner = this, Value = "" });
            return p;
        }
    }

    public class OutlookUserProperty : Outlook.UserProperty
    {
        public string Name;
        public OutlookUserProperties Owner;
        public object Value { get; set; }
        public void Delete() { Owner.List.Remove(this); }
    }

    /// <summary>An item of any class; OutlookMail is the mail (class 43).</summary>
    public class OutlookItem
    {
        public OutlookNameSpace NameSpace;
        public OutlookFolder Folder;
        public Outlook.OlObjectClass Class { get; set; }
        public string EntryID { get; set; }
        public string Subject { get; set; }
        public readonly OutlookUserProperties UserProperties = new OutlookUserProperties();

        /// <summary>A new item goes to Drafts and so gets its EntryID.</summary>
        public void Save()
        {
            if (EntryID == null)
                NameSpace.Drafts.Items.Add(this);
        }
    }
}

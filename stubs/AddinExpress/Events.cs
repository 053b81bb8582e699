// Stand-in for Add-in Express's Outlook event components, its property page and the Outlook
// security manager: each raises what the Outlook stand-in raises, with the arguments Add-in Express
// hands on.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Stubs.Office;
using Interop = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlNamespaceOptionPages_EventHandler(object sender, object optionPages, object folder);
    public delegate void ADXOlContextMenu_EventHandler(object sender, object commandBar, object target);
    public delegate void ADXDirty_EventHandler(object sender, ADXDirtyEventArgs e);

    public enum ADXOlDefaultFolders { olFolderSentMail = 5 }

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item) { Item = item; }
        public object Item { get; }
        public bool Cancel { get; set; }
    }

    public class ADXDirtyEventArgs : EventArgs
    {
        public bool Dirty { get; set; }
    }

    public class ADXCancelEventArgs : EventArgs
    {
    }

    public class ADXOutlookAppEvents : Component, IADXHostComponent
    {
        public ADXOutlookAppEvents(IContainer container) { container.Add(this); }

        public event ADXOlItemSend_EventHandler ItemSend;
        public event ADXOlInspector_EventHandler InspectorActivate;
        public event ADXOlNamespaceOptionPages_EventHandler NamespaceOptionPagesAdd;
        public event ADXOlContextMenu_EventHandler ItemContextMenuDisplay;

        void IADXHostComponent.Connect(ADXAddinModule module, OutlookApplication app)
        {
            app.ItemSend += (object item, ref bool cancel) =>
            {
                var e = new ADXOlItemSendEventArgs(item);
                ItemSend?.Invoke(this, e);
                cancel = e.Cancel;
            };
            app.InspectorActivate += inspector =>
                InspectorActivate?.Invoke(this, inspector, ((inspector as OutlookInspector)?.Item.Folder?.Name) ?? "");
            app.OptionPagesAdd += (pages, folder) => NamespaceOptionPagesAdd?.Invoke(this, pages, folder);
            app.ItemContextMenuDisplay += (commandBar, target) => ItemContextMenuDisplay?.Invoke(this, commandBar, target);
        }
    }

    /// <summary>Connects to one of Outlook's default folders and hands on its items' events.</summary>
    public abstract class ADXOutlookItemsEvents : IDisposable
    {
        readonly ADXAddinModule module;
        OutlookItems items;

        protected ADXOutlookItemsEvents(ADXAddinModule module) { this.module = module; }

        /// <summary>
        /// folderType and connect are both ignored, and this stub always hooks ItemAdd of the Sent
        /// Items folder, whereas Add-in Express connects to the default folder that folderType
        /// names. ProcessItemChange, ProcessItemRemove and the two move handlers are never called
        /// here.
        /// </summary>
        public void ConnectTo(ADXOlDefaultFolders folderType, bool connect)
        {
            var app = (OutlookApplication)module.HostApplication;
            items = app.NameSpace.SentMail.Items;
            items.ItemAdd += ProcessItemAdd;
        }

        public abstract void ProcessItemAdd(object item);
        public abstract void ProcessItemChange(object item);
        public abstract void ProcessItemRemove();
        public abstract void ProcessBeforeFolderMove(object moveTo, ADXCancelEventArgs e);
        public abstract void ProcessBeforeItemMove(object item, object moveTo, ADXCancelEventArgs e);

        public void Dispose()
        {
            if (items != null)
                items.ItemAdd -= ProcessItemAdd;
            items = null;
        }
    }

    /// <summary>A folder property page: Outlook asks Dirty (raising the Dirty event) and calls Apply.</summary>
    public class ADXOlPropertyPage : UserControl, Interop.PropertyPage
    {
        public event ADXDirty_EventHandler Dirty;
        public event EventHandler Apply;

        bool Interop.PropertyPage.Dirty
        {
            get
            {
                var e = new ADXDirtyEventArgs();
                Dirty?.Invoke(this, e);
                return e.Dirty;
            }
        }

        void Interop.PropertyPage.Apply() { Apply?.Invoke(this, EventArgs.Empty); }

        /// <summary>Tells Outlook that the page changed; Outlook then asks Dirty.</summary>
        public void OnStatusChange()
        {
            (FindForm() as Interop.PropertyPageSite)?.OnStatusChange();
        }
    }
}

namespace AddinExpress.Outlook
{
    /// <summary>Stand-in for the Outlook security manager: keeps the flag it is given.</summary>
    public class SecurityManager
    {
        /// <summary>
        /// This only stores the flag. The real security manager uses it to suppress Outlook's
        /// object model security prompts.
        /// </summary>
        public bool DisableOOMWarnings { get; set; }
    }
}

// Stand-in for Microsoft.Office.Interop.Outlook (no package serves it): the interfaces and enums that
// the add-in names, with only the members it calls, and the two property-page interfaces through
// which Outlook talks to an add-in's folder page. The classes behind them are in Mailbox.cs.
using System.Collections;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlObjectClass { olAppointment = 26, olMail = 43 }

    public enum OlUserPropertyType { olText = 1 }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public interface _Application
    {
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        NameSpace Session { get; }
    }

    public interface Application : _Application { }

    public interface NameSpace
    {
        Folders Folders { get; }
        object GetItemFromID(string EntryIDItem, object EntryIDStore);
    }

    public interface Folders : IEnumerable { }

    public interface MAPIFolder
    {
        string Name { get; }
        string EntryID { get; }
        Items Items { get; }
        Folders Folders { get; }
    }

    public interface Items : IEnumerable
    {
        object Find(string Filter);
        object FindNext();
    }

    public interface Selection : IEnumerable { }

    public interface Explorer
    {
        Selection Selection { get; }
        MAPIFolder CurrentFolder { get; }
        object CurrentView { get; }
    }

    public interface View
    {
        string XML { get; set; }
        void Save();
    }

    public interface _Inspector
    {
        object CurrentItem { get; }
    }

    public interface Inspector : _Inspector { }

    public interface _MailItem
    {
        string EntryID { get; }
        string Subject { get; }
        string Body { get; }
        string To { get; }
        System.DateTime SentOn { get; }
        string SenderName { get; }
        object Parent { get; }
        UserProperties UserProperties { get; }
        void Save();
        void Display(object Modal);
    }

    public interface MailItem : _MailItem { }

    public interface UserProperties
    {
        UserProperty Find(string Name, object Custom = null);
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
    }

    public interface UserProperty
    {
        object Value { get; set; }
        void Delete();
    }

    /// <summary>The pages Outlook collects for a folder's Properties dialog.</summary>
    public interface PropertyPages
    {
        void Add(object Page, string Title);
    }

    /// <summary>What a property page is to Outlook: it asks Dirty and calls Apply.</summary>
    public interface PropertyPage
    {
        bool Dirty { get; }
        void Apply();
    }

    /// <summary>Outlook's side of a property page: the page reports a change here.</summary>
    public interface PropertyPageSite
    {
        void OnStatusChange();
    }
}

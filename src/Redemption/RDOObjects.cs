/*
 * Declares the COM interfaces through which the add-in reads Redemption's RDO objects. Each
 * interface is marked ComImport with the Guid of the Redemption interface it stands for, so a COM
 * object that Redemption hands over can be cast to it. RDOSession, RDOMail, RDOUserProperties and
 * RDOUserProperty add nothing to the IRDO interfaces they derive from. The two collections give
 * Count and Item(Index), which return an RDOAttachment or an RDORecipient. A recipient leads on to
 * its RDOAddressEntry, which holds the address type and the SMTP address. The DispId on each
 * member names the dispatch member it maps to.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>
    /// The MAPI property base of every RDO object. The add-in calls none of its own members.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("1F6D625D-E0E1-4A03-841E-E5008E348754")]
    public interface _MAPIProp
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("290C2994-772E-4C58-BD0A-2943E1E75C15")]
    public interface RDOSession : IRDOSession
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("48FDA74C-1CF5-4EBC-8B6F-01F2FCBE1B3C")]
    [DefaultMember("Subject")]
    public interface RDOMail : IRDOMail
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("B753E986-358F-4F2D-AD29-C0914F56B474")]
    [DefaultMember("_Item")]
    public interface RDOUserProperties : IRDOUserProperties
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("BAE03EC4-C35D-4B1F-8283-EE8A9E9A9705")]
    public interface RDOUserProperty : IRDOUserProperty
    {
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("2DDDA44D-A469-4AD2-B2E1-D7C01372ABF6")]
    [DefaultMember("Item")]
    public interface RDOAttachments
    {
        int Count { [DispId(1)] get; }

        /// <summary>
        /// Index is marshalled as a VARIANT (UnmanagedType.Struct on an object), so the value
        /// crosses to COM with whatever type the caller passes.
        /// </summary>
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOAttachment Item([In, MarshalAs(UnmanagedType.Struct)] object Index);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("078AAC31-2DCF-4879-A075-0DE09CB218AF")]
    public interface RDOAttachment : _MAPIProp
    {
        string FileName { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        [DispId(10)]
        void SaveAsFile([In, MarshalAs(UnmanagedType.BStr)] string Path);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("CEE5410A-7DAA-43F5-AA23-A7A04013936E")]
    [DefaultMember("Item")]
    public interface RDORecipients
    {
        int Count { [DispId(1)] get; }

        [DispId(2)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDORecipient Item([In, MarshalAs(UnmanagedType.Struct)] object Index);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("A98DA200-28E9-4BD7-AFBD-0331136CD3CD")]
    public interface RDORecipient : _MAPIProp
    {
        string Address { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The returned interface pointer is wrapped as an RDOAddressEntry, which gives the entry's
        /// name, address type and SMTPAddress. Address on the recipient, by contrast, is a plain
        /// string.
        /// </summary>
        RDOAddressEntry AddressEntry { [DispId(2)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        string Name { [DispId(4)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// An OlMailRecipientType value: 1 To, 2 Cc, 3 Bcc.
        /// </summary>
        int Type { [DispId(5)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("F67FFDB8-C111-4CD3-843B-8C193E5A8611")]
    public interface RDOAddressEntry : _MAPIProp
    {
        string Name { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// The address type, "SMTP" or "EX".
        /// </summary>
        string Type { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        string SMTPAddress { [DispId(12)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("8C45D03A-9FEA-4D87-953C-BA6D0A3D7A38")]
    public interface RDOAccount
    {
    }
}

/*
 * Declares the Redemption COM interop types for one message: IRDOMail with its sender, reply,
 * recipient and save members, the user-property collection and single property it reaches, and the
 * enums for save formats and user-property types. [TypeIdentifier] makes each type an embedded
 * equivalent, so the runtime matches it to the library's real type by GUID rather than by
 * assembly. Each member is bound through its DispId, so those numbers, not the member order, tie a
 * call to the COM member.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>
    /// Subject is named as the default member for late-bound callers, and the base _MAPIProp
    /// supplies the general property members.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("D85047E0-7767-4D48-86B6-28BDB5728ABB")]
    [DefaultMember("Subject")]
    public interface IRDOMail : _MAPIProp
    {
        [DispId(6)]
        void Save();

        /// <summary>
        /// The entry ID is what IRDOSession.GetMessageFromID takes to open this message again.
        /// </summary>
        [DispId(201)]
        string EntryID { [DispId(201)] [return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Each sender field uses one DispId for both get and set, and strings cross as BSTRs in
        /// both directions.
        /// </summary>
        [DispId(50)]
        string SenderEmailAddress { [DispId(50)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(50)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(51)]
        string SenderEmailType { [DispId(51)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(51)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(52)]
        string SenderName { [DispId(52)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(52)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(58)]
        string SentOnBehalfOfName { [DispId(58)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(58)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(59)]
        string SentOnBehalfOfEmailAddress { [DispId(59)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(59)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Type is passed as a VARIANT and may be omitted; callers supply an rdoSaveAsType value to
        /// pick the file format.
        /// </summary>
        [DispId(72)]
        void SaveAs([In, MarshalAs(UnmanagedType.BStr)] string Path, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Type);

        /// <summary>
        /// The DispId sits on the accessor only, which is enough for the getter to bind.
        /// </summary>
        RDOAttachments Attachments { [DispId(73)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Reply, ReplyAll and Forward each return another RDOMail rather than changing this one.
        /// </summary>
        [DispId(74)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail Reply();

        [DispId(75)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail ReplyAll();

        [DispId(76)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail Forward();

        RDORecipients Recipients { [DispId(77)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(77)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        RDOAddressEntry Sender { [DispId(79)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(79)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        RDOAccount Account { [DispId(89)] [return: MarshalAs(UnmanagedType.Interface)] get; [DispId(89)] [param: In, MarshalAs(UnmanagedType.Interface)] set; }

        /// <summary>
        /// Returns the collection whose Add creates named properties on this message.
        /// </summary>
        RDOUserProperties UserProperties { [DispId(1610809504)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }


    /// <summary>
    /// Deriving from IEnumerable lets callers walk the collection with foreach; _Item is the
    /// default member for late-bound indexing.
    /// </summary>
    [ComImport]
    [Guid("FBBFC775-7140-411D-903A-EEFBBDA3EE0F")]
    [DefaultMember("_Item")]
    [TypeIdentifier]
    public interface IRDOUserProperties : System.Collections.IEnumerable
    {
        /// <summary>
        /// Name and Type are required; AddToFolderFields and DisplayFormat are VARIANTs that may be
        /// omitted.
        /// </summary>
        [DispId(1610743809)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOUserProperty Add([In, MarshalAs(UnmanagedType.BStr)] string Name, [In] rdoUserPropertyType Type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object AddToFolderFields, [In, Optional, MarshalAs(UnmanagedType.Struct)] object DisplayFormat);
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("51E98852-76F2-4288-B110-BE04F4261109")]
    public interface IRDOUserProperty
    {
        /// <summary>
        /// Value crosses as a VARIANT, so its .NET type follows the property's rdoUserPropertyType.
        /// </summary>
        object Value { [DispId(1610743817)] [return: MarshalAs(UnmanagedType.Struct)] get; [DispId(1610743817)] [param: In, MarshalAs(UnmanagedType.Struct)] set; }
    }

    [Guid("CA23DA0B-87D1-4FEC-AA2D-A3B634E515E9")]
    [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoSaveAsType")]
    public enum rdoSaveAsType
    {
        /// <summary>
        /// Implicit numbering runs olTXT = 0 up to olMSGUnicode = 9; olMHTML is set to 10, and
        /// olRFC822 through olMHTMLNoHeaders take 1024 to 1028.
        /// </summary>
        olTXT,
        olRTF,
        olTemplate,
        olMSG,
        olDoc,
        olHTML,
        olVCard,
        olVCal,
        olICal,
        olMSGUnicode,
        olRFC822 = 1024,
        olTNEF = 1025,
        olRTFNoHeaders = 1026,
        olMHTML = 10,
        _olMHTML = 1027,
        olMHTMLNoHeaders = 1028,
    }

    [TypeIdentifier("2d5e2d34-bed5-4b9f-9793-a31e26e6806e", "Redemption.rdoUserPropertyType")]
    public enum rdoUserPropertyType
    {
        /// <summary>
        /// olOutlookInternal = 0 and olText = 1; after olNumber = 3 and olDateTime = 5 the count
        /// resumes, so olYesNo = 6, olDuration = 7, olPercent = 12, olCombination = 19, olInteger =
        /// 20.
        /// </summary>
        olOutlookInternal,
        olText,
        olNumber = 3,
        olDateTime = 5,
        olYesNo,
        olDuration,
        olKeywords = 11,
        olPercent,
        olCurrency = 14,
        olFormula = 18,
        olCombination,
        olInteger,
    }
}

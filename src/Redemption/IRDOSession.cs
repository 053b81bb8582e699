/*
 * Declares the parts of the Redemption session COM interface used here: MAPIOBJECT exchanges the
 * underlying MAPI session as IUnknown, and two lookups open a message as RDOMail by entry ID or
 * from a file.
 */
using System;
using System.Runtime.InteropServices;

namespace Redemption
{
    [ComImport]
    [Guid("E54C5168-AA8C-405F-9C14-A4037302BD9D")]
    [TypeIdentifier]
    public interface IRDOSession
    {
        object MAPIOBJECT { [DispId(3)] [return: MarshalAs(UnmanagedType.IUnknown)] get; [DispId(3)] [param: In, MarshalAs(UnmanagedType.IUnknown)] set; }

        [DispId(9)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail GetMessageFromID([In, MarshalAs(UnmanagedType.BStr)] string EntryIDMessage, [In, Optional, MarshalAs(UnmanagedType.Struct)] object EntryIDStore, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Flags);

        /// <summary>
        /// CreateNew defaults to false, so callers open an existing file.
        /// </summary>
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.Interface)]
        RDOMail GetMessageFromMsgFile([In, MarshalAs(UnmanagedType.BStr)] string FileName, [In] bool CreateNew = false);
    }
}

/*
 * Declares three members of Excel's hyperlink collection: adding a link, counting links and
 * deleting them. Calls go through IDispatch, so each DispId must match the number Excel gives that
 * member. Enumeration comes from IEnumerable, and TypeIdentifier embeds the interface locally
 * instead of referencing the interop assembly.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[TypeIdentifier]
[Guid("00024430-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[DefaultMember("_Default")]
[ComImport]
public interface Hyperlinks : IEnumerable
{
    /// <summary>
    /// Anchor is the cell range or shape that receives the link. The three optional arguments are
    /// marshalled as VARIANTs, so they can be left out.
    /// </summary>
    [DispId(181)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    [return: MarshalAs(UnmanagedType.IDispatch)]
    object Add([In][MarshalAs(UnmanagedType.IDispatch)] object Anchor,
        [In][MarshalAs(UnmanagedType.BStr)] string Address,
        [In][Optional][MarshalAs(UnmanagedType.Struct)] object SubAddress,
        [In][Optional][MarshalAs(UnmanagedType.Struct)] object ScreenTip,
        [In][Optional][MarshalAs(UnmanagedType.Struct)] object TextToDisplay);

    [DispId(118)]
    int Count
    {
        [DispId(118)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        get;
    }

    /// <summary>
    /// Removes every hyperlink in the collection at once.
    /// </summary>
    [DispId(117)]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
    void Delete();
}

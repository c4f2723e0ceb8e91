/*
 * Declares two members of Excel's protected view window: its default text value and the workbook
 * it shows. Calls go by DISPID through IDispatch, and DefaultMember names _Default, the DISPID 0
 * default property.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[TypeIdentifier]
[Guid("000244CD-0000-0000-C000-000000000046")]
[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
[DefaultMember("_Default")]
[ComImport]
public interface ProtectedViewWindow
{
    [DispId(0)]
    string _Default
    {
        [DispId(0)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        get;
    }

    [DispId(752)]
    Workbook Workbook
    {
        [DispId(752)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        get;
    }
}

/*
 * Declares the callback raised before a workbook closes; Cancel is passed by reference, so a
 * handler that sets it to true stops the close.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[global::System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookBeforeCloseEventHandler")]
public delegate void AppEvents_WorkbookBeforeCloseEventHandler([In][MarshalAs(UnmanagedType.Interface)] Microsoft.Office.Interop.Excel.Workbook Wb, [In][Out] ref bool Cancel);

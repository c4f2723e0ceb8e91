/*
 * Declares the callback raised after a workbook save, where Wb is the saved workbook and Success
 * reports whether the save completed.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[global::System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookAfterSaveEventHandler")]
public delegate void AppEvents_WorkbookAfterSaveEventHandler([In][MarshalAs(UnmanagedType.Interface)] Microsoft.Office.Interop.Excel.Workbook Wb, [In] bool Success);

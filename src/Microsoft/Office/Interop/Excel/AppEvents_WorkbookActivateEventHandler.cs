/*
 * Declares the callback for Excel's workbook-activate event, which receives the activated workbook
 * as a COM interface pointer.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[global::System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookActivateEventHandler")]
public delegate void AppEvents_WorkbookActivateEventHandler([In][MarshalAs(UnmanagedType.Interface)] Microsoft.Office.Interop.Excel.Workbook Wb);

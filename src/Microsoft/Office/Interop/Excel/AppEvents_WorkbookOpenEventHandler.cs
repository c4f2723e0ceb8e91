/*
 * Declares the callback raised when a workbook opens, which receives the opened workbook as a COM
 * interface; it is embedded locally through TypeIdentifier.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel;

[global::System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookOpenEventHandler")]
public delegate void AppEvents_WorkbookOpenEventHandler([In][MarshalAs(UnmanagedType.Interface)] global::Microsoft.Office.Interop.Excel.Workbook Wb);

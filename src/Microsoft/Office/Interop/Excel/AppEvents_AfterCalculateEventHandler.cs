/*
 * Declares the parameterless callback Excel raises after a calculation finishes, as a locally
 * embedded COM type.
 */
namespace Microsoft.Office.Interop.Excel;

[global::System.Runtime.InteropServices.TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_AfterCalculateEventHandler")]
public delegate void AppEvents_AfterCalculateEventHandler();

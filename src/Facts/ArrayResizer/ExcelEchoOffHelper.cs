/*
 * Records the GET.WORKSPACE type 40 echo setting, turns screen echo off, and restores it on
 * Dispose, so a using block scopes the change.
 */
using System;
using ExcelDna.Integration;

namespace RalvoNor.Addin.Excel.Facts.ArrayResizer
{
    public class ExcelEchoOffHelper : XlCall, IDisposable
    {
        private object oldEcho;
        public ExcelEchoOffHelper()
        {
            oldEcho = XlCall.Excel(XlCall.xlfGetWorkspace, 40);
            XlCall.Excel(XlCall.xlcEcho, false);
        }

        public void Dispose()
        {
            XlCall.Excel(XlCall.xlcEcho, oldEcho);
        }
    }
}

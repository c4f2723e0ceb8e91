/*
 * A server message attached to a fact batch response, shown to the user once per Id in a message
 * box over the Excel window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Common.Logging;
using ExcelDna.Integration;
using RalvoNor.Addin.Excel.Domain;
using RalvoNor.Addin.Excel.Properties;

namespace RalvoNor.Addin.Excel.Facts
{
    public class FactBatchMessage
    {
        public string Id { get; set; }
        public string Contents { get; set; }

        private static readonly ILog Commonlogger = LogManager.GetLogger<FactBatchMessage>();

        /// <summary>
        /// Messages with an empty Id are logged and dropped, since the Id is what
        /// FactBatchMessageHandler uses to show each message only once.
        /// </summary>
        internal void HandleMessage()
        {
            if (string.IsNullOrEmpty(Id))
            {
                Commonlogger.Error("Received null Id with message " + Contents);
                return;
            }
            if (AddIn.GetRalvoNorApplication().FactBatchMessageHandler.IsNewMessage(this))
            {
                // QueueAsMacro defers the dialog to Excel's main thread at a point where macros
                // can run, instead of showing it from the calling context.
                ExcelAsyncUtil.QueueAsMacro((() =>
                {
                    MessageBox.Show(new WindowWrapper(AddIn.GetRalvoNorApplication().CurrentExcelWindowHwnd),
                        Contents,
                        Resources.FactBatchMessageTitle,
                        MessageBoxButtons.OK);
                }));
            }
        }
        
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
        [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Local")]
        public FactBatchMessage()
        {
        }
    }
}

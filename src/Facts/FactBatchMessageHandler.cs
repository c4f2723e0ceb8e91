/*
 * Remembers the Id of every batch message shown. HashSet.Add returns false for an Id already
 * present, so repeats are suppressed until ClearAll.
 */
using System.Collections.Generic;

namespace RalvoNor.Addin.Excel.Facts
{
    internal class FactBatchMessageHandler
    {
        private HashSet<string> SeenMessages { get; }

        internal FactBatchMessageHandler()
        {
            SeenMessages = new HashSet<string>();
        }

        internal bool IsNewMessage(FactBatchMessage message)
        {
            return SeenMessages.Add(message.Id);
        }

        internal void ClearAll()
        {
            SeenMessages.Clear();
        }
    }
}

using RalvoNor.Addin.Excel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Microsoft.Office.Interop.Excel;

namespace RalvoNor.Addin.Excel.Facts
{
    /// <summary>
    /// This class holds all the data about the functions currently processing.
    /// This class is used to controlle changes to functions status.
    /// </summary>
    public class ProcessingFunctionsTracker : INotifyPropertyChanged
    {
        /// <summary>
        /// This event is triggered when all functions have been processed.
        /// </summary>
        public event EventHandler FunctionsProcessed;

        /// <summary>
        /// This holds a list for every workbook of the functions that are processing
        /// at a given time. 
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _functionsProcessing =
            new Dictionary<string, HashSet<string>>();

        /// <summary>
        /// Indicates if all functions in a workbook finished being called to the API.
        /// Whether they are processing or not.
        /// </summary>
        public Dictionary<string,bool> FinishedCallingCalculate = new Dictionary<string, bool>();
        /// <summary>
        /// This indicates if the user would have to respond to a warning dialog
        /// when saving the book to prevent accidnetally loosing the data.
        /// </summary>
        public Dictionary<string, bool> SentAtLeastOneFunction = new Dictionary<string, bool>();
        /// <summary>
        /// One lock shared by every tracker instance guards all three dictionaries, so a rename,
        /// add or remove is never seen half done by another thread.
        /// </summary>
        static readonly object LockObject = new object();

        public void RenameOnSaveAs(string originalName, string newName)
        {
            //The WorkbookBeforeSave event of the ExcelApplication class will deactivate the book with the original name.
            //But because the name has changed, the function will still have the original name and trigger an exceptionn when
            //calling ActivateFact.
            //We need to change the name of the function so that we can continue processing it.
            lock (LockObject)
            {
                // Moving the set, not copying its items, keeps request ids added under the old
                // name, so their later Remove calls under the new name still find them.
                if (_functionsProcessing.ContainsKey(originalName))
                {
                    HashSet<string> value = _functionsProcessing[originalName];
                    _functionsProcessing[newName] = value;
                    _functionsProcessing.Remove(originalName);
                }

                // Each dictionary is moved separately because a book can have an entry in one and
                // not the others.
                if (FinishedCallingCalculate.ContainsKey(originalName))
                {
                    FinishedCallingCalculate[newName] = FinishedCallingCalculate[originalName];
                    FinishedCallingCalculate.Remove(originalName);
                }

                if (SentAtLeastOneFunction.ContainsKey(originalName))
                {
                    SentAtLeastOneFunction[newName] = SentAtLeastOneFunction[originalName];
                    SentAtLeastOneFunction.Remove(originalName);
                }
            }
        }

        /// <summary>
        /// A book with no entry counts as empty, the same as one whose set has been emptied.
        /// </summary>
        public bool IsEmpty(string workbookName)
        {
            lock (LockObject)
            {
                return !_functionsProcessing.ContainsKey(workbookName) || 
                       _functionsProcessing[workbookName].Count == 0;
            }
        }

        public bool BookHasProcessingFunctions(string workbookName)
        {
            lock (LockObject)
            {
                return _functionsProcessing.ContainsKey(workbookName) && _functionsProcessing[workbookName].Count > 0;
            }
        }
        
        public void Add(string requestId, string workbookName)
        {
            lock (LockObject)
            {
                // Once set to true this flag is never cleared here; even a rename carries it over.
                if (!SentAtLeastOneFunction.ContainsKey(workbookName) || !SentAtLeastOneFunction[workbookName])
                {
                    SentAtLeastOneFunction[workbookName] = true;
                }

                if (!_functionsProcessing.ContainsKey(workbookName))
                {
                    _functionsProcessing[workbookName] = new HashSet<string>();
                }

                // Adding a request id that is already in the set does nothing, so one later Remove
                // clears it.
                _functionsProcessing[workbookName].Add(requestId);
            }
        }

        /// <summary>
        /// This is the end of all operations of a function, the request to the API is done,
        /// the API answered and the Output was updated.
        /// </summary>
        /// <param name="requestId">GUID associated with the call.
        /// It is unique per workbook.</param>
        /// <param name="workbookName">Name of the excel workbook.</param>
        public void Remove(string requestId, string workbookName)
        {
            lock (LockObject)
            {
                // An unknown book is ignored, which also covers a late Remove after the book's
                // entry was dropped.
                if (!_functionsProcessing.ContainsKey(workbookName))
                {
                    return;
                }

                //If it goes to this condition it means all functions were processed.
                if (_functionsProcessing[workbookName].Remove(requestId) && _functionsProcessing[workbookName].Count == 0 &&
                    AddIn.ExcelApplication.CalculationState == XlCalculationState.xlDone)
                {     
                    // The event fires while the lock is held, so a handler that calls back into
                    // this tracker from another thread will block until it returns.
                    OnFunctionsProcessed(new CustomEventArgs(workbookName));
                    // The entry is dropped only when the event fires; if calculation is still
                    // running, the empty set stays and IsEmpty still reports true for it.
                    _functionsProcessing.Remove(workbookName);
                }
            }
        }
        
        internal void OnFunctionsProcessed(CustomEventArgs e)
        {
            FunctionsProcessed?.Invoke(this, e);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This is ran when a property in the Tracker changes.
        /// </summary>
        /// <param name="propertyName">Name of the property that changed.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

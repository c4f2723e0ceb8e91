/*
 * Common base for page view models: property-change notification, a close hook each page must
 * implement, and a busy flag that commands use to block re-entry.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace RalvoNor.Addin.Excel.UI.Shared
{
    internal abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one lock serves every view model instance, while each instance keeps its own
        /// flag.
        /// </summary>
        private static readonly object LockCommand = new object();
        private bool _disableCommand;

        internal abstract void OnClosing();

        internal bool DisableCommand
        {
            get
            {
                lock (LockCommand)
                {
                    return _disableCommand;
                }
            }
            set
            {
                lock (LockCommand)
                {
                    _disableCommand = value;
                }
            }
        }

        /// <summary>
        /// Atomic test-and-set: returns true and sets the flag for the first caller, and false
        /// while it stays set.
        /// </summary>
        internal bool SetDisableCommandTrueIfFalse()
        {
            lock (LockCommand)
            {
                if (_disableCommand == false)
                {
                    _disableCommand = true;
                    return true;
                }
                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

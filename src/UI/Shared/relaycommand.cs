/*
 * Generic ICommand that delegates to an execute action and an optional can-execute predicate;
 * without a predicate the command is always executable.
 */
using System;
using Common.Logging;
using System.Windows.Input;

namespace RalvoNor.Addin.Excel.UI.Shared
{
    // ReSharper disable once FlagArgument
    internal class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;
        private static readonly ILog Commonlogger = LogManager.GetLogger<RelayCommand>();

        // ReSharper disable once MemberCanBePrivate.Global
        public RelayCommand(Action<object> execute): this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // A null action is logged and rejected, so Execute never has to check it.
            if (execute == null)
            {
                Commonlogger.Error(@"execute null in RelayCommand");
                throw new ArgumentNullException(nameof(execute));
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        // ReSharper disable once UnusedMemberInSuper.Global
        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameters)
        {
            return _canExecute == null || _canExecute(parameters);
        }
        
        /// <summary>
        /// Subscribers are forwarded to CommandManager.RequerySuggested, so WPF asks CanExecute
        /// again when it detects input or focus changes rather than on explicit notification.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        public void Execute(object parameters)
        {
            _execute(parameters);
        }
    }
}

/*
 * Top-level DataContext of the generic window: it holds whichever page view model the window
 * shows, the window title, and a command that closes the owning window.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RalvoNor.Addin.Excel.UI.Shared;

namespace RalvoNor.Addin.Excel.UI.GenericWindow.ViewModel
{
    internal class GenericViewModel : INotifyPropertyChanged
    {
        private GenericWindow _ownerWindow;

        internal GenericViewModel(GenericWindow ownerWindow)
        {
            _ownerWindow = ownerWindow;
        }

        private ViewModelBase _currentViewModel;
        public ViewModelBase CurrentViewModel
        {
            get => _currentViewModel;
            set
            {
                _currentViewModel = value;
                OnPropertyChanged(nameof(CurrentViewModel));
            }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        private ICommand _closeWindow;
        public ICommand CloseWindowCommand
        {
            get
            {
                if (_closeWindow == null)
                {
                    // Created on first read and reused; it can execute only while an owner window
                    // is set, and executing it closes that window, which goes through the window's
                    // Closing handler.
                    _closeWindow = new RelayCommand(param => CloseWindow(),
                        param => _ownerWindow != null);
                }

                return _closeWindow;
            }
        }

        private void CloseWindow()
        {
            _ownerWindow.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

/*
 * Backs the About view by exposing the add-in version text and three commands that open the system
 * log window, the change-log page and the end-user agreement page. The version string is built
 * once in the constructor from a localized label and the application's version number. Each
 * command is created on first access and cached in its field, so bindings keep getting the same
 * instance. Only the system-log command goes through the shared DisableCommand guard. The two web
 * commands pass a URL to the shell through Process.Start.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using RalvoNor.Addin.Excel.Properties;
using RalvoNor.Addin.Excel.UI.GenericWindow;
using RalvoNor.Addin.Excel.UI.Shared;

namespace RalvoNor.Addin.Excel.UI.About.ViewModel
{
    internal class AboutViewModel : ViewModelBase
    {
        internal readonly GenericWindow.GenericWindow OwnerWindow;

        private readonly RalvoNorApplication _application;
        private string _addinVersion;

        private ICommand _viewSystemLog;
        private ICommand _viewChangeLog;
        private ICommand _viewEndUserAgreement;

        internal AboutViewModel(GenericWindow.GenericWindow ownerWindow, RalvoNorApplication application)
        {
            OwnerWindow = ownerWindow;
            _application = application;
            AddinVersion = string.Format("{0}: {1}", Resources.AboutVersionMessage,
                application.AddinVersionNumber);
        }

        internal override void OnClosing()
        {
            // Empty
        }

        public string AddinVersion
        {
            get => _addinVersion;
            set
            {
                _addinVersion = value;

                // The property name is passed as a literal, so renaming the property means
                // updating this string too.
                OnPropertyChanged("AddinVersion");
            }
        }

        public ICommand ViewSystemLogCommand
        {
            get
            {
                return _viewSystemLog ?? (_viewSystemLog = new RelayCommand(param => ViewSystemLog()));
            }
        }

        private void ViewSystemLog()
        {
            // When the guard reports that a command is already running, this returns without
            // opening another window.
            if (SetDisableCommandTrueIfFalse() == false)
            {
                return;
            }

            try
            {
                var window = new GenericWindow.GenericWindow();
                window.StartGenericWindowForSystemLog();
            }
            finally
            {
                // Resetting the flag in finally re-enables commands even if opening the log window
                // throws.
                DisableCommand = false;
            }
        }

        public ICommand ViewChangeLogCommand
        {
            get
            {
                return _viewChangeLog ?? (_viewChangeLog = new RelayCommand(param => ViewChangeLog()));
            }
        }

        private void ViewChangeLog()
        {
            var config = _application.CurrentApplicationConfig;
            var url = new Uri(config.FullTrunkUrl);

            const string changeLogPart = "excel/changelog.php?ver=";

            // Only the scheme and host of the configured trunk URL are kept, and its path is
            // replaced by the change-log page with the version GUID as the query value.
            var logUrl = string.Format("{0}://{1}/{2}{3}", url.Scheme, url.Host, changeLogPart, RalvoNorApplication.AddinVersionGuid);

            Process.Start(new ProcessStartInfo(logUrl));
        }

        public ICommand ViewEndUserAgreementCommand
        {
            get
            {
                return _viewEndUserAgreement ?? (_viewEndUserAgreement = new RelayCommand(param => ViewEndUserAgreement()));
            }
        }

        private void ViewEndUserAgreement()
        {
            var config = _application.CurrentApplicationConfig;
            var url = new Uri(config.FullTrunkUrl);

            var endUserAgreementUri = "https://www.vendor.example/eula.php";

            Process.Start(new ProcessStartInfo(endUserAgreementUri));
        }
    }
}

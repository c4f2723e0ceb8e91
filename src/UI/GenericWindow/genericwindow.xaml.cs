/*
 * Builds and shows the shared modal window in one of three roles: system log, log-in or about.
 * Each Start method loads the XAML, wraps a page view model and title in a GenericViewModel and
 * sets sizes. On the dispatcher it then assigns the DataContext, hooks centring and calls
 * ShowDialog, which blocks until the window closes. Any failure while opening is logged and the
 * window is closed. Closing, including by Escape, hands off to the current page view model's
 * OnClosing.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Common.Logging;
using RalvoNor.Addin.Excel.ApiClient;
using RalvoNor.Addin.Excel.UI.About.ViewModel;
using RalvoNor.Addin.Excel.UI.Authentication.ViewModel;
using RalvoNor.Addin.Excel.UI.GenericWindow.ViewModel;
using RalvoNor.Addin.Excel.UI.Logging.ViewModel;
using RalvoNor.Addin.Excel.UI.Shared;

namespace RalvoNor.Addin.Excel.UI.GenericWindow
{
    internal partial class GenericWindow
    {
        private static readonly ILog Commonlogger = LogManager.GetLogger<GenericWindow>();

        /// <summary>
        /// Returns only after the dialog has closed, so the caller gets back a closed window.
        /// </summary>
        internal GenericWindow StartGenericWindowForSystemLog()
        {
            InitializeComponent();

            GenericViewModel viewModel = null;
            viewModel = new GenericViewModel(this)
            {
                CurrentViewModel = new SystemLogViewModel(this),
                Title = Properties.Resources.GenericWindowSystemLogTitle
            };

            // WPF default values appear to be numbers which aren't device independent.
            // https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.width
            Width = 700;
            Height = 500;
            MinHeight = 250;
            MinWidth = 700;

            // Invoke runs the delegate synchronously on the window's dispatcher thread, so the
            // method does not return until ShowDialog ends.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    DataContext = viewModel;
                    ((SystemLogViewModel)viewModel.CurrentViewModel).LoadLogFile().ContinueWith(t =>
                        Commonlogger.Error(@"Failed to load the log files: " + t.Exception.ExceptionInfo()), TaskContinuationOptions.OnlyOnFaulted);
                    // Not awaited: loading continues while the dialog opens, with the text showing
                    // "Loading..." until it finishes; a failure is logged.
                    this.CentreWindow();
                    // CentreWindow only hooks SourceInitialized, which fires inside ShowDialog, so
                    // it has to be called before this line to take effect.
                    ShowDialog();
                }
                catch (Exception ex)
                {
                    // Errors while showing are logged and the window is closed; the method still
                    // returns normally.
                    Commonlogger.Error(@"Failed to open GenericWindowForSystemLog: " + ex.ExceptionInfo());
                    Close();
                }
            });

            return this;
        }

        /// <summary>
        /// openingMessage, when given, is shown in red on the log-in page; otherwise the page shows
        /// its default prompt.
        /// </summary>
        internal GenericWindow StartGenericWindowForAuthentication(RalvoNorApplication application, ApiProcess apiProcess, string
            openingMessage = null)
        {
            InitializeComponent();

            GenericViewModel viewModel = null;
            viewModel = new GenericViewModel(this)
            {
                CurrentViewModel = new AuthenticationViewModel(this, application, apiProcess, openingMessage, System.Windows.Media.Colors.Red),
                Title = Properties.Resources.GenericWindowLogInTitle
            };

            // WPF default values appear to be numbers which aren't device independent.
            // https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.width
            Width = 280;
            Height = 320;

            // Height follows the content, so the 320 set above is only a starting value, and the
            // window cannot be resized.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;

            Dispatcher.Invoke(() =>
            {
                try
                {
                    DataContext = viewModel;
                    this.CentreWindow();
                    ShowDialog();
                }
                catch (Exception ex)
                {
                    Commonlogger.Error(@"Failed to open GenericWindowForAuthentication: " + ex.ExceptionInfo());
                    Close();
                }
            });

            return this;
        }

        internal GenericWindow StartGenericWindowForAbout()
        {
            InitializeComponent();

            GenericViewModel viewModel = null;
            viewModel = new GenericViewModel(this)
            {
                CurrentViewModel = new AboutViewModel(this, AddIn.GetRalvoNorApplication()),
                Title = Properties.Resources.GenericWindowAboutLogTitle
            };

            // WPF default values appear to be numbers which aren't device independent.
            // https://docs.microsoft.com/en-us/dotnet/api/system.windows.window.width
            Width = 280;
            Height = 320;
            // Minimum sizes equal the starting sizes, so the about window can grow but not shrink.
            MinHeight = 320;
            MinWidth = 280;

            Dispatcher.Invoke(() =>
            {
                try
                {
                    DataContext = viewModel;
                    this.CentreWindow();
                    ShowDialog();
                }
                catch (Exception ex)
                {
                    Commonlogger.Error(@"Failed to open GenericWindowForAbout: " + ex.ExceptionInfo());
                    Close();
                }
            });

            return this;
        }

        private void GenericWindow_OnClosing(object sender, CancelEventArgs e)
        {
            // DataContext is still null if opening failed before it was assigned; every Start
            // method sets a non-null CurrentViewModel, so the cast and call hold for windows
            // opened through them.
            if (DataContext != null)
            {
                ((GenericViewModel) DataContext).CurrentViewModel.OnClosing();
            }
        }

        private void GenericWindow_OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                Close();
            }
        }
    }
}
